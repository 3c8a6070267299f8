/*
 * Fires a transition once, a set delay after a condition value turns non-zero. Value reads 0 until
 * the delay has passed and 1 from then until the component is enabled again. The transition runs
 * one frame after Value becomes 1. For example, with delay 0.5, the countdown starts on the frame
 * the condition trips. It drops below 0 after about 0.5 s, which sets Value to 1, and
 * InteractInstant runs on the following frame.
 */
using Abandoned;
using UnityEngine;

namespace FenleZo.Abandoned.Controllers
{
    using global::Abandoned.Cola;

    public class EventTransition : AbstractValue
    {
        public override double Value
        {
            get => value;
            set => this.value = value;
        }

        [Header("General")]
        public Transition transition;

        public AbstractValue condition;

        public float delay;

        [Header("Value")]
        public double value;

        private bool isInteracted;

        private float currentDelay;

        private bool interactNext;

        void OnEnable()
        {
            // Re-enabling resets everything, so the transition can fire once more per enable.
            value = 0;
            isInteracted = false;
            interactNext = false;
        }

        void Update()
        {
            // Checked before the countdown so the transition runs a frame after value becomes 1.
            if (interactNext)
            {
                interactNext = false;
                transition.InteractInstant();
            }
            // A delay of 0 fires on the next frame; a negative one never starts the countdown.
            if (isInteracted && currentDelay >= 0)
            {
                currentDelay -= Time.deltaTime;
                if (currentDelay < 0)
                {
                    value = 1;
                    interactNext = true;
                }
            }

            // Once isInteracted is set, it stays set until the next enable. A negative
            // currentDelay after firing stops further countdowns.
            if (!isInteracted && condition.Value != 0)
            {
                currentDelay = delay;
                isInteracted = true;
            }
        }
    }
}
