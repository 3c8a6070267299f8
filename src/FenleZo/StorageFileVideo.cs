/*
 * A StorageFile tagged as video, with no default download URL.
 */
using UnityEngine;

namespace FenleZo {
    public class StorageFileVideo : StorageFile {
        public StorageFileVideo (string directory, string file_name) : base (Type.Video, directory, file_name) { }
    }
}
