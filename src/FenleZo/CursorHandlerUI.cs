using UnityEngine;
using UnityEngine.EventSystems;

namespace FenleZo {
    /// <summary>
    /// While the pointer is over this UI element the UI cursor shows the sprite of its tag.
    /// </summary>
    public class CursorHandlerUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        /// <summary>
        /// Also called with null to refresh the cursor without a pointer event.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) {
            Singleton<SpriteCursorUI>.Instance.SetCursor(SpriteCursorUI.CursorSource.UI, tag);
        }

        public void OnPointerExit(PointerEventData eventData) {
            Singleton<SpriteCursorUI>.Instance.UnsetCursor(SpriteCursorUI.CursorSource.UI);
        }
    }
}
