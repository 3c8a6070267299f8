/*
 * Forwards Unity EventSystem pointer events on this object to a DragAndDropSignals set, passing
 * only the pointer's screen position. Listen must run before the first event, since every handler
 * invokes through _dragAndDrop with no null check.
 */
using Abandoned.Items;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Abandoned
{
    public class DragAndDrop : MonoBehaviour, IPointerClickHandler, IDropHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private DragAndDropSignals _dragAndDrop;

        public void Listen(DragAndDropSignals dragAndDrop)
        {
            _dragAndDrop = dragAndDrop;
        }

        public void OnPointerClick(PointerEventData eventData)
        { 
            _dragAndDrop.OnClick.Invoke(eventData.position);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragAndDrop.OnStartDrag.Invoke(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            _dragAndDrop.OnDrag.Invoke(eventData.position);
        }

        /// <summary>
        /// OnDrop is raised on the object under the pointer when a drag ends over it, while
        /// OnEndDrag is raised on the object that was dragged.
        /// </summary>
        public void OnDrop(PointerEventData eventData)
        {
            _dragAndDrop.OnDrop.Invoke(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _dragAndDrop.OnStopDrag.Invoke(eventData.position);
        }
    }
}
