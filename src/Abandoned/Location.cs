/*
 * Sits on a location's root object, exposes its child structure and ties background unloading to
 * the object's active state. Child transforms named Transitions, Background, Items and Objects (or
 * objects) are found on first access and cached. Enabling the object resets every Transition
 * beneath it, inactive ones included, to Value 0. Disabling it unloads the background texture
 * unless the settings' editorUseDlc flag is set. The nested Backgrounds class reference-counts
 * sprites loaded from Resources by name, and ExecuteInEditMode makes these callbacks run in the
 * editor too.
 */
using System.Collections.Generic;
using Abandoned.Structs;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using UnityEngine;

namespace Abandoned
{
    [ExecuteInEditMode]
    [SelectionBase]
    public class Location : MonoBehaviour
    {
        /// <summary>
        /// Do not save this location on first visit.
        /// </summary>
        public bool doNotSave;

        /// <summary>
        /// Do not stop music on exit.
        /// </summary>
        public bool noMusic;

        /// <summary>
        /// Do not show inventory when first enter room.
        /// </summary>
        public bool hideInventory;

        private const int PuzzlesLayer = 774655825;

        [SerializeField]
        public string identifier;

        [SerializeField]
        private string music;

        public Transform transitions;

        private SpriteRenderer _background;
        private Transform _items;
        private Transform _inactive;

        public Coordinate coordinate = new Coordinate(0, 0);

        [Header("Not necessary. Leave empty.")]
        [SerializeField]
        private string _backgroundName = string.Empty;

        /// <summary>
        /// Shared by all locations: _counters holds how many Load calls for each name are
        /// outstanding, and the sprite is loaded only when the count starts over.
        /// </summary>
        public static class Backgrounds
        {
            private static readonly Dictionary<string, Sprite> _backgrounds = new Dictionary<string, Sprite>();
            private static readonly Dictionary<string, int> _counters = new Dictionary<string, int>();

            public static Sprite Load(string name)
            {
                // A positive count reuses the cached sprite, while a missing or non-positive count
                // reloads from Data/<Engine.Name>/Backgrounds/<name> and restarts at 1. For
                // example, two Loads give a count of 2, the first Unload drops it to 1 and keeps
                // the sprite, and the second releases it.
                if (_counters.ContainsKey(name) && _counters[name] > 0)
                {
                    _counters[name]++;
                }
                else
                {
                    _backgrounds[name] = Resources.Load<Sprite>("Data/" + Engine.Name + "/Backgrounds/" + name);
                    _counters[name] = 1;
                }
                
                return _backgrounds[name];
            }

            public static void Unload(string name)
            {
                if (_counters.ContainsKey(name))
                {
                    // Only the last outstanding reference frees the asset. A sprite named tw3 is
                    // not passed to UnloadAsset, but its cached entry is still cleared and unused
                    // assets are still collected.
                    if (_counters[name] == 1)
                    {
                        if (_backgrounds[name] != null && name != "tw3")
                        {
                            Resources.UnloadAsset(_backgrounds[name]);
                        }
			            _backgrounds[name] = null;
                        Resources.UnloadUnusedAssets();
                    }
                    
                    // Unknown names are ignored, and known names are decremented on every call.
                    _counters[name]--;
                }
            }
        }
        
        private Transform Transitions
        {
            get
            {
                // Unity's overloaded == treats a destroyed transform as null, so the lookup
                // repeats after destruction; Find searches direct children only.
                if (transitions == null)
                {
                    transitions = transform.Find("Transitions");
                }
                
                return transitions;
            }
        }

        public SpriteRenderer Background
        {
            get
            {
                // When no Background child exists, the property stays null and the search repeats
                // on every access.
                if (_background == null)
                {
                    var background = transform.Find("Background");

                    if (background != null)
                    {
                        _background = background.GetComponent<SpriteRenderer>();
                    }
                }

                return _background;
            }
        }

        /// <summary>
        /// Active transitions only; AllTransitions passes true to include inactive ones.
        /// </summary>
        public Transition[] AllActiveTransitions => Transitions.GetComponentsInChildren<Transition>();

        public Transition[] AllTransitions => Transitions.GetComponentsInChildren<Transition>(true);

        public Transform Items
        {
            get
            {
                if (_items == null)
                {
                    _items = transform.Find("Items");
                }
                return _items;
            }
        }

        public Transform Inactive
        {
            get
            {
                if (_inactive == null)
                {
                    // Accepts either capitalization of the child name.
                    _inactive = transform.Find("Objects") ?? transform.Find("objects");
                }
                return _inactive;
            }
        }

        public string Music => music;

        /// <summary>
        /// Applies the given sorting layer id to the background only, and does nothing when there
        /// is no background.
        /// </summary>
        public void Layer(int layer)
        {
            if (Background != null)
            {
                Background.sortingLayerID = layer;
            }
        }

        private void OnEnable()
        {
            foreach (var transition in AllTransitions)
            {
                transition.Value = 0;
            }
        }

        private void OnDisable()
        {
            // Unloading is skipped when the settings manager or its settings are missing.
            if (SettingsManager.Instance == null)
            {
                return;
            }

            if (SettingsManager.Instance.settings == null)
            {
                return;
            }

            if (!SettingsManager.Instance.settings.editorUseDlc)
            {
                if (Background != null && Background.sprite != null)
                {
                    // Unloads the texture behind the background sprite, then asks Resources to
                    // release anything no longer referenced.
                    Resources.UnloadAsset(Background.sprite.texture);
                }

                Resources.UnloadUnusedAssets();
            }
        }

        public void Initialize()
        {
        }
        
        /// <summary>
        /// Returns the first active transition of the requested kind in hierarchy order, or null.
        /// </summary>
        public Transition GetTransition(TransitionType type)
        {
            var transitions = AllActiveTransitions;

            for (var i = 0; i < transitions.Length; i++)
            {
                if (transitions[i].Kind == type)
                {
                    return transitions[i];
                }
            }

            return null;
        }

        public void GrabAssetpath()
        {
        }

        public void UnsetBack()
        {
        }
        
        public void SetBack()
        {
        }
    }
}
