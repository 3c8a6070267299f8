/*
 * Produces a value each frame according to the chosen kind: held as set, random in 0..1, or a
 * waveform driven by a phase time that wraps through 0..1 once per period seconds. GetValue
 * returns the last produced number. SetValue writes the phase rather than the value, so waveform
 * kinds jump to that point in their cycle, and the Value kind shows no change.
 */
using System;
using UnityEngine;

namespace Hundred.Elbenia {
    public class GeneratorValue : Value {
        [SerializeField]
        private float time;

        public enum GeneratorKind {
            Value,
            Increasing,
            Decreasing,
            Sinus,
            Cosinus,
            Random,
            Curve
        }

        [SerializeField]
        private GeneratorKind kind;

        [SerializeField]
        private float value = 0f;

        [SerializeField]
        private float period = 1;

        [SerializeField]
        private AnimationCurve curve = AnimationCurve.Linear( 0, 0, 1, 1 );

        public override float GetValue() {
            return value;
        }

        public override void SetValue(float value) {
            time = value;
        }

        private void Update() {
            if ( kind != GeneratorKind.Value ) {
                if ( kind == GeneratorKind.Random ) {
                    value = UnityEngine.Random.Range( 0, 1f );
                } else {
                    // Period is floored at 0.1 seconds, which limits how fast time can advance.
                    if ( period < 0.1f ) {
                        period = 0.1f;
                    }
                    time += Time.deltaTime / period;
                    if ( time > 1 ) {
                        // Subtracting 1 keeps the overshoot, so a phase of 1.05 carries on from
                        // 0.05.
                        time -= 1;
                    }
                    switch ( kind ) {
                        case GeneratorKind.Increasing:
                            value = time;
                            break;
                        case GeneratorKind.Decreasing:
                            value = 1 - time;
                            break;
                        case GeneratorKind.Sinus:
                            // Sin over half a turn rises from 0 to 1 at time 0.5 and falls back to
                            // 0.
                            value = Mathf.Sin( Mathf.PI * time );
                            break;
                        case GeneratorKind.Cosinus:
                            value = Mathf.Cos( Mathf.PI * time );
                            break;
                        case GeneratorKind.Curve:
                            value = curve.Evaluate( time );
                            break;
                    }
                    // Abs folds negative results upward. Cosinus at time 0.75 gives -0.71 and
                    // reads 0.71, so it runs from 1 down to 0 and back to 1.
                    value = Mathf.Abs( value );
                }
            }
        }
    }
}
