/*
 * Passes output through while an input passes a threshold, with inverse flipping the test. When
 * closed, reads give 0 and writes store 0 in output. Update reads every frame so the serialized
 * result field holds the latest reading.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    [System.Obsolete]
    public class ValveTrigger : Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private bool inverse;

        [SerializeField]
        private Value input;

        [SerializeField]
        private Value output;

        [SerializeField]
        private float result;

        private bool IsOpen() {
            bool res = threshold.In( input.GetValue() );
            if ( inverse ) {
                return !res;
            }
            return res;
        }

        public override float GetValue() {
            result = IsOpen() ? output.GetValue() : 0;
            return result;
        }

        public override void SetValue(float value) {
            output.SetValue( IsOpen() ? value : 0 );
        }

        private void Update() {
            GetValue();
        }
    }
}
