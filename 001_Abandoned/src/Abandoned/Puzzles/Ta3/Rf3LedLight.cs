using Abandoned.Cola;
using UnityEngine;

namespace Abandoned.Puzzles.Ta3 {
    /// <summary>
    /// Holds two gradients and the renderer; Good and Bad do nothing at present.
    /// </summary>
    public class Rf3LedLight : MonoBehaviour {
        [SerializeField]
        private Gradient _wrong;
        
        [SerializeField]
        private Gradient _good;

        private SpriteRenderer _renderer;

        private void Awake() {
            _renderer = GetComponent<SpriteRenderer>();
        }

        public void Good() {
        }

        public void Bad() {
        }
    }
}
