using UnityEngine;
using Zenject;

namespace Hundred {
    /// <summary>
    /// Reads the pointer for the scene: clicks of the primary button and its position on screen
    /// and in the world through the scene camera.
    /// </summary>
    public class InputHelper {
        private readonly Camera camera;

        [Inject]
        public InputHelper(Camera camera) {
            this.camera = camera;
        }

        /// <summary>
        /// True on the frame the primary button went down.
        /// </summary>
        public bool Click() {
            return Input.GetMouseButtonDown( 0 );
        }

        public Vector2 CursorPosition() {
            return camera.ScreenToWorldPoint( Input.mousePosition );
        }

        public Vector2 MousePosition() {
            return Input.mousePosition;
        }
    }
}
