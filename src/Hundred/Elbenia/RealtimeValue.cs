/*
 * Reports the local time of day as a fraction of 86400 seconds. The count is seeded from the clock
 * at Start, truncated to whole seconds, and then advanced by frame time.
 */
using System;
using UnityEngine;

namespace Hundred.Elbenia {
    public class RealtimeValue : Value {
        private float seconds;

        private void Start() {
            seconds = (int)( DateTime.Now.TimeOfDay.TotalSeconds % 86400 );
        }

        void Update() {
            seconds += Time.deltaTime;
        }

        public override float GetValue() {
            return seconds / 86400f;
        }

        public override void SetValue(float value) {

        }
    }
}
