/*
 * Clamps another value to 0..1 on both reads and writes, so writing 1.4 stores 1 in the input.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    public class ValueClamped : Value {
        [SerializeField]
        private Value input;

        public override float GetValue() {
            return Mathf.Clamp( input.Get(), 0, 1 );
        }

        public override void SetValue(float value) {
            input.SetValue( Mathf.Clamp( value, 0, 1 ) );
        }

    }
}
