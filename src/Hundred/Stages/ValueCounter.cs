/*
 * Counts how many times an input enters a threshold, up to count, and reports counted divided by
 * count. Writes are ignored.
 */
using Hundred.Elbenia;
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Stages {
    public class ValueCounter : Hundred.Elbenia.Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private Hundred.Elbenia.Value input;

        [SerializeField]
        private int count;

        private int counted;

        private float previous;

        public override float GetValue() {
            return (float)this.counted / (float)this.count;
        }

        public override void SetValue(float value) {

        }

        private void Update() {
            if ( this.counted < this.count ) {
                float current = this.input.Get();
                // previous updates only when the input changes side, so each frame compares
                // against the last crossing. It starts at 0, so the first frame compares against
                // the side that 0 falls on.
                if ( this.threshold.In( current ) != this.threshold.In( this.previous ) ) {
                    this.previous = current;
                    if ( this.threshold.In( current ) ) {
                        this.counted++;
                    }
                }
            }
        }
    }
}
