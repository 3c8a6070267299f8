/*
 * Keeps a value as a normalized position (distance, clamped to 0..1) between min and max, and
 * converts to and from the real scale through Real. Changing Min or Max and both Set overloads
 * call Recalculate to refresh the cached span length that the Real setter divides by. The Real
 * getter uses max - min directly.
 */
using System;
using UnityEngine;

namespace Elbenia
{
    [Serializable]
    public class ElbeniaValue
    {
        public const float MAX = 1f;
        public const float MIN = 0f;

        [SerializeField]
        private float distance;

        [SerializeField]
        private float min;

        [SerializeField]
        private float length;

        [SerializeField]
        private float max = MAX;

        public ElbeniaValue()
        {
            Set(0, 0, 1);
        }

        public ElbeniaValue(float value, float min, float max)
        {
            Set(value, min, max);
        }

        public float Min
        {
            get { return min; }
            set
            {
                min = value;
                Recalculate();
            }
        }

        public float Max
        {
            get { return max; }
            set
            {
                max = value;
                Recalculate();
            }
        }

        private void Recalculate()
        {
            // Any span under 0.01 in magnitude becomes 0.01, so the Real setter never divides by
            // zero; min 2 and max 2 give length 0.01.
            length = max - min;

            if(Math.Abs(length) < 0.01f)
            {
                length = 0.01f;
            }
        }

        public float Value
        {
            get { return distance; }
            // Clamps to [0, 1]: 1.5 stores 1 and -0.2 stores 0.
            set { distance = Math.Min(1, Mathf.Max(0, value)); }
        }

        public float Real
        {
            // With min 10 and max 20, Value 0.25 reads 12.5; writing 15 stores (15 - 10) / 10 =
            // 0.5, and writing 25 clamps to 1.
            get { return min + distance * (max - min); }
            set { Value = (value - min) / length; }
        }

        public void Set(float value, float min, float max)
        {
            Value = value;
            this.min = min;
            this.max = max;
            Recalculate();
        }

        public void Set(ElbeniaValue elbeniaValue)
        {
            Value = elbeniaValue.Value;
            min = elbeniaValue.Min;
            max = elbeniaValue.Max;
            Recalculate();
        }
    }
}
