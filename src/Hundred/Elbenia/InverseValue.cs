/*
 * Mirrors another value as one minus it on both reads and writes, so writing 0.3 stores 0.7
 * underneath.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class InverseValue : Value {
        [SerializeField]
        private Hundred.Elbenia.Value value;

        public override float GetValue() {
            return 1f - value.GetValue();
        }

        public override void SetValue(float value) {
            this.value.SetValue( 1f - value );
        }
    }
}
