/*
 * Adds to an input an offset that grows by gravity times 0.001 on every read, and clamps the sum
 * to 0..1. The offset restarts at 0 each time the component is enabled.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class GravityValue : Hundred.Elbenia.Value {
        [SerializeField]
        private Hundred.Elbenia.Value input;

        [SerializeField]
        private float gravity = 1;

        private float previous;

        private void OnEnable() {
            previous = 0;
        }

        public override float GetValue() {
            previous += gravity * 0.001f;
            return Mathf.Clamp( input.Get() + previous, 0f, 1f );
        }

        public override void SetValue(float value) {

        }
    }
}
