using Abandoned.Cola;
using UnityEngine;
using Utils;

namespace Abandoned.Puzzles.Ta3 {
    /// <summary>
    /// Holds two gradients and the renderer; Good and Bad play them on it over a second.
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
            _renderer.DoGradient(_good, 1f);
        }

        public void Bad() {
            _renderer.DoGradient(_wrong, 1f);
        }
    }
}
