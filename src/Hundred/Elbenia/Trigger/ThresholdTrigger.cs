/*
 * Turns an input into 1 when the threshold's In test passes and 0 otherwise. Writes are ignored.
 * When the object is selected, a small sphere at it shows green for 1 and red for 0.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia.Trigger {
    public class ThresholdTrigger : Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private Value input;

        public override float GetValue() {
            return threshold.In( input.Get() ) ? 1 : 0;
        }

        public override void SetValue(float value) {

        }

        private void OnDrawGizmosSelected() {
            if ( GetValue().Equals( 1f ) ) {
                Gizmos.color = Color.green;
            } else {
                Gizmos.color = Color.red;
            }
            Gizmos.DrawSphere( transform.position, 0.2f );
        }
    }
}
