using UnityEngine;
using Ui;

namespace Hundred.Dooo {
    /// <summary>
    /// A knob turned by dragging its TouchArea around it; the angle in degrees adds up over whole
    /// turns.
    /// </summary>
    public class RotateInput : MonoBehaviour {
        [SerializeField]
        private TouchArea area;

        private float angle;

        private void OnEnable() {
            area.onDrag += OnDrag;
        }

        private void OnDisable() {
            area.onDrag -= OnDrag;
        }

        public float GetValue() {
            return angle;
        }

        public void SetValue(float value) {
            angle = value;
            transform.localEulerAngles = new Vector3( 0, 0, angle );
        }

        /// <summary>
        /// Turns by the angle that the pointer swept around the knob's centre during this screen
        /// delta.
        /// </summary>
        private void OnDrag(Vector2 delta) {
            Camera camera = Camera.main;
            Vector2 centre = transform.position;
            Vector2 now = (Vector2)camera.ScreenToWorldPoint( Input.mousePosition ) - centre;
            Vector2 before = (Vector2)camera.ScreenToWorldPoint( Input.mousePosition - (Vector3)delta ) - centre;
            float swept = ( Mathf.Atan2( now.y, now.x ) - Mathf.Atan2( before.y, before.x ) ) * Mathf.Rad2Deg;
            // Across the -180/180 seam the short way round is taken.
            if ( swept > 180f ) {
                swept -= 360f;
            } else if ( swept < -180f ) {
                swept += 360f;
            }
            SetValue( angle + swept );
        }
    }
}
