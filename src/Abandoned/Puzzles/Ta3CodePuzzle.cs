/*
 * Runs a four-digit keypad behind a hatch. Number buttons write digits onto four display slots,
 * the button at index 10 checks the entered digits against _password, and the hatch buttons play
 * Spine opening or closing animations. Input is read only while _input is set; it is cleared
 * during hatch animations and the wrong-code flash, and restored by OnComplete or ClearAll. A
 * correct code colors the light and calls OnSolved inside an input block. A wrong one flashes the
 * light and digits through the _wrong gradient, then clears the display.
 */
using Abandoned.Cola;
using Abandoned.Puzzles.Ta3;
using FenleZo.Abandoned.Model.Managers;
using DG.Tweening;
using Helpers;
using Spine;
using Spine.Unity;
using SpineAnimationState = Spine.AnimationState;
using UnityEngine;

namespace Abandoned.Puzzles
{
    public class Ta3CodePuzzle : PuzzleFullscreen
    {
        private const string AnimationHatchOpen = "opening";
        private const string AnimationHatchClose = "closing";
        
        [Header("Puzzle")]
        [SerializeField] private SkeletonAnimation _animation;
        /// <summary>
        /// Compared entry by entry with _passwordCurrent, which has four slots, so this array holds
        /// at most four values.
        /// </summary>
        [SerializeField] private int[] _password;
        /// <summary>
        /// Digit entered in each display slot, or -1 for an empty slot; an empty slot never matches
        /// a password digit.
        /// </summary>
        private int[] _passwordCurrent;
        /// <summary>
        /// Count of digits typed since the last clear; it reaches 4 before wrapping.
        /// </summary>
        private int _current;
        
        [Header("Buttons")]
        [SerializeField] private Sprite[] _buttonsPressed;
        [SerializeField] private Button[] _buttons;
        private SpriteRenderer[] _buttonsImage;
        [SerializeField] private SpriteRenderer _light;
        [SerializeField] private SpriteRenderer[] _digits;
        [SerializeField] private Sprite[] _digitSprites;
        [SerializeField] private Button _hatch;
        [SerializeField] private Button _hatchOpened;
        [SerializeField] private Gradient _pixels;
        [SerializeField] private Gradient _wrong;
        [SerializeField] private Color _good;
        
        [Header("Sounds")]
        [SerializeField] private AudioSource _soundButton;
        [SerializeField] private AudioSource _soundCloseStash;
        [SerializeField] private AudioSource _soundOpenStash;
        [SerializeField] private AudioSource _soundCorrect;
        [SerializeField] private AudioSource _soundIncorrect;
        
        private Transform _buttonsParent;
        private Transform _digitsParent;
        private bool _solved;
        private bool _opened;
        /// <summary>
        /// False while a hatch animation or the wrong-code flash runs; Update then ignores all
        /// buttons.
        /// </summary>
        private bool _input = true;
        
        private void Awake()
        {
            _passwordCurrent = new int[4];
            // Setup sprites
            _buttonsImage = new SpriteRenderer[_buttons.Length];
            for (var i = 0; i < _buttonsImage.Length; i++)
            {
                _buttonsImage[i] = _buttons[i].GetComponent<SpriteRenderer>();
                // Each button's renderer keeps its pressed sprite and is only enabled to show a
                // press.
                _buttonsImage[i].sprite = _buttonsPressed[i];
                _buttonsImage[i].enabled = false;
            }
            
            // The parents of the first button and the first digit are hidden and shown as whole
            // groups around hatch animations.
            _buttonsParent = _buttons[0].transform.parent;
            _digitsParent = _digits[0].transform.parent;
        }

        private void OnEnable()
        {
            // Reset buttons
            for (var i = 0; i < _buttons.Length; i++)
            {
                _buttons[i].Value = 0;
                _buttonsImage[i].sprite = _buttonsPressed[i];
            }

            // Reset screen
            for (var i = 0; i < _digits.Length; i++)
            {
                ClearDigit(i, true);
                // _digits must have no more entries than the four slots of _passwordCurrent.
                _passwordCurrent[i] = -1;
            }

            _current = 0;
            OnOpen();
            
            _input = true;
            // _opened is kept across disables, so the open-hatch button reappears if the hatch was
            // left open.
            _hatchOpened.gameObject.SetActive(_opened);
        }

        private void OnDisable()
        {
            _animation.AnimationState.Complete -= OnComplete;
        }

