/*
 * Turns left-button mouse or single-touch input into press, drag, release and click callbacks for
 * one area. Update calls Hit on frames when the button is active. With a region collider, the
 * topmost UI raycast result must be named Touch and a main-camera physics ray must strike the
 * region; without one, the mouseDown flag from the pointer handlers decides. Moving past
 * dragDistance starts a drag and cancels the click, and a second finger suspends all handling
 * until every touch lifts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ui
{
    [ExecuteInEditMode]
    public class TouchArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Action<Vector2> onPress;
        public Action<Vector2> onDrag;
        public Action<Vector2> onRelease;
        public Action<Vector2> onClick;

        /// <summary>
        /// Threshold past which a press becomes a drag: screen pixels when sendDelta is true,
        /// RectTransform local units otherwise.
        /// </summary>
        [SerializeField]
        private float dragDistance = 12;

        /// <summary>
        /// True: press sends the stored touch point and drag sends per-frame screen movement;
        /// false: press and drag send the pointer in the RectTransform's local space.
        /// </summary>
        public bool sendDelta = true;

        private bool drag;
        /// <summary>
        /// Click candidate: set by any hit during the gesture and cleared by a drag, by two or more
        /// touches, or on release.
        /// </summary>
        private bool hits;
        private bool mouseDown;
        private float distance;
        /// <summary>
        /// World hit point from Hit, or the screen position of the last pointer-down; onRelease and
        /// onClick receive it.
        /// </summary>
        private Vector3 touch;
        private Vector3 previous;

        [SerializeField]
        private Collider region;
        private EventSystem eventSystem;
        private RectTransform rectTransform;
        private bool doubleTouch;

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


                    // UI above the area that is not named Touch blocks the physics ray, so only
                    // the Touch object lets a press reach the collider.
                    if (raycastResults[0].gameObject.name.Equals("Touch"))
                    {

                        RaycastHit hit;
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        if (Physics.Raycast(ray, out hit))
                        {
                            if (hit.transform.gameObject == region.gameObject)
                            {
                                touch = hit.point;
                                return true;
                            }
                            return false;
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

            // Hit runs only on frames when the left button is pressed, held or released; on other
            // frames mouseDown is cleared.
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
                    // Example with dragDistance 12: at 8 px from the press point a click is still
                    // possible; at 13 px a drag starts and the click is cancelled, even if the
                    // pointer returns, because the maximum is kept.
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
                        // Delta since the previous drag frame, e.g. previous (100,100) and pointer
                        // (115,100) give (15,0); previous then moves to the pointer.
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

            // onRelease fires on any left-button release that reaches here, even if the gesture
            // never hit the area.
            if (Input.GetMouseButtonUp(0))
            {
                if (onRelease != null)
                {
                    onRelease(touch);
                }

                if (hits && !drag && onClick != null)
                {
                    onClick(touch);
                }
                hits = false;
                mouseDown = false;
            }
        }
    }
}
