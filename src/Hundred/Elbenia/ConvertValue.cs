/*
 * Maps another value through an animation curve on reads, clamped to 0..1 unless clamped is off.
 * Writes run the incoming value through the same curve, always clamp it, and store it in the
 * wrapped value. The curve is therefore applied in the same direction both ways.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class ConvertValue : Value {
        [SerializeField]
        private AnimationCurve converter;

        [SerializeField]
        private Value value;

        [SerializeField]
        private bool clamped = true;

        public override float GetValue() {
            if ( clamped ) {
                return Mathf.Clamp( converter.Evaluate( value.GetValue() ), 0f, 1f );
            } else {
                return converter.Evaluate( value.GetValue() );
            }
        }

        public override void SetValue(float value) {
            this.value.SetValue( Mathf.Clamp( converter.Evaluate( value ), 0f, 1f ) );
        }
    }
}
