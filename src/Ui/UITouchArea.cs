/*
 * Converts left-button mouse or single-touch input on one area into press, drag, release and click
 * callbacks. Update polls the button and asks Hit whether the pointer is on the area. That needs
 * either a top UI result named Touch plus a physics ray onto the region collider, or, with no
 * region, the mouseDown flag from the pointer events. Movement beyond dragDistance turns the
 * gesture into a drag and suppresses the click. Once two or more touches appear, processing pauses
 * until all touches end, and ResetDragging lets a caller drop the drag state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ui
{
    public class UITouchArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {

        public Action<Vector2> onPress;
        public Action<Vector2> onDrag;
        public Action<Vector2> onRelease;
        public Action<Vector2> onClick;

        /// <summary>
        /// Press-to-drag threshold, in screen pixels when sendDelta is true and in RectTransform
        /// local units when it is false.
        /// </summary>
        [SerializeField]
        private float dragDistance = 12;

        /// <summary>
        /// Settable only in the Inspector here. When true, drag reports per-frame screen deltas and
        /// press reports the stored touch point; when false, both report the pointer's local rect
        /// position.
        /// </summary>
        [SerializeField]
        private bool sendDelta = true;

        private bool drag;
        /// <summary>
        /// True once any frame of the gesture hit the area; a drag, two or more touches, or release
        /// clears it, and onClick needs it.
        /// </summary>
        private bool hits;
        private bool mouseDown;
        private float distance;
        private Vector3 touch;
        private Vector3 previous;

        [SerializeField]
        private Collider region;
        private EventSystem eventSystem;
        private bool doubleTouch;
        private RectTransform rectTransform;


        private void Start()
        {
            // A region set in the Inspector or through SetCollider is kept.
            if (region == null)
            {
                region = GetComponent<Collider>();
            }
            rectTransform = GetComponent<RectTransform>();
            eventSystem = EventSystem.current;
        }

        public void SetCollider(Collider collider)
        {
            region = collider;
        }


        /// <summary>
        /// Leaves hits and distance alone. With a region and the button still held over it, drag is
        /// set again next frame, because distance still exceeds dragDistance. Without a region,
        /// mouseDown stays false until the next pointer-down.
        /// </summary>
        public void ResetDragging()
        {
            drag = false;
            mouseDown = false;
            doubleTouch = false;
        }


        private bool Hit()
        {

            if (region != null)
            {
                var pointerEventData = new PointerEventData(eventSystem);
                pointerEventData.position = Input.mousePosition;

                var raycastResults = new List<RaycastResult>();
                eventSystem.RaycastAll(pointerEventData, raycastResults);

                if (raycastResults.Count > 0)
                {


                    // Any other UI object on top stops the check here, so the area only responds
                    // through an object named Touch.
                    if (raycastResults[0].gameObject.name.Equals("Touch"))
                    {

                        RaycastHit hit;
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        if (Physics.Raycast(ray, out hit))
                        {
                            // Only the region's own object counts; a ray hitting anything else, or
                            // nothing, ends at the final return false.
                            if (hit.transform.gameObject == region.gameObject)
                            {
                                touch = hit.point;
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                return mouseDown;
            }


            return false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            mouseDown = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            mouseDown = true;
            touch = eventData.position;
        }

        private void Update()
        {
            var hitRaycast = false;
            Vector2 touchPosition = new Vector2();

            // Outside press, hold and release frames there is no hit test, and mouseDown is
            // cleared.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
            {
                hitRaycast = Hit();
                if (!sendDelta)
                {
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, (Vector2)Input.mousePosition, Camera.main, out touchPosition);
                }
            }
            else
            {
                mouseDown = false;
            }


            // Returning before doubleTouch is recomputed keeps it set until the touch count drops
            // to zero.
            if (doubleTouch && Input.touchCount > 0)
            {
                return;
            }

            doubleTouch = Input.touchCount > 1;
            hits = (hits || hitRaycast) && Input.touchCount < 2;

            if (Input.GetMouseButtonDown(0) && hitRaycast)
            {

                previous = sendDelta ? Input.mousePosition : (Vector3)touchPosition;
                drag = false;
                distance = 0f;

                if (onPress != null)
                {
                    if (sendDelta)
                    {
                        onPress(touch);
                    }
                    else
                    {
                        onPress(touchPosition);
                    }
                }
            }

            if (Input.GetMouseButton(0) && hitRaycast)
            {
                if (sendDelta)
                {
                    // Example with dragDistance 12: moving 5 px keeps a click possible; reaching
                    // 20 px sets drag and cancels the click for the rest of the gesture, since
                    // distance only grows.
                    distance = Mathf.Max(Vector2.Distance(previous, Input.mousePosition), distance);
                }
                else
                {
                    distance = Mathf.Max(Vector2.Distance(previous, touchPosition), distance);
                }

                if (distance > dragDistance)
                {
                    drag = Input.touchCount < 2;
                    hits = false;
                }

                if (drag && Input.touchCount < 2 && onDrag != null)
                {
                    if (sendDelta)
                    {
                        // Movement since the last drag frame, e.g. previous (40,60) and pointer
                        // (40,75) give (0,15); previous is then moved to the pointer.
                        onDrag(Input.mousePosition - previous);
                    }
                    else
                    {
                        onDrag(touchPosition);
                    }

                    if (sendDelta)
                    {
                        previous = Input.mousePosition;
                    }
                    else
                    {
                        previous = touchPosition;
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {

                if (onRelease != null)
                {
                    // Fires on every left-button release reaching here, whether or not the area
                    // was hit.
                    onRelease(touch);
                }

                if (hits && !drag && onClick != null)
                {
                    onClick(touch);
                }

                // Clears the gesture for the next press; drag and distance are reset on the next
                // hit press instead.
                hits = false;
                mouseDown = false;

            }
        }
    }
}
