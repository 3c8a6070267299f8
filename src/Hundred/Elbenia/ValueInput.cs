/*
 * Copies input's value into output every frame and during scene-view gizmo drawing. It does
 * nothing while either one is unassigned.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class ValueInput : MonoBehaviour {
        [SerializeField]
        private Value input;

        [SerializeField]
        private Value output;

        void Update() {
            if ( input != null && output != null ) {
                output.SetValue( input.GetValue() );
            }
        }

        private void OnDrawGizmos() {
            Update();
        }
    }
}
