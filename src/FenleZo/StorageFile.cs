using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using System.IO;

namespace FenleZo {
    public class StorageFile {
        public enum Type {
            Text, Image, Audio, Video, Asset
        };

        private Type type;
        private string defaultUrl;
        protected string directory_path;
        protected string file_name_path;
        protected string file_name_www;
        public bool is_content_ready;
        protected UnityWebRequest request;

        public StorageFile (Type type, string directory, string file_name, string defaultUrl = null) {
            this.type = type;
            this.defaultUrl = defaultUrl;
            directory_path = string.Format("{0}/{1}", Application.persistentDataPath, directory);
            file_name_path = string.Format("{0}/{1}", directory_path, file_name);
            file_name_www = string.Format("file:///{0}", file_name_path);
            is_content_ready = false;
            CheckDirectory();
        }

        void CheckDirectory() {
            if (Directory.Exists(directory_path) == false) {
                Directory.CreateDirectory(directory_path);
            }
        }

        /// <summary>
        /// An empty file counts as missing, so GetContent and RemoveContent skip it.
        /// </summary>
        public bool is_local_file_exists {
            get {
                if (File.Exists(file_name_path) == false) { return false; }
                FileInfo file_info = new FileInfo(file_name_path);
                if(file_info.Length == 0) { return false; }
                return true;
            }
        }
        
        public UnityWebRequest Request {
            get {
                return request;
            }
        }

        public IEnumerator GetContent() {
            is_content_ready = false;
            // With no usable local file, the coroutine ends at once and is_content_ready stays
            // false.
            if (is_local_file_exists == false) { yield break; }
            // The previous request is disposed before being replaced, which releases its native
            // resources.
            if (request != null) { request.Dispose(); }
            request = UnityWebRequest.Get(file_name_www);
            yield return request.SendWebRequest();
            if (request.isNetworkError) {
                Debug.LogError("Network error has occured: " + request.error);
            }
            AfterGetContent();
            is_content_ready = true;
        }

        /// <summary>
        /// Downloads from url, or from defaultUrl when url is null, and overwrites the local file
        /// with the response body. An empty url or a bare scheme ends the coroutine without calling
        /// the callback. A call with no arguments binds to the parameterless overload, so pass a
        /// url or a callback to reach this one.
        /// </summary>
        public IEnumerator GetContent(string url = null, System.Action callback = null) {
            if (url == null) {
                url = defaultUrl;
            }

            if (url == null || url == string.Empty || url == "http://" || url == "https://") {
                yield break;
            }

            is_content_ready = false;
            if (request != null) { request.Dispose(); }
            request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            // A failed request keeps the local copy, and the content stays not ready.
            if (!request.isNetworkError && !request.isHttpError) {
                File.WriteAllBytes(file_name_path, request.downloadHandler.data);
                AfterGetContent();
                is_content_ready = true;
            }

            if (callback != null) {
                // Runs once the request has ended; is_content_ready tells whether it was stored.
                callback();
            }
        }

        /// <summary>
        /// Adopts a request finished elsewhere and writes its body to the local file, taking the
        /// same steps as a successful download; the request is disposed when a later GetContent
        /// replaces it.
        /// </summary>
        public void SetFromRequest(UnityWebRequest request) {
            this.request = request;

            File.WriteAllBytes(file_name_path, request.downloadHandler.data);
            AfterGetContent();
            is_content_ready = true;
        }

        public void RemoveContent() {
            if (is_local_file_exists == false) { return; }
            File.Delete(file_name_path);
        }

        /// <summary>
        /// Runs after content is read or stored, and is where subclasses prepare their value.
        /// </summary>
        protected virtual void AfterGetContent() {}

        public string local_file_www {
            get {
                return file_name_www;
            }
        }

        public string local_file_path {
            get {
                return file_name_path;
            }
        }
    }
}
