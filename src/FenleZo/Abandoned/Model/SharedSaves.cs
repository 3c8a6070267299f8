/*
 * Keeps the chapter-wide part of scene state in three files, one JSON object each: saved numbers,
 * variomator animation names and multivariant sprite choices, all keyed by component guid.
 * LoadProgress builds the file handles from the active scene name, flattens the inspector groups
 * into one list per kind, applies each saved entry to the component with the same guid and then
 * checks every state activator. SaveProgress walks the same groups, collects the current state
 * into fresh dictionaries and overwrites the files through the handles that LoadProgress left in
 * the fields. DeleteProgress builds its own handles from a chapter name it is given, so it works
 * with no prior load.
 */
using System.Collections;
using System.Collections.Generic;
using Abandoned;
using Abandoned.Cola;
using Abandoned.Cola.Components;
using Abandoned.Items;
using Abandoned.Puzzles.Messages;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model.Managers;
using FenleZo.Abandoned.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenleZo.Abandoned.Model
{
    /// <summary>
    /// Progress shared by all sub-scenes of a chapter. Its file names carry ".shared" and no
    /// sub-scene suffix. SavesManager drives loading, saving and deletion.
    /// </summary>
    [RequireComponent(typeof(SavesManager))]
    public class SharedSaves : MonoBehaviour
    {
        /// <summary>
        /// Kept apart from SavesManager's groups. A component listed in both is written to both
        /// files, and on load the value from the shared file is applied last, because SavesManager
        /// runs this load after its own restores.
        /// </summary>
        public SavesManager.SaveGroup[] saveGroups;

        /// <summary>
        /// These stay null until LoadProgress runs. They are kept so that SaveProgress writes to
        /// the same files that were read.
        /// </summary>
        private StorageFileText sceneSaveValuesStorage;
        private StorageFileText sceneVariomatorsStorage;
        private StorageFileText sceneMultivariantSpriteStorage;

        /// <summary>
        /// Uses the same restore rules as SavesManager: unknown saved keys are ignored, the first
        /// of any duplicate guids wins, and activators are checked last.
        /// </summary>
        public IEnumerator LoadProgress()
        {
            Debug.Log("Load shared progress");

            // Only the chapter scene name is used, with no sub-scene index. With active scene
            // "ta2", every sub-scene reads and writes "ta2.shared.savevalues.txt" and the two
            // matching files.
            string activeScene = SceneManager.GetActiveScene().name;

            // The storages are created only here. SaveProgress therefore depends on LoadProgress
            // having run first in the same scene.
            sceneSaveValuesStorage = new StorageFileText("saves", activeScene + ".shared.savevalues.txt");
            sceneVariomatorsStorage = new StorageFileText("saves", activeScene + ".shared.variomators.txt");
            sceneMultivariantSpriteStorage = new StorageFileText("saves", activeScene + ".shared.multivariantSprites.txt");

            var saveValuesList = new List<AbstractValue>();
            var stateActivatorsList = new List<StateActivator>();
            var variomatorsList = new List<Variomator>();
            var multivariantSpritesList = new List<MultivariantSprite>();
            // Each array in every group must be assigned (possibly empty), because AddRange throws
            // on a null array.
            for (int i = 0; i < saveGroups.Length; i++)
            {
                saveValuesList.AddRange(saveGroups[i].saveValues);
                stateActivatorsList.AddRange(saveGroups[i].stateActivators);
                variomatorsList.AddRange(saveGroups[i].variomators);
                multivariantSpritesList.AddRange(saveGroups[i].multivariantSprites);
            }

            // Each flattened list keeps the group order and then the array order, and that order
            // decides which component wins on a duplicate guid.
            var saveValues = saveValuesList.ToArray();
            var stateActivators = stateActivatorsList.ToArray();
            var variomators = variomatorsList.ToArray();
            var multivariantSprites = multivariantSpritesList.ToArray();
            
            if (sceneSaveValuesStorage.is_local_file_exists)
            {
                // The coroutine waits here until the read finishes, because the value used below
                // is only filled in once GetContent has completed.
                yield return sceneSaveValuesStorage.GetContent();

                // A file that exists but reads back with no content skips the restore, and the
                // components keep their authored state.
                if (sceneSaveValuesStorage != null && sceneSaveValuesStorage.value != null)
                {
                    // Values are stored as doubles whatever the component's own type. A missing
                    // file leaves the authored values in place.
                    var loadedSaveValues = JsonConvert.DeserializeObject<Dictionary<string, double>>(sceneSaveValuesStorage.value);

                    if (saveValues != null)
                    {
                        var saveValuesDict = new Dictionary<string, AbstractValue>();
                        for (int i = 0; i < saveValues.Length; i++)
                        {
                            // Empty inspector slots are skipped, so a removed reference does not
                            // stop the rest of the group from loading.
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

                        foreach (var svKey in loadedSaveValues.Keys)
                        {
                            if (saveValuesDict.ContainsKey(svKey))
                            {
                                // The stored double is assigned as is. For example, a file holding
                                // {"k": 3} sets the component whose guid is "k" to 3.0.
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
                    var loadedVariomators = JsonConvert.DeserializeObject<Dictionary<string, string>>(sceneVariomatorsStorage.value);

                    if (variomators != null)
                    {
                        // Built the same way as the value map above. The first component with a
                        // guid takes the key, and any later one is only logged.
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
                                // The string passed here is the CurrentAnimation text that
                                // SaveProgress stored for the same guid.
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
                                // Receives the CurrentSprite string that SaveProgress stored, so
                                // the two methods must agree on the guid.
                                multivariantSpritesDict[multivariantSpriteKey].SetMultivariantState(loadedSprites[multivariantSpriteKey]);
                            }
                        }
                    }
                }
            }

            // Activators react to the restored shared state, so this check must stay after all
            // restores.
            for (int i = 0; i < stateActivators.Length; i++)
            {
                // A missing activator is skipped instead of stopping the activator pass.
                if (stateActivators[i] != null)
                    stateActivators[i].Check();
            }

            // Gives restored components a frame to apply before SavesManager marks loading as
            // done.
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Writes all three shared files every time, even when they are empty, which makes an empty
        /// object the saved state.
        /// </summary>
        public void SaveProgress()
        {
            Debug.Log("Save shared progress");

            // The dictionaries start empty on each save. A component taken out of the groups
            // therefore drops out of the file on the next save, and its old entry is not carried
            // over.
            var saveValuesDict = new Dictionary<string, double>();
            var variomatorsDict = new Dictionary<string, string>();
            var multivariantSpritesDict = new Dictionary<string, string>();

            for (int i = 0; i < saveGroups.Length; i++)
            {
                var saveValues = saveGroups[i].saveValues;
                var stateActivators = saveGroups[i].stateActivators;
                var variomators = saveGroups[i].variomators;
                var multivariantSprites = saveGroups[i].multivariantSprites;

                // Length is read on each array, so the arrays must be assigned here too. A null
                // array in any group throws before any file is written.
                for (int j = 0; j < saveValues.Length; j++)
                {
                    if (saveValues[j] != null)
                    if (!saveValuesDict.ContainsKey(saveValues[j].guid.Value))
                    {
                        // Keeping the first of any duplicate guids matches the load order, so the
                        // component whose value is saved is the same one that gets it back.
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
                        // The animation name is stored as text and later handed back through
                        // SetVarioState.
                        variomatorsDict.Add(variomators[j].guid.Value, variomators[j].CurrentAnimation);
                    }
                    else
                    {
                        Debug.LogError($"Variomator name is already exists: {variomators[j].guid.Value}. {variomators[j].transform.GetObjectPath()}");
                    }
                }

                for (int j = 0; j < multivariantSprites.Length; j++)
                {
                    // Null entries are skipped, so they leave no key in the file and cause no
                    // error.
                    if ( multivariantSprites[j] != null)
                    if  (!multivariantSpritesDict.ContainsKey(multivariantSprites[j].guid.Value))
                    {
                        multivariantSpritesDict.Add(multivariantSprites[j].guid.Value, multivariantSprites[j].CurrentSprite);
                    }
                    else
                    {
                        Debug.LogError($"MultivariantSprite name is already exists: {multivariantSprites[j].guid.Value}. {multivariantSprites[j].transform.GetObjectPath()}");
                    }
                }
            }

            // Each file is overwritten in full with the new JSON object. The three writes are
            // separate calls, one per file.
            sceneSaveValuesStorage.SetFromString(JsonConvert.SerializeObject(saveValuesDict));
            sceneVariomatorsStorage.SetFromString(JsonConvert.SerializeObject(variomatorsDict));
            sceneMultivariantSpriteStorage.SetFromString(JsonConvert.SerializeObject(multivariantSpritesDict));
        }

        /// <summary>
        /// Clears the shared progress of the named chapter, whichever chapter is loaded.
        /// </summary>
        public void DeleteProgress(string scene)
        {
            Debug.Log("Delete shared progress");

            // The names are rebuilt from the chapter name passed in. SavesManager passes its
            // prefix plus the chapter id, so "ta2" yields the same three file names that
            // LoadProgress builds while scene "ta2" is active.
            var storageSaveValues = new StorageFileText("saves", scene + ".shared.savevalues.txt");
            var storageVariomators = new StorageFileText("saves", scene + ".shared.variomators.txt");
            var storageMultivariantSprites = new StorageFileText("saves", scene + ".shared.multivariantSprites.txt");

            if (storageSaveValues != null)
            {
                // Each of the three files is removed on its own, and the order of removal does not
                // matter.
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
    }
}
