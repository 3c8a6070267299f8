using UnityEngine;

namespace Hundred.Elbenia {
    /// <summary>
    /// Counts up to duration seconds and stops there.
    /// </summary>
    public class TimerInput : MonoBehaviour {
        [SerializeField]
        private float duration = 1f;

        private float elapsed;

        /// <summary>
        /// The elapsed fraction of the duration, 0..1.
        /// </summary>
        public float Get() {
            return Mathf.Clamp01( elapsed / duration );
        }

        public void SetValue(float value) {
            elapsed = Mathf.Clamp01( value ) * duration;
        }

        private void Update() {
            elapsed = Mathf.Min( elapsed + Time.deltaTime, duration );
        }
    }
}
