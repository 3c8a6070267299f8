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
        /// The minimum is not added back on writes, so this is not the exact inverse of GetValue.
        /// </summary>
        public override void SetValue(float value) {
            input.SetValue( value * ( maximum - minimum ) );
        }
    }
}
