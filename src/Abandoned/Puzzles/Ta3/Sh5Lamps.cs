/*
 * Fullscreen lamp-code panel where each button toggles a lamp and the puzzle is solved when the
 * pressed pattern equals _buttonPassword. Update compares each button's Value with its last state,
 * fades the lamp in or out, and plays a sound. In the same pass it checks every button against the
 * password, and on a full match the lit lamps turn _good and OnSolved closes the panel.
 */
using System;
using DG.Tweening;
using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3 {
    public class Sh5Lamps : PuzzleFullscreen {

        [Header("Buttons")]
        [SerializeField]
        private Button[] _buttons;
        
        [SerializeField]
        private bool[] _buttonPassword;
        
        private SpriteRenderer[] _buttonsLeds;
        private bool[] _buttonState;
        private Color _deselected;

        [Header("States")]
        [SerializeField]
        private Color _good = Color.green;
        
        [SerializeField]
        private Color _selected = Color.red;

        [Header("Sounds")]
        [SerializeField]
        private AudioSource _soundOn;
        
        [SerializeField]
        private AudioSource _soundOff;

        private bool _solved;
        
        private void Awake() {
            // The off colour is the selected colour made fully transparent, so lamps fade out
            // rather than change hue.
            _deselected = _selected;
            _deselected.a = 0;
            
            _buttonsLeds = new SpriteRenderer[_buttons.Length];
            _buttonState = new bool[_buttons.Length];
            for (int i = 0; i < _buttons.Length; ++i) {
                _buttonsLeds[i] = _buttons[i].GetComponent<SpriteRenderer>();
            }
        }

        private void OnEnable() {
            for (int i = 0; i < _buttons.Length; ++i) {
                _buttons[i].Value = 0;
                _buttonState[i] = false;
                _buttonsLeds[i].color = new Color(1, 0, 0, 0);
            }

            OnOpen();
        }

        private void Update() {
            if (!_solved) {
                var correct = true;
                for (int i = 0; i < _buttons.Length; ++i) {
                    var state = Math.Abs(_buttons[i].Value - 1) < 0.01f;
                    if (state != _buttonState[i]) {
                        _buttonsLeds[i].DOColor(state ? _selected : _deselected, 0.5f);
                        _buttonState[i] = state;
                        if (state) {
                            _soundOn.Play();
                        }
                        else {
                            _soundOff.Play();
                        }
                    }

                    // Every button counts toward the match, not only changed ones. An all-false
                    // password matches the reset state and solves on the first frame.
                    correct = correct && state == _buttonPassword[i];
                }

                if (correct) {
                    Solved();
                }
            }

            Tick();
        }

        private void Solved() {
            _solved = true;
            for (int i = 0; i < _buttons.Length; ++i) {
                // Only lit lamps turn green; unlit ones stay transparent.
                if (_buttonState[i]) {
                    _buttonsLeds[i].DOColor(_good, 0.5f);
                }
            }

            OnSolved();
        }
    }
}
