/*
 * Each frame adds only the rise of an input, scaled by multiplier, to a stored value, subtracts a
 * fixed decrease and keeps the result in 0..1.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class AccumulatorValue : Hundred.Elbenia.Value {
        [SerializeField]
        private Value input;

        [SerializeField]
        private float decrease;

        [SerializeField]
        private float value;

        private float previous;

        [SerializeField]
        private float multiplier = 1;

        public override float GetValue() {
            return value;
        }

        public override void SetValue(float value) {
            this.value = value;
        }

        private void Update() {
            float current = input.Get();
            float delta = ( current - previous ) * multiplier;
            // Falls add nothing. With multiplier 1, input going from 0.2 to 0.5 and decrease 0.01,
            // the value grows by 0.29.
            value = Mathf.Clamp( value + ( delta > 0 ? delta : 0 ) - decrease, 0f, 1f );
            previous = current;
        }
    }
}
