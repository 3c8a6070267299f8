/*
 * Casts a 2D ray of length distance from this object along the direction that MathUtils.Vector2
 * builds from angle. It reports the hit distance as a fraction of distance, or 1 when nothing is
 * hit. Writes are ignored.
 */
using UnityEngine;
using Utils;

namespace Hundred.Elbenia {
    public class RaycastValue : Value {
        [SerializeField]
        private float angle;

        [SerializeField]
        private float distance = 1f;

        private float value;

        public override float GetValue() {
            RaycastHit2D hit = Physics2D.Raycast( transform.position, MathUtils.Vector2( angle , 1), distance );
            value = 1;
            if ( hit.collider != null ) {
                value = hit.distance / distance;
            }
            return value;
        }

        public override void SetValue(float value) {

        }

        private void OnDrawGizmosSelected() {
            // Get casts the ray again every time the gizmo is drawn.
            Gizmos.DrawLine( transform.position, transform.position + (Vector3)MathUtils.Vector2( angle, Get() * distance ) );
        }
    }
}
