/*
 * Tests each input against one threshold and reports the fraction that pass. With smooth off it
 * reports 1 only when all pass and 0 otherwise. With remember set, a pass is latched in memory and
 * keeps counting after the input leaves the threshold.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    public class BinaryTrigger : Hundred.Elbenia.Value {
        [SerializeField]
        private global::Elbenia.Components.Threshold threshold;

        [SerializeField]
        private Hundred.Elbenia.Value[] values;

        [SerializeField]
        private bool[] memory;

        [SerializeField]
        private bool remember;

        [SerializeField]
        private bool smooth = true;

        public override float GetValue() {
            if ( values.Length == 0 ) {
                return 0;
            }
            // A length change replaces memory with an all-false array, which also drops any
            // latched passes.
            if ( memory.Length != values.Length ) {
                memory = new bool[values.Length];
            }
            float result = 0f;
            float add = 1f/values.Length;
            for ( int i = 0, c = values.Length; i < c; i++ ) {
                if ( remember ) {
                    memory[i] = memory[i] || threshold.In( values[i].Get() );
                } else {
                    memory[i] = threshold.In( values[i].Get() );
                }
                result += memory[i] ? add : 0f;
            }
            // Approximately absorbs float rounding: four inputs add 0.25 each, and their sum must
            // read as exactly 1.
            return smooth ? result : Mathf.Approximately( 1f, result ) ? 1f : 0f;
        }

        public override void SetValue(float value) {

        }
    }
}
