/*
 * Routes reads and writes to outputA while an input passes a threshold, or to outputB otherwise;
 * inverse swaps the routes. The test runs again on every read and write, so the chosen output can
 * change between calls.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    [System.Obsolete]
    public class SwitchTrigger : Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private bool inverse;

        [SerializeField]
        private Value input;

        [SerializeField]
        private Value outputA;

        [SerializeField]
        private Value outputB;

        private bool IsOpen() {
            bool result = threshold.In( input.GetValue() );
            if ( inverse ) {
                return !result;
            }
            return result;
        }

        public override float GetValue() {
            return IsOpen() ? outputA.GetValue() : outputB.GetValue();
        }

        public override void SetValue(float value) {
            if ( IsOpen() ) {
                outputA.SetValue( value );
            } else {
                outputB.SetValue( value );
            }
        }
    }
}
