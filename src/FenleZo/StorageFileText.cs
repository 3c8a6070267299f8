/*
 * Reads the file as text from the last request's download, and value is null until a request has
 * received bytes. SetFromString writes the file directly without changing value or
 * is_content_ready.
 */
using UnityEngine;

using System.IO;

namespace FenleZo {
    public class StorageFileText : StorageFile {
        public StorageFileText (string directory, string file_name): base(Type.Text, directory, file_name) {}

        public string value {
            get {
                if (request != null && request.downloadedBytes > 0) {
                    return request.downloadHandler.text;
                } else {
                    return null;
                }
            }
        }

        public void SetFromString(string content) {
            File.WriteAllText(file_name_path, content);
        }
    }
}