        private void Update()
        {
            if (!_solved && _input)
            {
                // Either hatch button toggles the hatch, and the frame ends there without reading
                // the keypad.
                if (_hatch.Value > 0 || _hatchOpened.Value > 0)
                {
                    _hatch.Value = 0;
                    _hatchOpened.Value = 0;
                    if (_opened)
                        CloseHatch();
                    else
                        OpenHatch();
                    return;
                }
                
                for (var i = 0; i < _buttons.Length; i++)
                {
                    // Value 1 marks a fresh press. It is set to 0.8 and then lowered by 0.2 each
                    // frame, which keeps the pressed sprite visible for a few frames and handles
                    // each press once.
                    if (_buttons[i].Value == 1f)
                    {
                        if (_soundButton)
                        {
                            _soundButton.Play();
                        }
                        _buttons[i].Value = 0.8f;
                        // Index 10 is the check button; every other index enters its own number as
                        // the digit.
                        if (i == 10)
                        {
                            // _solved starts true and is cleared by any mismatch, so it doubles as
                            // the check result.
                            _solved = true;
                            for (var c = 0; c < _password.Length; c++)
                            {
                                if (_password[c] != _passwordCurrent[c])
                                    _solved = false;
                            }

                            if (_solved)
                            {
                                Solved();
                            }
                            else
                            {
                                Wrong();
                            }
                        }
                        else
                        {
                            // A fifth digit starts over: after 1, 2, 3, 4, pressing 5 clears slots
                            // 1 to 3 and writes 5 over slot 0.
                            if (_current == 4)
                            {
                                for (var c = 1; c < 4; c++)
                                {
                                    ClearDigit(c);
                                    _passwordCurrent[c] = -1;
                                }

                                _current = 0;
                            }

                            _passwordCurrent[_current % 4] = i;
                            SetDigit(_current % 4, i);
                            _current++;
                        }
                    }
                    else if (_buttons[i].Value > 0)
                    {
                        _buttons[i].Value -= 0.2f;
                    }

                    _buttonsImage[i].enabled = _buttons[i].Value > 0;
                }

            }
            
            Tick();
        }

        private void OnComplete(TrackEntry entry)
        {
            var animation = entry.Animation.Name;
            
            // The keypad is shown again only after closing; after opening it stays hidden.
            if (animation == AnimationHatchClose)
            {
                _buttonsParent.gameObject.SetActive(true);
                _digitsParent.gameObject.SetActive(true);
            }
            _input = true;
            // The open-hatch button is active only while the hatch is open.
            _hatchOpened.gameObject.SetActive(_opened);
        }

        private void SetDigit(int index, int value)
        {
            _digits[index].sprite = _digitSprites[value];
            // Each slot gets its own gradient color: slot 0 samples 0.1 and slot 3 samples 0.85.
            _digits[index].DOColor(_pixels.Evaluate(0.1f + index * 0.25f), 0.3f);
        }

        private void ClearAll()
        {
            ClearDigit(0, true);
            ClearDigit(1, true);
            ClearDigit(2, true);
            ClearDigit(3, true);
            // Replaces the array with four empty slots, matching the four display digits.
            _passwordCurrent = new[] { -1, -1, -1, -1 };
            _current = 0;
            // Re-enables input at the end of the wrong-code flash.
            _input = true;
        }
        
        private void ClearDigit(int index, bool now = false)
        {
            _digits[index].color = new Color(1, 1, 1, 0);
            _digits[index].sprite = null;
        }

        public void OpenHatch()
        {
            _input = false;
            _opened = true;
            Play(AnimationHatchOpen);
            if (_soundOpenStash)
            {
                _soundOpenStash.Play();
            }
        }

        public void CloseHatch()
        {
            _input = false;
            _opened = false;
            Play(AnimationHatchClose);
            if (_soundCloseStash)
            {
                _soundCloseStash.Play();
            }
        }

        public void Solved()
        {
            // OnSolved runs between AddBlock and RemoveBlock under the same key.
            BlockInputManager.Instance.AddBlock("Ta3CodePuzzle");
            if (_soundCorrect)
            {
                _soundCorrect.Play();
            }
            _light.DOColor(_good, 0.4f);
            OnSolved();
            BlockInputManager.Instance.RemoveBlock("Ta3CodePuzzle");
        }

        private void WrongColor(float value)
        {
            // The light and all four digits take the same color from the gradient at this point of
            // the flash.
            var color = _wrong.Evaluate(value);
            _light.color = color;
            _digits[0].color = color;
            _digits[1].color = color;
            _digits[2].color = color;
            _digits[3].color = color;
        }

        public void Wrong()
        {
            if (_soundIncorrect)
            {
                _soundIncorrect.Play();
            }
            _input = false;
            // Value runs from 0 to 1 over 1.8 s, and ClearAll then clears the display and restores
            // input.
            DOVirtual.Float(0, 1, 1.8f, WrongColor).SetEase(Ease.Linear).OnComplete(ClearAll);
            // _current is zeroed now, although the digits stay visible until ClearAll.
            _current = 0;
        }

        private void Play(string animation)
        {
            // Subscribes on every play, once: an earlier subscription is dropped first.
            _animation.AnimationState.Complete -= OnComplete;
            _animation.AnimationState.Complete += OnComplete;
            // Keypad and digits stay hidden until OnComplete; only the closing animation shows
            // them again.
            _buttonsParent.gameObject.SetActive(false);
            _digitsParent.gameObject.SetActive(false);
            _animation.AnimationState.SetAnimation(0, animation, false);
        }

    }
}
