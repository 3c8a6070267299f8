/*
 * Reads 1 when no input fails the threshold's Out test, 0 as soon as one fails, and 1 for an empty
 * list. Writes copy the same value to every input.
 */
using Hundred.Elbenia;
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia.Trigger {
    public class BundleTrigger : Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private Value[] inputs;

        public override float GetValue() {
            for ( int i = 0, c = inputs.Length; i < c; i++ ) {
                if ( threshold.Out( inputs[i].Get() ) ) {
                    return 0;
                }
            }
            return 1;
        }

        public override void SetValue(float value) {
            foreach ( Value item in inputs ) {
                item.SetValue( value );
            }
        }
    }
}
