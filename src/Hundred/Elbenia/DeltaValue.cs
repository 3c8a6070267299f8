/*
 * Returns how far an input has moved since the last read. Each read consumes that change, so a
 * second read in the same frame gives 0 if the input is steady.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class DeltaValue : Value {
        [SerializeField]
        private Value input;

        private float previous;

        /// <summary>
        /// Seeding previous here keeps the first read from measuring against 0.
        /// </summary>
        private void Start() {
            previous = input.Get();
        }

        public override float GetValue() {
            float current = input.Get();
            float delta = current - previous;
            previous = current;
            return delta;
        }

        public override void SetValue(float value) {

        }
    }
}
