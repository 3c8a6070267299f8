/*
 * Maps a constrained joint's local position along one axis to a value, where the constraint's
 * offset reads 0 and the offset plus its size reads 1. Writes place the joint at the matching
 * position. While the component is disabled, reads return the last output and writes do nothing.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class TransformValue : Value {
        [SerializeField]
        private Vector3 axis = new Vector3( 1, 0, 0 );

        [SerializeField]
        private TransformConstraint constraint;

        [SerializeField]
        private float output;

        public override float GetValue() {
            if ( enabled ) {
                // Each positive axis overwrites output, so z wins over y and y wins over x.
                // Example: x 1, width 4 and a joint at x 3 read 0.5.
                if ( axis.x > 0 ) {
                    output = ( constraint.joint.localPosition.x - constraint.x ) / ( constraint.width );
                }
                if ( axis.y > 0 ) {
                    output = ( constraint.joint.localPosition.y - constraint.y ) / ( constraint.height );
                }
                if ( axis.z > 0 ) {
                    output = ( constraint.joint.localPosition.z - constraint.z ) / ( constraint.depth );
                }
            }
            return output;
        }

        public override void SetValue(float value) {
            if ( !enabled ) {
                return;
            }
            Vector3 position = constraint.joint.localPosition;
            // Only positive axis components are written; the other coordinates keep the joint's
            // current position.
            if ( axis.x > 0 ) {
                position.x = constraint.x + ( value ) * constraint.width * axis.x;
            }
            if ( axis.y > 0 ) {
                position.y = constraint.y + ( value ) * constraint.height * axis.y;
            }
            if ( axis.z > 0 ) {
                position.z = constraint.z + ( value ) * constraint.depth * axis.z;
            }
            constraint.joint.localPosition = position;
        }
    }
}
