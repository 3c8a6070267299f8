/*
 * Owns which Location is current and moves between locations. A move starts in Translate, either
 * from the Translate signal or with a clicked Transition. Translate fires OnLocationSwapBegin,
 * sets the busy flag and hands the target to TransitionsView; the Transition overload also adds an
 * input block. The move ends in Swap, which listens to OnLocationSwap and is also called by
 * Instant: it lifts the block, promotes _next to _current, hides the old location and applies the
 * new one's music, save and inventory settings. Load sets the first location without a move.
 */
using System;
using Abandoned.Audio;
using Abandoned.Items;
using Abandoned.Structs;
using Abandoned.Ui;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Abandoned.Controllers
{
    public class TransitionManager : IInitializable, IDisposable
    {
        [Serializable]
        public class Settings
        {
            public TeleportationAnimation teleportationAnimation;
            public DG.Tweening.Ease ease = DG.Tweening.Ease.InCubic;
            public float duration = 0.3f;
        }

        /// <summary>
        /// _next holds the target from the start of a move until Swap promotes it; _previous is
        /// kept so Swap can deactivate the location that was left.
        /// </summary>
        private Location _next;
        private Location _current;
        private Location _previous;
        
        /// <summary>
        /// Its Duration minus Delay sets how long input stays blocked after a teleport's swap.
        /// </summary>
        [Inject]
        private TeleportationAnimation teleportationAnimation;
        
        /// <summary>
        /// Covers the gap from Translate to Swap; IsTranslating also ORs in the view's own flag.
        /// </summary>
        private bool _isTranslating;
        
        private readonly TransitionsView _view;
        private readonly AbandonedSignal.OnLocationSwap _onLocationSwap;
        private readonly AbandonedSignal.OnLocationSwapBegin _onLocationSwapBegin;
        private readonly AbandonedSignal.Translate _onTranslate;
        
        [Inject]
        public TransitionManager(TransitionsView view, AbandonedSignal.OnLocationSwap onLocationSwap,
                                 AbandonedSignal.OnLocationSwapBegin onLocationSwapBegin,
                                 AbandonedSignal.Translate onTranslate)
        {
            _view = view;
            _onLocationSwap = onLocationSwap;
            _onLocationSwapBegin = onLocationSwapBegin;
            _onTranslate = onTranslate;
        }

        public bool IsTranslating => _isTranslating || _view.IsTranslating;

        /// <summary>
        /// Unlike LocationName, this reads _current without a null check, so a location must have
        /// been loaded first.
        /// </summary>
        public Coordinate Coordinate => _current.coordinate;

        public Location Current => _current;

        public string LocationName => _current == null ? string.Empty : _current.name;

        public void Initialize()
        {
            _onLocationSwap.Listen(Swap);
            _onTranslate.Listen(Translate);
        }

        public void Dispose()
        {
            _onLocationSwap.Unlisten(Swap);
            _onTranslate.Unlisten(Translate);
        }

        /// <summary>
        /// Sets the starting location after progress loads: shows it at once and applies its music,
        /// save, mute and inventory settings, but fires no signal and leaves _next and the busy
        /// flag alone.
        /// </summary>
        public void Load(Location location)
        {
            _current = location;
            _view.Instant(location);
            AudioManager.Music(_current.Music);
            
            if (!_current.doNotSave)
            {
                SavesManager.Instance.SaveProgress();
            }

            if (_current.noMusic)
            {
                AudioManager.Instance.MuteMusic();
            }
            else
            {
                AudioManager.Instance.UnmuteMusic();
            }

            if (_current.hideInventory)
            {
                InventoryView.Instance.ForceHide();
            }
            else
            {
                InventoryView.Instance.ForceShow();
            }
        }
        
        /// <summary>
        /// Completes a move within this call: shows the target without animation and runs Swap, so
        /// _current is location once Instant returns. Music is started for the old _current here
        /// and then for the new one inside Swap.
        /// </summary>
        public void Instant(Location location)
        {
            _next = location;
            _view.Instant(location);
            AudioManager.Music(_current.Music);
            Swap();
        }

        /// <summary>
        /// Handles the Translate signal for directional moves from the current location. Returns
        /// false, doing nothing, when a move is already running or no location lies that way;
        /// Teleportation and None fail the assertion because they need a named target.
        /// </summary>
        public bool Translate(TransitionType transition)
        {
            if (IsTranslating)
            {
                return false;
            }
            
            Assert.That(transition != TransitionType.Teleportation && transition != TransitionType.None, $"Unsupported transition type \"{nameof(TransitionType)}.{transition}\"");
            
            Location destination = Engine.Map.GetLocation(_current, transition);
            if (destination == null)
            {
                return false;
            }

            // The begin signal fires only once a destination is known, so interactables are not
            // cleared for a move that goes nowhere.
            _onLocationSwapBegin.Fire();

            _isTranslating = true;
            _view.Swap(destination);
            
            _next = destination;
            
            return true;
        }
        
        /// <summary>
        /// Sorting layer ids are looked up once; the default branch puts the target in Front and
        /// the current location in Default so the incoming one sorts above the outgoing one.
        /// </summary>
        private static readonly int FrontLayer = UnityEngine.SortingLayer.NameToID("Front");
        private static readonly int DefaultLayer = UnityEngine.SortingLayer.NameToID("Default");
        
        /// <summary>
        /// Tells Swap whether to lift the input block after a delay (teleports) or at once.
        /// </summary>
        private bool isTeleportation;
        
        /// <summary>
        /// Handles a clicked Transition. Teleportation, Back and Instant look the destination up by
        /// name; the directional kinds look for the neighbouring grid cell of the transition's own
        /// location.
        /// </summary>
        public void Translate(Transition from, string destination, TransitionType transition)
        {
            if (IsTranslating)
            {
                return;
            }
            
            isTeleportation = false;
            
            // Send warning about missing transitionKind
            if (transition == TransitionType.None)
            {
                Debug.Log("Set properly transition kind.");
                return;
            }

            bool named = transition == TransitionType.Teleportation || transition == TransitionType.Back;
            Location location = named || transition == TransitionType.Instant
                ? Engine.Map.GetLocation(destination)
                : Engine.Map.GetLocation(from, transition);

            // With nowhere to go on this map nothing fires and the manager stays free; a named jump
            // with a scene id still leads to another scene.
            if (location == null && !(named && from.sceneId > 0))
            {
                return;
            }

            _onLocationSwapBegin.Fire();
            
            _isTranslating = true;

            if (from != null)
            {
                if (from.Audio != TransitionAudio.None)
                {
                    // A transition with no audio set plays nothing.
                    AudioManager.Play(AudioRepository.Get(from.Audio));
                }
            }
            
            switch (transition)
            {
                case TransitionType.Instant:
                    // Swap runs inside this call, so _isTranslating is already false again when
                    // Translate returns.
                    Instant(location);
                    return;
                case TransitionType.Teleportation:
                case TransitionType.Back:
                    if (location != null)
                    {
                        // The block key is built from the target's identifier and Swap rebuilds
                        // the same string from _next.identifier to remove it, so the identifier
                        // must stay the same in between.
                        isTeleportation = true;
                        BlockInputManager.Instance.AddBlock("Transition SWAP " + location.identifier);
                        
                        _view.Teleport(location);
                        _next = location;
                    }
                    else
                    {
                        // In case the some of teleportation navigates through scenes
                        if (from.sceneId > 0)
                        {
                            SavesManager.Instance.SaveProgress();
                            ScenesManager.Instance.ChangeScene(from.sceneId, destination);
                        }
                    }
                    return;
                default:
                    // Location is never null here: for every kind that is not named, a missing
                    // neighbour already returned above.
                    if (location != null)
                    {
                        _current.Layer(DefaultLayer);
                        location.Layer(FrontLayer);
                        BlockInputManager.Instance.AddBlock("Transition SWAP " + location.identifier);
                        
                        _view.Swap(location);
                        _next = location;
                    }
                    return;
            }
        }

        /// <summary>
        /// Ends a move: lifts the input block, promotes _next to _current and hides the previous
        /// location. It then either triggers the first active Instant transition of the new
        /// location and stops, or applies the save, mute and inventory settings.
        /// </summary>
        private void Swap()
        {
            if (isTeleportation)
            {
                // A teleport keeps input blocked for the rest of the animation: with Duration 1.0
                // and Delay 0.4 the block is lifted 0.6 seconds later.
                BlockInputManager.Instance.RemoveBlockWithDelay("Transition SWAP " + _next.identifier, teleportationAnimation.Duration - teleportationAnimation.Delay);
            }
            else
            {
                BlockInputManager.Instance.RemoveBlock("Transition SWAP " + _next.identifier);
            }
            
            _isTranslating = false;
            
            isTeleportation = false;
            
            _previous = _current;
            _current = _next;

            AudioManager.Music(_current.Music);
                
            if (_previous != null)
            {
                _previous.gameObject.SetActive(false);
            }
	        
            // Triggering an Instant transition returns before the save, mute and inventory steps,
            // so a pass-through location is never saved and its own settings never apply.
            foreach (Transition transition in _current.AllActiveTransitions)
            {
                if (transition.Kind != TransitionType.Instant)
                {
                    continue;
                }
                    
                transition.Interact();
                return;
            }
	        
            if (!_current.doNotSave)
            {
                SavesManager.Instance.SaveProgress();
            }

            if (_current.noMusic)
            {
                AudioManager.Instance.MuteMusic();
            }
            else
            {
                AudioManager.Instance.UnmuteMusic();
            }

            if (_current.hideInventory)
            {
                InventoryView.Instance.ForceHide();
            }
            else
            {
                InventoryView.Instance.ForceShow();
            }
        }
    }
}
