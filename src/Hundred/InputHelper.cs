using Abandoned.Ui;
using UnityEngine;
using Zenject;

namespace Hundred {
    /// <summary>
    /// Reads the pointer for the scene: clicks of the primary button and its position on screen
    /// and in the world through the scene camera.
    /// </summary>
    public class InputHelper {
        private readonly Camera camera;
        private readonly GameCollisionLayer layer;

        [Inject]
        public InputHelper(Camera camera) {
            this.camera = camera;
            layer = Object.FindObjectOfType<GameCollisionLayer>();
        }

        /// <summary>
        /// True on the frame the primary button went down where no other UI lies above the pointer.
        /// </summary>
        public bool Click() {
            return Input.GetMouseButtonDown( 0 ) && layer.IsOver();
        }

        public Vector2 CursorPosition() {
            return camera.ScreenToWorldPoint( Input.mousePosition );
        }

        public Vector2 MousePosition() {
            return Input.mousePosition;
        }
    }
}
