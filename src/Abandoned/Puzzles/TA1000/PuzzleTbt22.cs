/*
 * Button-order lock built on Spine animations. CheckButtons watches each button's value, plays
 * press and release animations on changes, and writes each new press into the first free slot of
 * _butonsOrder. Once the lever's value reaches magnitude 0.9, the recorded order is compared once
 * with Password and the lever plays a fail or success animation. Complete events chain the rest. A
 * fail clears the lever and buttons. A success disables this component and opens the box, and the
 * end of the box's show animation reveals the hammer.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Abandoned.Puzzles.TA1000
{
    public class PuzzleTbt22 : MonoBehaviour
    {
        /// <summary>
        /// Expected button indices, compared slot by slot with _butonsOrder; it needs at least as
        /// many entries as there are buttons.
        /// </summary>
        private readonly int[] Password = {0, 5, 8, 4, 2, 9, 7, 6, 1, 3};

        private const string Press = "button_press";
        private const string Release = "button_release";
        private const string Fail = "lever_fail";
        private const string Success = "lever_sucsess";
        private const string Show = "box_release";
        private const string Released = "box_released";
        
        [SerializeField]
        private SkeletonAnimation[] _butons;
        /// <summary>
        /// -1 marks a free slot. Each press fills the next free slot, and presses after all slots
        /// are full are not recorded. Pressing the same button twice records it twice.
        /// </summary>
        private int[] _butonsOrder;
        /// <summary>
        /// Last seen pressed state per button, so animations play only when the state changes.
        /// </summary>
        private bool[] _butonsPressed;
        private Cola.Button[] _butonsValue;

        [SerializeField]
        private SkeletonAnimation _lever;
        private Cola.Button _leverButton;

        [SerializeField]
        private SkeletonAnimation _box;

        [SerializeField]
        private GameObject _hammer;

        private void Start()
        {
            _butonsOrder = new int[_butons.Length];
            _butonsPressed = new bool[_butons.Length];
            _butonsValue = new Cola.Button[_butons.Length];
            for (int i = 0; i < _butons.Length; i++)
            {
                _butonsValue[i] = _butons[i].GetComponent<Cola.Button>();
                _butonsOrder[i] = -1;
                _butonsPressed[i] = false;
            }

            _leverButton = _lever.GetComponent<Cola.Button>();
            // Both skeletons report to Complete, which dispatches on the animation name.
            _lever.state.Complete += Complete;
            _box.state.Complete += Complete;
        }

        /// <summary>
        /// Clears the recorded order and the button values. _butonsPressed is left alone, so
        /// CheckButtons sees each drop to 0 and plays the release animation.
        /// </summary>
        private void Reset()
        {
            for (int i = 0; i < _butons.Length; i++)
            {
                _butonsOrder[i] = -1;
                _butonsValue[i].Value = 0;
            }
        }

        /// <summary>
        /// Set on the first frame the lever is pulled, so the check and lever animation run once;
        /// only a fail completion clears it.
        /// </summary>
        private bool wait;
        
        private void Update()
        {
            // Below 0.9 in magnitude the buttons stay live; at 0.9 or more button input is no
            // longer read.
            if (System.Math.Abs(_leverButton.Value) < 0.9f)
            {
                CheckButtons();
            }
            else
            {
                if (!wait)
                {
                    wait = true;
                    var fail = false;
                    // An unpressed slot still holds -1, which never matches, so a partial entry
                    // fails.
                    for (int i = 0; i < _butonsOrder.Length; i++)
                    {
                        if (Password[i] != _butonsOrder[i])
                        {
                            fail = true;
                            break;
                        }
                    }

                    Play(_lever, fail ? Fail : Success);
                }
            }
        }

        private void CheckButtons()
        {
            for (int i = 0; i < _butonsValue.Length; i++)
            {
                var button = _butonsValue[i];
                if ((button.Value > 0) != _butonsPressed[i])
                {
                    _butonsPressed[i] = button.Value > 0;
                    if (_butonsPressed[i])
                    {
                        Play(_butons[i], Press);
                        
                        for (int j = 0; j < _butonsOrder.Length; j++)
                        {
                            if (_butonsOrder[j] == -1)
                            {
                                _butonsOrder[j] = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        Play(_butons[i], Release);
                    }
                }
            }
        }

        private void Play(SkeletonAnimation skeletonAnimation, string value)
        {
            // Plays on track 0 without looping, replacing whatever that track was playing.
            skeletonAnimation.AnimationState.SetAnimation(0, value, false);
        }

        private void Complete(TrackEntry trackEntry)
        {
            if (trackEntry.Animation.Name == Fail)
            {
                // Returning the lever to 0 makes the next Update read buttons again.
                _leverButton.Value = 0;
                Reset();
                wait = false;
            }

            if (trackEntry.Animation.Name == Success)
            {
                Play(_box, Show);
                // Disabling stops Update, but Complete stays subscribed, so the box's show
                // animation is still handled.
                enabled = false;
            }

            if (trackEntry.Animation.Name == Show)
            {
                _hammer.SetActive(true);
                Play(_box, Released);
            }
        }
    }
}
