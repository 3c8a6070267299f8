/*
 * Draws a UI Image cursor that follows the mouse inside its parent RectTransform and shows a hover
 * sprite and a pressed sprite chosen by tag. Callers report hovers through SetCursor and
 * UnsetCursor with a CursorSource, and report button state through SetPressed and SetUnpressed.
 * Whether a change is accepted depends on a source lock from LockSource, a UI owner that refuses
 * other sources, a tag lock from LockCursor, and the pressed flag. The image is hidden while
 * BlockInputManager reports that input is blocked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using FenleZo.Abandoned.Model.Managers;
using System;

namespace FenleZo {
    public class SpriteCursorUI : Singleton<SpriteCursorUI> {
        /// <summary>
        /// None means no hover owns the cursor, and with None as the owner every guard in SetCursor
        /// and UnsetCursor is skipped.
        /// </summary>
        public enum CursorSource {
            Sprite, UI, None
        }

        [Header("Hover cursors")]
        public Sprite cursorArrow;
        public Sprite cursorBack;
        public Sprite cursorDoor;
        public Sprite cursorInteractive;
        public Sprite cursorLeft;
        public Sprite cursorRight;
        public Sprite cursorUp;
        public Sprite cursorDown;

        [Header("Pressed cursors")]
        public Sprite cursorArrowPressed;
        public Sprite cursorBackPressed;
        public Sprite cursorDoorPressed;
        public Sprite cursorInteractivePressed;
        public Sprite cursorLeftPressed;
        public Sprite cursorRightPressed;
        public Sprite cursorUpPressed;
        public Sprite cursorDownPressed;


        private RectTransform rt;
        private RectTransform parentRT;
        private Image image;
        Vector2 localpoint;
        Vector3 pos;
        CursorSource cursorSource;
        bool isPressed = false;
        /// <summary>
        /// The pair of sprites for the current tag; SetPressed and SetUnpressed switch the image
        /// between them.
        /// </summary>
        Sprite cursorUnpressed;
        Sprite cursorPressed;

        /// <summary>
        /// Set by LockSource; while it is true, only the locking source can change or clear the
        /// cursor, and UnsetCursor keeps that source as owner.
        /// </summary>
        bool isCursorSourceLocked = false;

        /// <summary>
        /// Hides the system cursor because this image replaces it.
        /// </summary>
        void Start () {
            Cursor.visible = false;

            Init();

            localpoint = Vector2.zero;
            pos = Vector3.zero;

            // A cursor already set, as by a CursorLock enabled with the scene, is kept.
            if (cursorUnpressed == null) {
                cursorUnpressed = cursorArrow;
                cursorPressed = cursorArrowPressed;
            }
        }

        /// <summary>
        /// Fetches components lazily so that SetCursor or SetPressed still work when called before
        /// Start; the object must have a parent RectTransform.
        /// </summary>
        private void Init() {
            if (image == null) {
                image = GetComponent<Image>();
            }

            if (rt == null) {
                rt = transform as RectTransform;
            }

            if (parentRT == null) {
                parentRT = transform.parent.transform as RectTransform;
            }
        }
        
        void Update () {
            // Maps the screen mouse position into the parent's local space using the canvas
            // camera, then anchors the cursor at that point.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRT,
                Input.mousePosition, GetComponentInParent<Canvas>().worldCamera, out localpoint);

            pos = new Vector3(localpoint.x, localpoint.y, 0);
            rt.anchoredPosition = pos;
            // Only the image is hidden, so the position keeps tracking the mouse while input is
            // blocked.
            image.enabled = !Singleton<BlockInputManager>.Instance.IsBlocked;
        }

        public void SetCursor(CursorSource newCursorSource, string tag) {
            // Example: while UI owns the cursor, a Sprite hover is refused until UI calls
            // UnsetCursor, but a Sprite owner yields to a UI hover; a held tag lock or a pressed
            // button freezes the cursor for every source.
            if (cursorSource != CursorSource.None) {
                if (isCursorSourceLocked && cursorSource != newCursorSource) {
                    return;
                }

                if (cursorSource == CursorSource.UI && cursorSource != newCursorSource) {
                    return;
                }

                if (lockTag != String.Empty) {
                    return;
                }

                if (isPressed) {
                    return;
                }
            }

            cursorSource = newCursorSource;

            Init();

            // The arrow is set first, so a null or unknown tag shows the arrow.
            cursorUnpressed = cursorArrow;
            cursorPressed = cursorArrowPressed;

            switch (tag) {
                case "cursorBack":
                    cursorUnpressed = cursorBack;
                    cursorPressed = cursorBackPressed;
                    break;
                case "cursorDoor":
                    cursorUnpressed = cursorDoor;
                    cursorPressed = cursorDoorPressed;
                    break;
                case "cursorInteractive":
                    cursorUnpressed = cursorInteractive;
                    cursorPressed = cursorInteractivePressed;
                    break;
                case "cursorLeft":
                    cursorUnpressed = cursorLeft;
                    cursorPressed = cursorLeftPressed;
                    break;
                case "cursorRight":
                    cursorUnpressed = cursorRight;
                    cursorPressed = cursorRightPressed;
                    break;
                case "cursorUp":
                    cursorUnpressed = cursorUp;
                    cursorPressed = cursorUpPressed;
                    break;
                case "cursorDown":
                    cursorUnpressed = cursorDown;
                    cursorPressed = cursorDownPressed;
                    break;
                default:
                    break;
            }

            // Showing the unpressed sprite also clears isPressed.
            SetUnpressed();
        }

        /// <summary>
        /// Uses the same guards as SetCursor, except that a press does not block it; the sprites
        /// revert to the arrow, but a pressed image stays until SetUnpressed shows the arrow.
        /// </summary>
        public void UnsetCursor(CursorSource newCursorSource) {
            if (cursorSource != CursorSource.None) {
                if (isCursorSourceLocked && cursorSource != newCursorSource) {
                    return;
                }

                if (cursorSource == CursorSource.UI && cursorSource != newCursorSource) {
                    return;
                }

                if (lockTag != String.Empty) {
                    return;
                }
            }

            // A source lock keeps the owner, so the locking source still passes the guards later.
            if (!isCursorSourceLocked) {
                cursorSource = CursorSource.None;
            }

            cursorUnpressed = cursorArrow;
            cursorPressed = cursorArrowPressed;

            if (!isPressed) {
                image.overrideSprite = cursorUnpressed;
            }
        }

        public void SetPressed() {
            Init();

            isPressed = true;
            image.overrideSprite = cursorPressed;
        }

        public void SetUnpressed() {
            Init();

            isPressed = false;
            image.overrideSprite = cursorUnpressed;
        }

        /// <summary>
        /// SetUnpressed runs first so the pressed guard cannot refuse the SetCursor call, and the
        /// null tag shows the arrow; the lock is set last, after SetCursor has run.
        /// </summary>
        public void LockSource(CursorSource newCursorSource) {
            SetUnpressed();
            SetCursor(newCursorSource, null);
            isCursorSourceLocked = true;
        }

        /// <summary>
        /// Leaves Sprite as the owner rather than None, so later calls still go through the
        /// tag-lock and pressed guards.
        /// </summary>
        public void UnlockSource() {
            isCursorSourceLocked = false;
            cursorSource = CursorSource.Sprite;

            SetUnpressed();
        }

        /// <summary>
        /// Shows the tag's cursor as a Sprite hover, then stores the tag, after which SetCursor and
        /// UnsetCursor are refused while any source other than None owns the cursor.
        /// </summary>
        public void LockCursor(string tag, string lockerName = "") {
            SetUnpressed();
            SetCursor(CursorSource.Sprite, tag);

            lockTag = tag;
        }

        /// <summary>
        /// Only clears the tag lock; the locked image stays until the next accepted SetCursor or
        /// UnsetCursor.
        /// </summary>
        public void UnlockCursor(string unlockerName = "") {
            lockTag = String.Empty;
        }

        /// <summary>
        /// Empty means unlocked, and any other value, null included, makes the guards refuse
        /// changes.
        /// </summary>
        string lockTag = String.Empty;
        static Dictionary<string, int> ti;
    }
}
