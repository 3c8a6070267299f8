/*
 * Persists per-scene game progress as JSON text files under "saves", keyed by the active scene
 * name. LoadProgress builds the storage objects, reads each file that exists and pushes the values
 * into the components listed in saveGroups by their guid, then runs the state activators, the
 * shared saves and the caller's callback. SaveProgress reuses those same storage objects to write
 * the current component states back, so it needs LoadProgress to have run first. Inventory travels
 * separately: LoadInventory reads its file, SaveInventory queues a database and the next
 * SaveProgress writes it. DeleteProgress removes a chapter's files by number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Abandoned;
using Abandoned.Cola;
using Abandoned.Cola.Components;
using Abandoned.Items;
using Abandoned.Puzzles.Messages;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace FenleZo.Abandoned.Model.Managers
{
    public class SavesManager : Singleton<SavesManager>
    {
        /// <summary>
        /// Inspector-set bundle of components to persist. LoadProgress and SaveProgress merge every
        /// group into one table per component kind keyed by guid.Value, so a guid repeated across
        /// groups collides just as one repeated inside a group does, and only the first is used.
        /// Each array must be non-null, since LoadProgress passes them to List.AddRange and
        /// SaveProgress reads their Length.
        /// </summary>
        [Serializable]
        public struct SaveGroup
        {
            public string name;

            public AbstractValue[] saveValues;
            public StateActivator[] stateActivators;
            public Variomator[] variomators;
            public MultivariantSprite[] multivariantSprites;
        }

        /// <summary>
        /// Start of the chapter file names that DeleteProgress and IsChapterHasSaves build, e.g. id
        /// 2 gives "ta2". LoadProgress uses the active scene name instead, so the two line up only
        /// when that scene is named this prefix plus the chapter number.
        /// </summary>
        public string scenePrefix = "ta";

        public int sceneIndex;

        /// <summary>
        /// Suffix for sub-scene file names. 0 gives "" and 3 gives "_3". DeleteProgress clears
        /// indexes 0 to 19, so indexes of 20 or more are never deleted.
        /// </summary>
        public string SceneIndex => sceneIndex == 0 ? string.Empty : "_" + sceneIndex;

        /// <summary>
        /// Marker file whose presence means the game has run before; IsFirstLaunch creates it on
        /// first use.
        /// </summary>
        private StorageFileText sceneFirstLaunch;

        /// <summary>
        /// Assigned in LoadProgress (the inventory one in LoadInventoryAsync) and reused by
        /// SaveProgress. Location, notes, messages and inventory names carry no SceneIndex suffix
        /// and are shared by all sub-scenes of a scene; save values, variomators and sprites are
        /// kept per sub-scene.
        /// </summary>
        private StorageFileText sceneLocationStorage;
        private StorageFileText sceneSaveValuesStorage;
        private StorageFileText sceneVariomatorsStorage;
        private StorageFileText sceneMultivariantSpriteStorage;
        private StorageFileText sceneInventoryStorage;

        private StorageFileText sceneNotesStorage;
        private StorageFileText sceneMessagesStorage;

        /// <summary>
        /// Supplied by Zenject injection; LoadProgress replaces its Messages from the saved file
        /// and SaveProgress writes them back.
        /// </summary>
        [Inject] MessagesDataBase messagesDataBase = null;

        public SaveGroup[] saveGroups;

        private SharedSaves sharedSaves;

        /// <summary>
        /// Cleared at the start of LoadProgress and set just before its callback, so it reads false
        /// while a load is under way.
        /// </summary>
        bool isLoaded = false;

        public bool IsLoaded => isLoaded;

        public string LastLocation
        {
            // Prefers the location ScenesManager was asked to open when it is non-empty; otherwise
            // the location saved for this scene, or null when no save file exists. The second
            // branch relies on sceneLocationStorage set up by LoadProgress.
            get => Singleton<ScenesManager>.Instance.LocationToLoad != null && Singleton<ScenesManager>.Instance.LocationToLoad != string.Empty
                    ? Singleton<ScenesManager>.Instance.LocationToLoad
                    : sceneLocationStorage.is_local_file_exists
                        ? sceneLocationStorage.value
                        : null;
        }

        /// <summary>
        /// Reading this has a side effect: the first read with no marker file writes "0" to it and
        /// returns true, and every later read returns false, so read it once and keep the result.
        /// </summary>
        public bool IsFirstLaunch
        {
            get
            {
                if (sceneFirstLaunch == null)
                {
                    sceneFirstLaunch = new StorageFileText("saves", "firstLaunch.txt");
                }

                if (sceneFirstLaunch.is_local_file_exists)
                    return false;

                sceneFirstLaunch.SetFromString("0");
                return true;
            }
        }

        /// <summary>
        /// Set only by SaveInventory; SaveProgress writes it once and clears it, so each inventory
        /// save needs a fresh SaveInventory call.
        /// </summary>
        InventoryDataBase inventoryDataBase = null;

        /// <summary>
        /// Chapter number recorded on each SaveProgress and read through LastChapter.
        /// </summary>
        StorageValueInt storageLastChapter;

        /// <summary>
        /// Creates the storages the save methods depend on. sharedSaves is optional and stays null
        /// when no SharedSaves component sits on this object.
        /// </summary>
        void Start()
        {
            inventoryDataBase = null;

            storageLastChapter = new StorageValueInt("lastChapter");

            this.sharedSaves = this.GetComponent<SharedSaves>();
        }

        /// <summary>
        /// True when a location file exists for that chapter, e.g. id 3 checks "ta3.location.txt"
        /// with the default prefix; the other save files are not looked at.
        /// </summary>
        public bool IsChapterHasSaves(int id)
        {
            var storageLocation = new StorageFileText("saves", scenePrefix + id.ToString() + ".location.txt");
            return storageLocation.is_local_file_exists;
        }

        /// <summary>
        /// Coroutine to run once the scene's components exist. An absent file leaves its components
        /// in their current state, saved keys with no matching component are ignored, and
        /// components with no saved key keep their value.
        /// </summary>
        public IEnumerator LoadProgress(Action LoadFinished)
        {
            isLoaded = false;

            if (Singleton<MenuController>.Instance != null)
                Singleton<MenuController>.Instance.ShowLoader();
            // Waiting for the end of the frame gives the loader a frame to appear before the file
            // reads begin.
            yield return new WaitForEndOfFrame();

            string activeScene = SceneManager.GetActiveScene().name;

            // Example: active scene "ta2" with sceneIndex 3 reads "ta2_3.savevalues.txt" but
            // "ta2.location.txt".
            sceneLocationStorage = new StorageFileText("saves", activeScene + ".location.txt");
            sceneSaveValuesStorage = new StorageFileText("saves", activeScene + SceneIndex + ".savevalues.txt");
            sceneVariomatorsStorage = new StorageFileText("saves", activeScene + SceneIndex + ".variomators.txt");
            sceneMultivariantSpriteStorage = new StorageFileText("saves", activeScene + SceneIndex + ".multivariantSprites.txt");

            sceneNotesStorage = new StorageFileText("saves", activeScene + ".notes.txt");
            sceneMessagesStorage = new StorageFileText("saves", activeScene + ".messages.txt");

            if (sceneLocationStorage.is_local_file_exists)
            {
                // Read here so LastLocation can return the saved location.
                yield return sceneLocationStorage.GetContent();
            }

            // Flattens all groups into one array per kind; a null array in any group makes
            // AddRange throw.
            var saveValuesList = new List<AbstractValue>();
            var stateActivatorsList = new List<StateActivator>();
            var variomatorsList = new List<Variomator>();
            var multivariantSpritesList = new List<MultivariantSprite>();
            for (int i = 0; i < saveGroups.Length; i++)
            {
                saveValuesList.AddRange(saveGroups[i].saveValues);
                stateActivatorsList.AddRange(saveGroups[i].stateActivators);
                variomatorsList.AddRange(saveGroups[i].variomators);
                multivariantSpritesList.AddRange(saveGroups[i].multivariantSprites);
            }

            var saveValues = saveValuesList.ToArray();
            var stateActivators = stateActivatorsList.ToArray();
            var variomators = variomatorsList.ToArray();
            var multivariantSprites = multivariantSpritesList.ToArray();

            if (sceneSaveValuesStorage.is_local_file_exists)
            {
                Debug.Log("Load save values");
                yield return sceneSaveValuesStorage.GetContent();

                if (sceneSaveValuesStorage != null && sceneSaveValuesStorage.value != null)
                {
                    // The file maps guid to a numeric value, the format SaveProgress writes.
                    var loadedSaveValues = JsonConvert.DeserializeObject<Dictionary<string, double>>(sceneSaveValuesStorage.value);

                    if (saveValues != null)
                    {
                        var saveValuesDict = new Dictionary<string, AbstractValue>();
                        for (int i = 0; i < saveValues.Length; i++)
                        {
                            // The else belongs to the inner if: null entries are skipped without a
                            // log, and for a duplicate guid the first entry is kept and the rest
                            // are only logged.
                            if (saveValues[i] != null)
                            if (!saveValuesDict.ContainsKey(saveValues[i].guid.Value))
                            {
                                saveValuesDict.Add(saveValues[i].guid.Value, saveValues[i]);
                            }
                            else
                            {
                                Debug.LogError($"Save value key is already exists: {saveValues[i].guid.Value}. {saveValues[i].transform.GetObjectPath()}");
                            }
                        }

                        // Only keys present both in the file and among the scene's components are
                        // applied.
                        foreach (var svKey in loadedSaveValues.Keys)
                        {
                            if (saveValuesDict.ContainsKey(svKey))
                            {
                                saveValuesDict[svKey].Value = loadedSaveValues[svKey];
                            }
                        }
                    }
                }
            }

            if (sceneVariomatorsStorage.is_local_file_exists)
            {
                yield return sceneVariomatorsStorage.GetContent();

                if (sceneVariomatorsStorage != null && sceneVariomatorsStorage.value != null)
                {
                    // Maps guid to the animation name that SaveProgress took from
                    // CurrentAnimation.
                    var loadedVariomators = JsonConvert.DeserializeObject<Dictionary<string, string>>(sceneVariomatorsStorage.value);

                    if (variomators != null)
                    {
                        var variomatorsDict = new Dictionary<string, Variomator>();
                        for (int i = 0; i < variomators.Length; i++)
                        {
                            if (variomators[i] != null)
                            if (!variomatorsDict.ContainsKey(variomators[i].guid.Value))
                            {
                                variomatorsDict.Add(variomators[i].guid.Value, variomators[i]);
                            }
                            else
                            {
                                Debug.LogError($"Variomator name is already exists: {variomators[i].guid.Value}. {variomators[i].transform.GetObjectPath()}");
                            }
                        }

                        foreach (var variomatorKey in loadedVariomators.Keys)
                        {
                            if (variomatorsDict.ContainsKey(variomatorKey))
                            {
                                variomatorsDict[variomatorKey].SetVarioState(loadedVariomators[variomatorKey]);
                            }
                        }
                    }
                }
            }

            if (sceneMultivariantSpriteStorage.is_local_file_exists)
            {
                yield return sceneMultivariantSpriteStorage.GetContent();

                if (sceneMultivariantSpriteStorage != null && sceneMultivariantSpriteStorage.value != null)
                {
                    // Maps guid to the sprite name that SaveProgress took from CurrentSprite.
                    var loadedSprites = JsonConvert.DeserializeObject<Dictionary<string, string>>(sceneMultivariantSpriteStorage.value);

                    if (multivariantSprites != null)
                    {
                        var multivariantSpritesDict = new Dictionary<string, MultivariantSprite>();
                        for (int i = 0; i < multivariantSprites.Length; i++)
                        {
                            if (multivariantSprites[i] != null)
                            if (!multivariantSpritesDict.ContainsKey(multivariantSprites[i].guid.Value))
                            {
                                multivariantSpritesDict.Add(multivariantSprites[i].guid.Value, multivariantSprites[i]);
                            }
                            else
                            {
                                Debug.LogError($"MultivariantSprite name is already exists: {multivariantSprites[i].guid.Value}. {multivariantSprites[i].transform.GetObjectPath()}");
                            }
                        }

                        foreach (var multivariantSpriteKey in loadedSprites.Keys)
                        {
                            if (multivariantSpritesDict.ContainsKey(multivariantSpriteKey))
                            {
                                multivariantSpritesDict[multivariantSpriteKey].SetMultivariantState(loadedSprites[multivariantSpriteKey]);
                            }
                        }
                    }
                }
            }

            // Notes are restored only when a CollectableNotesController exists, and the whole
            // array is replaced.
            if (Singleton<CollectableNotesController>.Instance != null)
            {
                if (sceneNotesStorage.is_local_file_exists)
                {
                    yield return sceneNotesStorage.GetContent();

                    if (sceneNotesStorage != null && sceneNotesStorage.value != null)
                    {
                        Singleton<CollectableNotesController>.Instance.notes = JsonConvert.DeserializeObject<string[]>(sceneNotesStorage.value);
                    }
                }
            }

            if (sceneMessagesStorage.is_local_file_exists)
            {
                yield return sceneMessagesStorage.GetContent();

                if (sceneMessagesStorage != null && sceneMessagesStorage.value != null)
                {
                    // Replaces the message list outright rather than merging with it.
                    messagesDataBase.Messages = JsonConvert.DeserializeObject<List<string>>(sceneMessagesStorage.value);
                }
            }

            // Runs after every value, variomator and sprite has been restored, so each Check sees
            // the loaded state.
            for (int i = 0; i < stateActivators.Length; i++)
            {
                if (stateActivators[i] != null)
                    stateActivators[i].Check();
            }

            if (this.sharedSaves != null)
            {
                // Shared saves finish loading before isLoaded turns true.
                yield return StartCoroutine(sharedSaves.LoadProgress());
            }
            
            // LoadFinished runs a frame after isLoaded turns true, and the loader is hidden and
            // the menu music stopped one frame after that.
            isLoaded = true;
            yield return new WaitForEndOfFrame();
            LoadFinished();
            yield return new WaitForEndOfFrame();

            if (Singleton<MenuController>.Instance != null)
                Singleton<MenuController>.Instance.HideLoader();
            if (Singleton<MenuController>.Instance != null)
                Singleton<MenuController>.Instance.StopMenuMusic(true);
        }

        /// <summary>
        /// Writes the current state to the files LoadProgress opened. Unlike loading, it writes all
        /// three component files every time, as an empty JSON object "{}" when nothing is listed,
        /// and it takes the location from the Map singleton, which must exist.
        /// </summary>
        public void SaveProgress()
        {
            // With no MenuController the chapter is stored as 1.
            storageLastChapter.value = Singleton<MenuController>.Instance != null ? Singleton<MenuController>.Instance.CurrentChapter : 1;

            sceneLocationStorage.SetFromString(Singleton<Map>.Instance.LocationName);

            var saveValuesDict = new Dictionary<string, double>();
            var variomatorsDict = new Dictionary<string, string>();
            var multivariantSpritesDict = new Dictionary<string, string>();

            // One dictionary per kind spans all groups, mirroring LoadProgress, so the same
            // first-wins rule for duplicate guids applies.
            for (int i = 0; i < saveGroups.Length; i++)
            {
                var saveValues = saveGroups[i].saveValues;
                var stateActivators = saveGroups[i].stateActivators;
                var variomators = saveGroups[i].variomators;
                var multivariantSprites = saveGroups[i].multivariantSprites;

                for (int j = 0; j < saveValues.Length; j++)
                {
                    if (saveValues[j] != null)
                    if (!saveValuesDict.ContainsKey(saveValues[j].guid.Value))
                    {
                        saveValuesDict.Add(saveValues[j].guid.Value, saveValues[j].Value);
                    }
                    else
                    {
                        Debug.LogError($"Save value key is already exists: {saveValues[j].guid.Value}. {saveValues[j].transform.GetObjectPath()}");
                    }
                }

                for (int j = 0; j < variomators.Length; j++)
                {
                    if (variomators[j] != null)
                    if (!variomatorsDict.ContainsKey(variomators[j].guid.Value))
                    {
                        variomatorsDict.Add(variomators[j].guid.Value, variomators[j].CurrentAnimation);
                    }
                    else
                    {
                        Debug.LogError($"Variomator name is already exists: {variomators[j].guid.Value}. {variomators[j].transform.GetObjectPath()}");
                    }
                }

                for (int j = 0; j < multivariantSprites.Length; j++)
                {
                    if (multivariantSprites[j] != null)
                    if (!multivariantSpritesDict.ContainsKey(multivariantSprites[j].guid.Value))
                    {
                        multivariantSpritesDict.Add(multivariantSprites[j].guid.Value, multivariantSprites[j].CurrentSprite);
                    }
                    else
                    {
                        Debug.LogError($"MultivariantSprite name is already exists: {multivariantSprites[j].guid.Value}. {multivariantSprites[j].transform.GetObjectPath()}");
                    }
                }
            }

            sceneSaveValuesStorage.SetFromString(JsonConvert.SerializeObject(saveValuesDict));
            sceneVariomatorsStorage.SetFromString(JsonConvert.SerializeObject(variomatorsDict));
            sceneMultivariantSpriteStorage.SetFromString(JsonConvert.SerializeObject(multivariantSpritesDict));

            if (Singleton<CollectableNotesController>.Instance != null)            {
                sceneNotesStorage.SetFromString(JsonConvert.SerializeObject(Singleton<CollectableNotesController>.Instance.notes));
            }
            // Unlike notes, messages are written in every case, relying on the injected
            // messagesDataBase.
            sceneMessagesStorage.SetFromString(JsonConvert.SerializeObject(messagesDataBase.Messages));

            // Inventory is written only when SaveInventory queued one since the last save. It uses
            // JsonUtility, matching GetInventoryDb, and needs sceneInventoryStorage from
            // LoadInventory.
            if (inventoryDataBase != null)
            {
                sceneInventoryStorage.SetFromString(JsonUtility.ToJson(inventoryDataBase, true));
                inventoryDataBase = null;
            }

            if (this.sharedSaves != null)
            {
                // Shared saves are written after all the per-scene files.
                this.sharedSaves.SaveProgress();
            }
        }

        /// <summary>
        /// Removes a chapter's files by id, its inventory and shared files included, whichever
        /// chapter is loaded.
        /// </summary>
        public void DeleteProgress(int id)
        {
            // Files are removed whether or not they exist, using the names LoadProgress builds
            // when the active scene is named scenePrefix plus id.
            var storageLocation = new StorageFileText("saves", scenePrefix + id.ToString() + ".location.txt");
            if (storageLocation != null)
            {
                storageLocation.RemoveContent();
            }
            
            var storageInventory = new StorageFileText("saves", scenePrefix + id.ToString() + ".inventory.txt");
            if (storageInventory != null)
            {
                storageInventory.RemoveContent();
            }

            var storageNotes = new StorageFileText("saves", scenePrefix + id.ToString() + ".notes.txt");
            if (storageNotes != null)
            {
                storageNotes.RemoveContent();
            }
            
            var storageMessages = new StorageFileText("saves", scenePrefix + id.ToString() + ".messages.txt");
            if (storageMessages != null)
            {
                storageMessages.RemoveContent();
            }
            
            // Sweeps the sub-scene suffixes "" (index 0) and "_1" to "_19". A sub-scene numbered
            // 20 or more would keep its files.
            for (int i = 0; i < 20; i++)
            {
                string sceneSuffix = i == 0 ? string.Empty : "_" + i.ToString();

                var storageSaveValues = new StorageFileText("saves", scenePrefix + id.ToString() + sceneSuffix + ".savevalues.txt");
                var storageVariomators = new StorageFileText("saves", scenePrefix + id.ToString() + sceneSuffix + ".variomators.txt");
                var storageMultivariantSprites = new StorageFileText("saves", scenePrefix + id.ToString() + sceneSuffix + ".multivariantSprites.txt");
                
                if (storageSaveValues != null)
                    {
                        storageSaveValues.RemoveContent();
                    }
                    
                    if (storageVariomators != null)
                    {
                        storageVariomators.RemoveContent();
                    }
                    
                    if (storageMultivariantSprites != null)
                    {
                        storageMultivariantSprites.RemoveContent();
                    }
            }

            if (this.sharedSaves != null)
            {
                // Shared saves are keyed by the chapter name, e.g. "ta2".
                this.sharedSaves.DeleteProgress(scenePrefix + id.ToString());
            }
        }

        /// <summary>
        /// Starts the inventory read on this object. LoadFinished runs once the file is read, or
        /// within this call when no file exists, and GetInventoryDb can be called after that.
        /// </summary>
        public void LoadInventory(Action LoadFinished)
        {
            StartCoroutine(LoadInventoryAsync(LoadFinished));
        }

        IEnumerator LoadInventoryAsync(Action LoadFinished)
        {
            string activeScene = SceneManager.GetActiveScene().name;

            sceneInventoryStorage = new StorageFileText("saves", activeScene + ".inventory.txt");

            if (sceneInventoryStorage.is_local_file_exists)
            {
                yield return sceneInventoryStorage.GetContent();
            }

            LoadFinished();
        }

        /// <summary>
        /// Parses the file read by LoadInventory and returns null when no inventory file exists; it
        /// needs LoadInventory first, since sceneInventoryStorage is set there.
        /// </summary>
        public InventoryDataBase GetInventoryDb()
        {
            return sceneInventoryStorage.is_local_file_exists ? JsonUtility.FromJson<InventoryDataBase>(sceneInventoryStorage.value) : null;
        }

        /// <summary>
        /// Only queues the database; nothing is written until the next SaveProgress.
        /// </summary>
        public void SaveInventory(InventoryDataBase inventoryDataBase)
        {
            this.inventoryDataBase = inventoryDataBase;
        }

        public int LastChapter
        {
            // A stored 0 reads as chapter 1, matching the 1 that SaveProgress stores without a
            // MenuController.
            get => storageLastChapter.value == 0 ? 1 : storageLastChapter.value;
        }
    }
}
