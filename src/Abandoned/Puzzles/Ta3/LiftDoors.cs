/*
 * Plays the lift door animation and, once the opening animation completes, triggers the Transition
 * it was given.
 */
using Abandoned.Cola.Components;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3
{
    public class LiftDoors : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation _animation;
        
        [SerializeField]
        private ButtonActivator _panel;

        [SerializeField] 
        private AudioSource _soundOpen;
        
        private Transition _transition;

        private void Awake()
        {
            
        }

        private void OnEnable()
        {
            // Each enable resets the doors to closed and re-enables the button panel.
            _panel.enabled = true;
            SetAnimation("closed");
        }

        public void Open(Transition transition)
        {
            if (_soundOpen != null)
            {
                _soundOpen.Play();
            }
            
            _transition = transition;
            _panel.enabled = false;
            SetAnimation("opening");
            // Subscribed after SetAnimation. Complete removes itself, so each Open triggers the
            // transition once.
            _animation.state.Complete += Complete;
        }

        private void SetAnimation(string value)
        {
            _animation.AnimationState.SetAnimation(0, value, false);
        }

        private void Complete(TrackEntry trackentry)
        {
            _transition.Interact();
            _animation.state.Complete -= Complete;
        }
    }
}
