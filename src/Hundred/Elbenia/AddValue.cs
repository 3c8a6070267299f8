/*
 * Sums two values, or subtracts B from A when sub is set, clamped to 0..1 unless clamped is off.
 * Writes are ignored.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class AddValue : Hundred.Elbenia.Value {
        [SerializeField]
        private Hundred.Elbenia.Value A;

        [SerializeField]
        private Hundred.Elbenia.Value B;

        [SerializeField]
        private bool sub;

        [SerializeField]
        private bool clamped = true;

        public override float GetValue() {
            if ( clamped ) {
                // For example, A 0.8 plus B 0.5 gives 1.3, which is clamped to 1. With sub set it
                // gives 0.3.
                return Mathf.Clamp( A.Get() + B.Get() * (sub ? -1 : 1), 0 ,1 );
            } else {
                return A.Get() + B.Get() * ( sub ? -1 : 1 );
            }
        }

        public override void SetValue(float value) {

        }
    }
}
