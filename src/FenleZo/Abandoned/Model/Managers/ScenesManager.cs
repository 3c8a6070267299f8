/*
 * Loads sub-scenes additively on top of the scene that is active at Start, naming each one after
 * that scene plus "_" and an index. At Start it maps each location to its sub-scene index, reads
 * the last saved location and opens the matching sub-scene, falling back to 1. ChangeScene later
 * swaps sub-scenes on request. The location passed along is exposed as LocationToLoad, which
 * SavesManager.LastLocation prefers over the saved file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenleZo.Abandoned.Model.Managers
{
    public class ScenesManager : Singleton<ScenesManager>
    {
        [Serializable]
        public struct LocationInfo
        {
            public string location;
            public int sceneIndex;
        }

        public GameObject loaderView;

        string mainScene;

        string currentSubScene;

        string locationToLoad;
        public string LocationToLoad => locationToLoad;

        // В этом массиве должны быть указаны все локации
        public LocationInfo[] locationsInfo;

        Dictionary<string, int> locationSceneIndexes;

        void Start()
        {
            mainScene = SceneManager.GetActiveScene().name;

            locationSceneIndexes = new Dictionary<string, int>();

            // Dictionary.Add throws on a repeated location, so each location must appear once.
            foreach (var locInfo in locationsInfo)
            {
                locationSceneIndexes.Add(locInfo.location, locInfo.sceneIndex);
            }

            StartCoroutine(LoadSceneFromSaves());
        }

        private IEnumerator LoadSceneFromSaves()
        {
            int sceneIndex = 1;

            StorageFileText sceneLocationStorage = new StorageFileText("saves", mainScene + ".location.txt");
            string lastLocation = string.Empty;
            if (sceneLocationStorage.is_local_file_exists)
            {
                yield return sceneLocationStorage.GetContent();

                lastLocation = sceneLocationStorage.value;
                if (locationSceneIndexes.ContainsKey(lastLocation))
                {
                    sceneIndex = locationSceneIndexes[lastLocation];
                }
                else
                {
                    Debug.LogWarning($"ScenesManager: Last location index is unknown: {lastLocation}");
                }
            }

            // Example: main scene "ta2" with a saved location mapped to 3 opens "ta2_3"; with no
            // save the location stays empty and "ta2_1" opens.
            yield return StartCoroutine(ChangeSceneAsync(mainScene + "_" + sceneIndex.ToString(), lastLocation));
        }

        private IEnumerator ChangeSceneAsync(string subScene, string location)
        {
            loaderView.SetActive(true);
            yield return new WaitForEndOfFrame();

            // Only one sub-scene stays loaded: the previous one is fully unloaded before the next
            // starts.
            if (currentSubScene != null && currentSubScene != string.Empty)
            {
                var asyncUnload = SceneManager.UnloadSceneAsync(currentSubScene);
                while (!asyncUnload.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            currentSubScene = subScene;

            // Set before loading so that code running in the new sub-scene can read the requested
            // location.
            locationToLoad = location;

            var async = SceneManager.LoadSceneAsync(currentSubScene, LoadSceneMode.Additive);
            while (!async.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            loaderView.SetActive(false);
        }

        public void ChangeScene(int sceneIndex, string location)
        {
            this.StartCoroutine(ChangeSceneAsync(mainScene + "_" + sceneIndex.ToString(), location));
        }
    }
}
