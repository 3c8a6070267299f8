/*
 * Groups the five screen-position callbacks that a DragAndDrop hands its pointer events to, all
 * fixed once at construction.
 */
using System;
using UnityEngine;

namespace Abandoned.Items
{
    /// <summary>
    /// The callbacks a DragAndDrop hands each pointer event to, with its screen position.
    /// </summary>
    public class DragAndDropSignals
    {
        public readonly Action<Vector2> OnStartDrag;
        public readonly Action<Vector2> OnStopDrag;
        public readonly Action<Vector2> OnClick;
        public readonly Action<Vector2> OnDrag;
        public readonly Action<Vector2> OnDrop;

        /// <summary>
        /// Each parameter goes to the field of the same name; since the fields are readonly, no
        /// callback can be swapped after this constructor runs.
        /// </summary>
        public DragAndDropSignals(Action<Vector2> onStartDrag, Action<Vector2> onStopDrag, Action<Vector2> onClick,
            Action<Vector2> onDrag, Action<Vector2> onDrop)
        {
            OnStartDrag = onStartDrag;
            OnStopDrag = onStopDrag;
            OnClick = onClick;
            OnDrag = onDrag;
            OnDrop = onDrop;
        }
    }
}
