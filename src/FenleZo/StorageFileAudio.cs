/*
 * Adds loading the local file into an AudioClip through the WWW class. LoadAudio runs as a
 * coroutine once the file is on disk, and value stays null if nothing was read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenleZo {
    public class StorageFileAudio : StorageFile {
        public AudioClip _value;
        public StorageFileAudio(string directory, string file_name): base(Type.Audio, directory, file_name) {}
        
        public AudioClip value {
            get { 
                return _value;
            }
        }

        public IEnumerator LoadAudio() {
            if (_value == null) {
                UnloadAudio();
            }
            WWW www_request = new WWW(file_name_www);
            yield return www_request;
            if (www_request != null && www_request.bytesDownloaded > 0) {
                _value = www_request.GetAudioClip();
            }
            www_request.Dispose();
            yield return new WaitForEndOfFrame();
        }

        public void UnloadAudio() {
            _value = null;
        }
    }
}
