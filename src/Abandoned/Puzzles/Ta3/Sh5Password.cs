/*
 * Reads a grid of toggle buttons as a typed code. Each time a button changes between lit and
 * unlit, its character from Alphabet is appended to _current, and pressing the accept button
 * compares the whole string with _password. A wrong code unlights the lit buttons with a blinking
 * fade, and the reset button clears them; both flash their own sprite and empty _current. After a
 * match, Update stops reading buttons while Tick still runs, and OnSolved fires after
 * _solvedDelay.
 */
using System;
using Abandoned.Cola;
using DG.Tweening;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class Sh5Password : PuzzleFullscreen
    {
        /// <summary>
        /// Button i is written as Alphabet[i], so buttons 10 and 11 add 'A' and 'B'.
        /// </summary>
        private const string Alphabet = "0123456789AB";
        [SerializeField] private Button[] _buttons;
        [SerializeField] private Button _accept;
        [SerializeField] private Button _reset;
        [SerializeField] private AnimationCurve _blinking;
        private SpriteRenderer[] _buttonSprites;
        /// <summary>
        /// Last seen lit state of each button; Update appends a character only when the current
        /// state differs from this.
        /// </summary>
        private bool[] _buttonStates;
        [Header("Alphabet is: 0123456789AB")]
        [SerializeField] private string _password;
        /// <summary>
        /// Shown in the inspector; it is rebuilt from presses and emptied on enable, accept and
        /// reset.
        /// </summary>
        [SerializeField] private string _current;

        [Header("Sounds")]
        [SerializeField] private AudioSource _soundPress;
        [SerializeField] private AudioSource _soundReset;
        [SerializeField] private AudioSource _soundWrongCode;
        [SerializeField] private AudioSource _soundAccept;

        [SerializeField] private float _solvedDelay = 0.5f;
        
        private bool _solved;

        private void Awake()
        {
            // Sprites are cached once, so each button needs a SpriteRenderer on its own object.
            _buttonSprites = new SpriteRenderer[_buttons.Length];
            _buttonStates = new bool[_buttons.Length];
            for (var i = 0; i < _buttons.Length; i++)
                _buttonSprites[i] = _buttons[i].GetComponent<SpriteRenderer>();
        }

        private void OnEnable()
        {
            _current = string.Empty;
            for (var i = 0; i < _buttons.Length; i++)
            {
                _buttons[i].Value = 0;
                _buttonStates[i] = false;
                // Alpha 0 hides every button's lit sprite at the start of a session.
                _buttonSprites[i].color = new Color(1, 1, 1, 0);
            }
            
            OnOpen();
        }

        private void Update()
        {
            if (!_solved)
            {
                // Accept is checked before reset and the toggles, and each branch returns, so only
                // one action runs in a frame.
                if (_accept.Value > 0.9)
                {
                    Accept();
                    return;
                }
                if (_reset.Value > 0.9)
                {
                    Reset();
                    _soundReset.Play();
                    return;
                }
                
                for (var i = 0; i < _buttons.Length; i++)
                {
                    // A button counts as lit only when Value is within 0.01 of 1.
                    var state = Math.Abs(_buttons[i].Value - 1) < 0.01f;
                    if (state != _buttonStates[i])
                    {
                        _buttonSprites[i].DOColor(state ? Color.white : Color.clear, 0.5f);
                        _buttonStates[i] = state;
                        // Lighting and unlighting both add the character: pressing 3 on and then
                        // off gives "33", while pressing 3 and then 10 gives "3A".
                        _current += Alphabet[i];
                        _soundPress.Play();
                    }
                }
            }
            Tick();
        }

        private void Accept()
        {
            if (_password == _current)
            {
                Solved();
            }
            else
            {
                for (var i = 0; i < _buttons.Length; i++)
                {
                    if (!_buttonStates[i])
                        continue;
                    _buttons[i].Value = 0;
                    _buttonStates[i] = false;
                    // Button states are cleared at once, but their sprites fade over 2.5 s
                    // following the _blinking curve.
                    _buttonSprites[i].DOColor(Color.clear, 2.5f).SetEase(_blinking);
                }
                
                _soundWrongCode.Play();
            }

            var acceptSprite = _accept.GetComponent<SpriteRenderer>();
            // The accept sprite lights for 0.25 s, holds 2.25 s and fades in 0.5 s, three seconds
            // in all.
            DOTween.Sequence()
                .Append(acceptSprite.DOColor(Color.white, 0.25f))
                .AppendInterval(2.25f)
                .Append(acceptSprite.DOColor(Color.clear, 0.5f));
            _accept.Value = 0;
            _current = string.Empty;
        }

        private void Reset()
        {
            for (var i = 0; i < _buttons.Length; i++)
            {
                if (!_buttonStates[i])
                    continue;
                _buttons[i].Value = 0;
                _buttonStates[i] = false;
                _buttonSprites[i].DOColor(Color.clear, 0.5f);
            }
            
            var resetSprite = _reset.GetComponent<SpriteRenderer>();
            DOTween.Sequence()
                .Append(resetSprite.DOColor(Color.white, 0.25f))
                .AppendInterval(0.25f)
                .Append(resetSprite.DOColor(Color.clear, 0.25f));
            _reset.Value = 0;
            _current = string.Empty;
        }

        private void Solved()
        {
            _solved = true;
            // _solved is set first, so Update stops reading buttons during the delay.
            DOVirtual.DelayedCall(_solvedDelay, OnSolved);
            _soundAccept.Play();
        }
    }   
}
