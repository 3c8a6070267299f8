/*
 * Reports how long an input has stayed inside a threshold as a fraction of delay, and reports 1
 * once that time exceeds delay. Leaving the threshold resets the timer when resetOnOut is set;
 * otherwise the timer keeps its progress.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    public class DelayTrigger : Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private Value input;

        [SerializeField]
        private float delay = 1f;

        private float time;

        [SerializeField]
        private bool resetOnOut = true;

        public override float GetValue() {
            if ( threshold.In( input.Get() ) ) {
                // The timer advances only when GetValue is called, by one frame's time per call.
                time += Time.deltaTime;
                if ( time > delay ) {
                    return 1;
                }
            } else if ( resetOnOut ) {
                time = 0f;
            }
            // No time inside reads 0, with a delay of 0 too.
            return time > 0 ? time / delay : 0;
        }

        public override void SetValue(float value) {

        }
    }
}
