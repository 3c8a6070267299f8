/*
 * Replaces the hardware cursor with a world-space sprite that follows the mouse each frame, and
 * swaps that sprite by tag name.
 */
using UnityEngine;

namespace FenleZo {
    public class SpriteCursor : Singleton<SpriteCursor> {
        public Sprite cursorArrow;
        public Sprite cursorBack;
        public Sprite cursorDoor;
        public Sprite cursorInteractive;
        public Sprite cursorMove;

        private SpriteRenderer spriteRenderer;

        void Start () {
            spriteRenderer = GetComponent<SpriteRenderer>();

            Cursor.visible = false;
        }
        
        void Update () {
            // Converts the mouse position to world space through the main camera and sets z to 0,
            // so the sprite sits on the 2D plane rather than at the camera's depth.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            transform.position = pos;
        }

        public void SetCursor(string tag) {
            var cursorSprite = cursorArrow;
            // A null or unknown tag falls through to the arrow sprite, the same result UnsetCursor
            // gives.
            switch (tag) {
                case "cursorBack":
                    cursorSprite = cursorBack;
                    break;
                case "cursorDoor":
                    cursorSprite = cursorDoor;
                    break;
                case "cursorInteractive":
                    cursorSprite = cursorInteractive;
                    break;
                case "cursorMove":
                    cursorSprite = cursorMove;
                    break;
                default:
                    break;
            }

            spriteRenderer.sprite = cursorSprite;
        }

        public void UnsetCursor() {
            spriteRenderer.sprite = cursorArrow;
        }
    }
}
