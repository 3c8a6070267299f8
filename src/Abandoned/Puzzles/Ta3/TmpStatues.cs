/*
 * Drives one of two paired Spine statues. A statue stays hidden until a coin is placed in _coins;
 * it then unhides and shows a plate button that cycles its plate animation. Whenever an animation
 * on a visible, unsolved statue completes, both statues' plate indices are compared with their
 * _solution values. A match plays the solving animation here and the solved one on _sibling, opens
 * _transition and sets puzzleSolved. coinPlaced and puzzleSolved restore these states when the
 * statue is enabled again.
 */
using Abandoned.Cola;
using Abandoned.Cola.Components;
using DG.Tweening;
using Helpers;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class TmpStatues : MonoBehaviour
    {
        /// <summary>
        /// Spine animation names used by Play; the plate animations come from _plates.
        /// </summary>
        private const string Hidden = "hidden";
        private const string Unhidding = "unhidding";
        private SkeletonAnimation _statue;
        public AbstractValue coinPlaced;
        public AbstractValue puzzleSolved;
        [SerializeField] private ItemInput _coins;
        [SerializeField] private Button _plate;
        [SerializeField] private TmpStatues _sibling;
        [SerializeField] private int _solution;
        [SerializeField] private Transition _transition;
        [SerializeField, SpineAnimation] private string[] _plates;
        private bool _hidden;
        private bool _solved;
        /// <summary>
        /// Index into _plates of the plate shown now, advanced by one per plate press.
        /// </summary>
        private int _current;

        [Header("Sounds")]
        [SerializeField] private AudioSource _insertCoin;
        [SerializeField] private AudioSource _flipping;
        [SerializeField] private AudioSource _moving;
        private SoundPlay _playMoving;
        [SerializeField] private AudioSource _solving;

        private void Awake()
        {
            _statue = GetComponent<SkeletonAnimation>();
            _playMoving = _moving.GetComponent<SoundPlay>();
        }

        private void OnEnable()
        {
            // Setup runs 0.01 s later through DOTween rather than inside OnEnable.
            DOVirtual.DelayedCall(0.01f, ActuallyEnable);
        }

        private void ActuallyEnable()
        {
            // Setup coin state
            if (_coins.Value < 0.9)
            {
                // With no coin yet, the statue is shown hidden and only the coin slot is active.
                Play(Hidden);
                _hidden = true;
                GameObjectHelpers.Activate(_coins);
                GameObjectHelpers.Deactivate(_plate);
            }
            else
            {
                _hidden = false;
                GameObjectHelpers.Deactivate(_coins);
                GameObjectHelpers.Activate(_plate);
            }
            
            // Setup action on complete
            _statue.AnimationState.Complete += OnComplete;

            // Handle shared values
            if (coinPlaced.Value == 1)
            {
                // A coin placed earlier shows the statue unhidden at once, jumping to the final
                // pose of the unhiding animation without playback.
                _hidden = false;
                GameObjectHelpers.Deactivate(_coins);
                GameObjectHelpers.Activate(_plate);
                Play(Unhidding, true);
            }

            if (puzzleSolved.Value == 1)
            {
                // A puzzle already solved goes straight to the solved animation and drops the
                // completion handler.
                SolvedOther();
            }
        }

        private void OnDisable()
        {
            _statue.AnimationState.Complete -= OnComplete;
        }

        private void Update()
        {
            if (_hidden)
            {
                // The coin counts once Value passes 0.9; the slot is deactivated and coinPlaced is
                // set, so the state survives a later enable.
                if (_coins.Value > 0.9)
                {
                    _hidden = false;
                    GameObjectHelpers.Deactivate(_coins);
                    if (_insertCoin != null)
                    {
                        _insertCoin.Play();
                    }
                    
                    if (_playMoving != null)
                    {
                        _playMoving.Play();
                    }
                    Play(Unhidding);
                    coinPlaced.Value = 1;
                }
            }
            else if (!_solved)
            {
                // Plate presses act only when unhidden and unsolved; with four plate animations,
                // index 3 wraps to 0.
                if (_plate.Value > 0.9)
                {
                    _plate.Value = 0;
                    _current = (_current + 1) % _plates.Length;
                    // The plate stays inactive until OnComplete, so no new press lands while the
                    // flip animation plays.
                    GameObjectHelpers.Deactivate(_plate);

                    if (_flipping != null)
                    {
                        _flipping.Play();
                    }
                    
                    Play(_plates[_current]);
                }
            }
        }

        private void OnComplete(TrackEntry entry)
        {
            // Runs after any animation on this statue ends, including the unhiding one, so a coin
            // alone can complete the puzzle if both plates already match.
            if (!_solved && !_hidden)
            {
                if (IsSolved())
                {
                    Solved();
                    _sibling.SolvedOther();
                    if (_solving != null)
                    {
                        _solving.Play();
                    }
                }
                else
                {
                    // No match yet, so the plate is reactivated for the next press.
                    GameObjectHelpers.Activate(_plate);
                }
            }
        }

        private void Solved()
        {
            // "solving" plays only on the statue whose animation completed; the sibling gets
            // "solved" through SolvedOther.
            Play("solving");
            _solved = true;
            // Unsubscribing ends plate handling here, and _solved also stops Update from reading
            // the plate.
            _statue.AnimationState.Complete -= OnComplete;
            _sibling.SolvedOther();
            GameObjectHelpers.Activate(_transition);
            puzzleSolved.Value = 1;
        }

        private void SolvedOther()
        {
            Play("solved");
            _solved = true;
            _statue.AnimationState.Complete -= OnComplete;
            GameObjectHelpers.Activate(_transition);
        }

        private void Play(string animation, bool jumpToEnd = false)
        {
            // state can be null before the SkeletonAnimation has initialized, and the call is then
            // skipped.
            if (_statue.state != null)
            {
                _statue.state.SetAnimation(0, animation, false);
                if (jumpToEnd)
                {
                    // Setting TrackTime to the duration shows the animation's last frame at once.
                    _statue.state.GetCurrent(0).TrackTime = _statue.state.GetCurrent(0).Animation.Duration;
                }
            }
        }

        private bool IsSolved()
        {
            // Reads the sibling's private fields directly; both statues must be unhidden and on
            // their solution plate.
            return !_hidden && 
                   !_sibling._hidden && 
                   _current == _solution && 
                   _sibling._current == _sibling._solution;
        }

    }
}
