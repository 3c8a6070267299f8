/*
 * Multiplies two values, clamped to 0..1 unless clamped is off. Writes are ignored.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class MultipleValue : Hundred.Elbenia.Value {
        [SerializeField]
        private Hundred.Elbenia.Value A;

        [SerializeField]
        private Hundred.Elbenia.Value B;

        [SerializeField]
        private bool clamped = true;

        public override float GetValue() {
            if ( clamped ) {
                // Example: 0.5 times 0.4 gives 0.2, while 2 times 3 gives 6 when unclamped.
                return Mathf.Clamp( A.Get() * B.Get(), 0 ,1 );
            } else {
                return A.Get() * B.Get() ;
            }
        }

        public override void SetValue(float value) {

        }
    }
}
