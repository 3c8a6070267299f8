/*
 * Adds loading the local file into a Texture2D. A 1x1 texture is created as a target, and
 * LoadTexture fills it from the file's bytes, which resizes it to the image.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace FenleZo {
    public class StorageFileImage : StorageFile {
        private Texture2D _value;
        public StorageFileImage (string directory, string file_name): base(Type.Image, directory, file_name) {}

        public Texture2D value {
            get { 
                return _value;
            }
        }

        /// <summary>
        /// Makes sure a target texture exists after each load, so LoadTexture always has one to
        /// fill.
        /// </summary>
        protected override void AfterGetContent() {
            if (_value == null) {
                UnloadTexture();
            }
        }

        public IEnumerator LoadTexture() {
            if (_value == null) {
                UnloadTexture();
            }
            WWW www_request = new WWW(file_name_www);
            yield return www_request;
            if (www_request != null && www_request.bytesDownloaded > 0) {
                www_request.LoadImageIntoTexture(_value);
            }
            www_request.Dispose();
            yield return new WaitForEndOfFrame();
        }

        public void UnloadTexture() {
            _value = new Texture2D(1, 1, TextureFormat.DXT1, false);
        }
    }
}
