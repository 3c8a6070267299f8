/*
 * While enabled, locks the UI sprite cursor to the cursorTag image, and disabling releases that
 * lock.
 */
using UnityEngine;

namespace FenleZo {
    public class CursorLock : MonoBehaviour {
        public string cursorTag = "cursorArrow";

        void OnEnable() {
            Singleton<SpriteCursorUI>.Instance.LockCursor(cursorTag);
        }

        void OnDisable() {
            Singleton<SpriteCursorUI>.Instance.UnlockCursor();
        }
    }
}
