using Hundred.Dooo;
using UnityEngine;

namespace Hundred.Elbenia {
    public class RotateValue : Hundred.Elbenia.Value {
        [SerializeField]
        private RotateInput input;

        [SerializeField]
        private float maximum;

        [SerializeField]
        private float minimum;

        /// <summary>
        /// Maps the angle between minimum and maximum to 0..1; equal limits divide by zero.
        /// </summary>
        public override float GetValue() {
            return ( input.GetValue() - minimum ) / ( maximum - minimum );
        }

        /// <summary>
        /// The exact inverse of GetValue: the angle is the minimum plus the value times the span.
        /// </summary>
        public override void SetValue(float value) {
            input.SetValue( minimum + value * ( maximum - minimum ) );
        }
    }
}
