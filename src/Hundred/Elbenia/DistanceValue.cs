/*
 * Maps the distance between this object and a target to a scale where minimum reads 0 and maximum
 * reads 1, optionally inverted and clamped. Writes move the target along the line between the two
 * objects to the matching distance. A gizmo draws maximum as a wire sphere.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class DistanceValue : Hundred.Elbenia.Value {
        [SerializeField]
        private Transform target;

        [SerializeField]
        private float minimum;

        [SerializeField]
        private float maximum = 10;

        [SerializeField]
        private bool clamped;

        [SerializeField]
        private bool inverted;

        private Transform cached;

        private void Awake() {
            cached = transform;
        }

        public override float GetValue() {
            // Vector2.Distance drops z, so only the x and y offsets count.
            float result = Vector2.Distance( target.position, cached.position );
            // Example: with minimum 2 and maximum 10, a distance of 6 gives 0.5, and a distance of
            // 12 gives 1.25 unless clamped.
            result = ( result - minimum ) / ( maximum - minimum);
            if ( inverted ) {
                result = 1 - result;
            }
            if ( clamped ) {
                return Mathf.Clamp( result, 0f, 1f );
            } else {
                return result;
            }
        }

        /// <summary>
        /// Places the target along the current line at the distance that GetValue maps to value.
        /// </summary>
        public override void SetValue(float value) {
            Vector2 direction = ( (Vector2)target.position - (Vector2)cached.position ).normalized;
            // The target moves by the wanted distance minus the current distance along the unit
            // direction. If both objects share a point, the direction is zero and the target stays
            // put.
            target.position += (Vector3)direction * ( minimum + ( maximum - minimum ) * ( inverted ? 1 - value : value ) - Vector2.Distance( target.position, cached.position ) );
        }

        private void OnDrawGizmos() {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere( transform.position, maximum );
        }
    }
}
