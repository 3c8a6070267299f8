/*
 * A StorageFile tagged as an asset bundle, with an optional default download URL.
 */
using UnityEngine;

namespace FenleZo {
    public class StorageFileAssetBundle : StorageFile {
        public StorageFileAssetBundle (string directory, string file_name, string defaultUrl = null) : base (Type.Asset, directory, file_name, defaultUrl) { }
    }
}
