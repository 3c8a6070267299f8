/*
 * Each frame sets the local rotation to axis times the value times minus multiplier, so with the
 * defaults a value of 0.25 gives -90 degrees about z.
 */
using UnityEngine;

namespace Hundred.Elbenia {
    public class RotateWithValue : MonoBehaviour {
        [SerializeField]
        private Value value;

        [SerializeField]
        private float multiplier = 360f;

        [SerializeField]
        private Vector3 axis = new Vector3( 0, 0, 1 );

        private Transform cachedTransform;

        private void OnEnable() {
            cachedTransform = transform;
        }

        private void Update() {
            cachedTransform.localEulerAngles = axis * value.GetValue() * -multiplier;
        }

        private void OnDrawGizmosSelected() {
            // Scene-view gizmo drawing runs Update as well, caching the transform first if
            // OnEnable has not run yet.
            if ( cachedTransform == null ) {
                OnEnable();
            }
            Update();
        }
    }
}
