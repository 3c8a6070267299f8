/*
 * Fullscreen lift panel where each button picks a floor and the first press ends the puzzle.
 * Update polls every button until one changes state and records that button's index as _floor.
 * After _movingDuration it runs Close, which redraws the two-digit display, deactivates every
 * transition, starts the base OnClose, and hands the chosen floor's Transition to the doors.
 * _buttons, _floors and _transitions are all indexed by the same floor number.
 */
using System;
using Abandoned.Cola;
using UnityEngine;
using DG.Tweening;

namespace Abandoned.Puzzles.Ta3
{
    public class Lift : PuzzleFullscreen
    {
        [SerializeField] 
        private SpriteRenderer _displayLeft;
        
        [SerializeField] 
        private SpriteRenderer _displayRight;
        
        [SerializeField]
        private LiftDoors _doors;
        
        [SerializeField]
        private Button[] _buttons;
        private SpriteRenderer[] _buttonSprites;

        [SerializeField] 
        private Sprite _buttonPressed;
        
        [SerializeField] 
        private Sprite _buttonReleased;
        
        [SerializeField]
        private int[] _floors;
        
        [SerializeField] 
        private Transition[] _transitions;
        
        [SerializeField]
        private Sprite[] _displayNumbers;

        [Header("Lift")] 
        [SerializeField] 
        private float _movingDuration = 2f;
        
        [Header("Sounds")]
        [SerializeField]
        private AudioSource _soundMove;

        /// <summary>
        /// Last seen pressed state of each button, so only a change triggers a floor choice.
        /// </summary>
        private bool[] _buttonStates;

        private bool _solved;
        /// <summary>
        /// Index into _floors and _transitions. OnEnable does not reset it, so a reopened panel
        /// shows the last floor chosen.
        /// </summary>
        private int _floor;
        
        private void Awake() {
            _buttonSprites = new SpriteRenderer[_buttons.Length];
            _buttonStates = new bool[_buttons.Length];
            for (var i = 0; i < _buttons.Length; ++i) {
                _buttonSprites[i] = _buttons[i].GetComponent<SpriteRenderer>();
            }
        }

        private void OnEnable() {
            _solved = false;
            
            for (int i = 0; i < _buttons.Length; ++i) {
                _buttons[i].Value = 0;
                _buttonStates[i] = false;
                _buttonSprites[i].sprite = _buttonReleased;
            }

            RedrawDisplay();
            OnOpen();
        }

        private void RedrawDisplay()
        {
            // Splits the floor number into two digits: floor 12 shows sprite 1 on the left and
            // sprite 2 on the right, so values must be 0–99.
            _displayLeft.sprite = _displayNumbers[_floors[_floor]/10];
            _displayRight.sprite = _displayNumbers[_floors[_floor]%10];
        }

        private void Update() {
            if (!_solved) {
                for (int i = 0; i < _buttons.Length; ++i) {
                    // A button counts as pressed when its Value is within 0.01 of 1.
                    var state = Math.Abs(_buttons[i].Value - 1) < 0.01f;
                    if (state != _buttonStates[i]) {
                        _buttonSprites[i].sprite = state ? _buttonPressed : _buttonReleased;
                        _buttonStates[i] = state;
                        _floor = i;
                        // Setting _solved stops both the polling and Tick, so clicking the overlay
                        // can no longer close the panel.
                        _solved = true;
                        DOVirtual.DelayedCall(_movingDuration, Close);
                        _soundMove.Play();
                        break;
                    }
                }

                Tick();
            }
        }
        
        private void Close()
        {
            RedrawDisplay();
            foreach (Transition transition in _transitions)
            {
                transition.gameObject.SetActive(false);
            }
            // OnClose starts the slide-out at 0.4 s, and the doors open at 0.5 s.
            DOVirtual.DelayedCall(0.4f, OnClose);
            DOVirtual.DelayedCall(0.5f, CloseInteract);
        }

        private void CloseInteract()
        {
            RedrawDisplay();
            _doors.Open(_transitions[_floor]);
        }
    }
}
