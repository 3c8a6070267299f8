/*
 * Tests whether a value, mapped through an animation curve, lies inside the closed from..to band,
 * with including inverting the result. The double overloads cast to float and reuse the float
 * path, and Out is always the negation of In.
 */
using System;
using UnityEngine;

namespace Elbenia.Components
{

    [Serializable]
    public class Threshold
    {
        [Range(0.0f, 1.0f)]
        [SerializeField]
        public float from = 0.99f;

        [Range(0.0f, 1.0f)]
        [SerializeField]
        public float to = 1.0f;


        [SerializeField]
        public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [SerializeField]
        public bool including = true;

        public bool In(float value)
        {
            float v = curve.Evaluate(value);
            // With defaults, 0.5 maps to 0.5, outside [0.99, 1], so false; including false makes
            // it true.
            return Between(v) ^ !including;
        }

        public bool Between(float value)
        {
            // Both bounds are inclusive; with from above to, nothing is between.
            return value >= from && value <= to;
        }

        public bool Epsilon(float value)
        {
            // True when the value does not exceed the band width, e.g. 0.005 against the default
            // width of about 0.01.
            return value <= Mathf.Abs(from - to);
        }
        public bool Out(float value)
        {
            return !In(value);
        }

        public bool In(double value)
        {
            return In((float)value);
        }

        public bool Out(double value)
        {
            return !In((float)value);
        }
    }

}
