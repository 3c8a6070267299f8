/*
 * Turns per-frame pointer input into interactions. Each tick, unless a global input block is
 * active, it either feeds the current drag target a position or, on a click, asks InteractManager
 * to hit-test the cursor position. Drag and Release set and clear that single drag target.
 * Beginning a location swap clears every registered interactable through the OnLocationSwapBegin
 * signal.
 */
using FenleZo.Abandoned.Model.Managers;
using Zenject;
using Hundred;
using System;
using Abandoned.Items;
using UnityEngine;

namespace Abandoned.Controllers
{
    public class InputController : IInitializable, ITickable, IDisposable
    {
        private readonly InputHelper _inputHelper;
        private readonly InteractManager _interactManager;
        private readonly TransitionManager _transitionManager;
        private readonly AbandonedSignal.OnLocationSwapBegin _onLocationSwapBegin;
        
        /// <summary>
        /// The one object currently being dragged, or null; while it is set, Tick sends it a
        /// position every frame.
        /// </summary>
        private IOnDragging _onDragging;
        
        [Inject]
        public InputController(InputHelper inputHelper, InteractManager interactManager,
                               TransitionManager transitionManager,
                               AbandonedSignal.OnLocationSwapBegin onLocationSwapBegin)
        {
            _inputHelper = inputHelper;
            _interactManager = interactManager;
            _transitionManager = transitionManager;
            _onLocationSwapBegin = onLocationSwapBegin;
        }

        public void Initialize()
        {
            // Subscribing here and unsubscribing in Dispose ties the handler to the same container
            // lifecycle.
            _onLocationSwapBegin.Listen(Clear);
        }

        public void Dispose()
        {
            _onLocationSwapBegin.Unlisten(Clear);
        }

        public void Clear()
        {
            // Runs when a location swap begins, so objects of the location being left stop being
            // hit-tested.
            _interactManager.Clear();
        }

        public void Tick()
        {
            // A block, such as the one TransitionManager adds during a swap, stops both dragging
            // and clicks for the whole frame.
            if (BlockInputManager.Instance.IsBlocked)
            {
                return;
            }
            
            if (_onDragging != null)
            {
                // OnMouse chooses which of the helper's two position sources drives the drag.
                if (_onDragging.OnMouse)
                {
                    _onDragging.OnDragging(_inputHelper.MousePosition());
                }
                else
                {
                    _onDragging.OnDragging(_inputHelper.CursorPosition());
                }

                // Unlike the idle branch below, a click during a drag is checked even while a
                // transition is running.
                if (_inputHelper.Click())
                {
                    _interactManager.Check(_inputHelper.CursorPosition());
                }
            }
            else
            {
                if (!_inputHelper.Click())
                {
                    return;
                }
                
                Vector2 position = _inputHelper.CursorPosition();
                
                // Clicks that land while TransitionManager or its view reports a move in progress
                // are dropped.
                if (!_transitionManager.IsTranslating)
                {
                    _interactManager.Check(position);
                }
            }
        }

        public void Drag(IOnDragging value)
        {
            _onDragging = value;
        }

        public void Release(IOnDragging value)
        {
            // Only the current target can release itself, so a late Release from an earlier drag
            // does not cancel a newer one.
            if (value == _onDragging)
            {
                _onDragging = null;
            }
        }
    }
}
