/*
 * UI layer that reports whether the pointer is over it and not over other UI. On enable it caches
 * the current EventSystem and moves itself to the first sibling slot. Both queries raycast all UI
 * at the mouse position and count a hit only when this object is the topmost result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Abandoned.Ui
{
    public class GameCollisionLayer : MonoBehaviour
    {
        EventSystem eventSystem;

        [Inject]
        public void Construct()
        {
            
        }
     
        private void OnEnable()
        {
            eventSystem = EventSystem.current;
            // As the first sibling it sorts beneath its siblings, so any sibling under the pointer
            // wins the raycast.
            transform.SetAsFirstSibling();
        }

        public bool IsOver()
        {
            PointerEventData pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            if (eventSystem == null)
            {
                // Recovers when IsOver runs before OnEnable has cached the EventSystem.
                OnEnable();
            }
            eventSystem.RaycastAll(pointerEventData, raycastResults);
            if (raycastResults.Count > 0)
            {
                // Results come sorted front to back, so index 0 is the topmost object under the
                // pointer.
                if (raycastResults[0].gameObject == gameObject)
                {
                    return true;
                }
            }

            return false;
        }
        
        public Vector2 GetMousePosition()
        {
            PointerEventData pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            eventSystem.RaycastAll(pointerEventData, raycastResults);
            if (raycastResults.Count > 0)
            {
                if (raycastResults[0].gameObject == gameObject)
                {
                    return raycastResults[0].screenPosition;
                }
            }

            // A zero vector means the pointer is not over this layer. It cannot be told apart from
            // a real hit at the screen origin.
            return new Vector2();
        }
    }
}
