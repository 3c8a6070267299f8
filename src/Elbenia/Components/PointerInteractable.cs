using UnityEngine.EventSystems;

namespace Elbenia.Components
{
    /// <summary>
    /// Pressed while the pointer holds down its own graphic.
    /// </summary>
    public class PointerInteractable : Interactable, IPointerDownHandler, IPointerUpHandler
    {

        public void OnPointerDown(PointerEventData eventData)
        {
            pressed = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            pressed = false;
        }

    }
}
