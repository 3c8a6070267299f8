/*
 * Latches once an input passes a threshold and stays latched until a reset value passes the same
 * threshold; inverse swaps the result. While the result is open, reads and writes pass through to
 * output. While it is closed, reads give 0 and writes store 0.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    [System.Obsolete]
    public class HoldTrigger : Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private bool inverse;

        [SerializeField]
        private bool opened;

        [SerializeField]
        private Value input;

        [SerializeField]
        private Value reset;

        [SerializeField]
        private Value output;

        private bool IsOpen() {
            if ( opened ) {
                // Reset is checked only while latched, so a reset that passes before the input has
                // no effect. Every read and every write re-evaluates the latch.
                if ( reset != null && threshold.In( reset.GetValue() ) ) {
                    opened = false;
                    return inverse;
                }
                return !inverse;
            } else {
                opened = threshold.In( input.GetValue() );
                return opened ? !inverse : inverse;
            }
        }

        public override float GetValue() {
            return IsOpen() ? output.GetValue() : 0;
        }

        public override void SetValue(float value) {
            output.SetValue( IsOpen() ? value : 0 );
        }
    }
}
