// Stand-in for the engine's UnityEngine.EventSystems: EventSystem (UI raycast and the per-frame pointer events from
// the host's mouse input), PointerEventData, RaycastResult and the pointer handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    /// <summary>
    /// Each frame (before Start and Update) the primary mouse button and the pointer go to the UI objects as the
    /// engine sends them; this runs whether or not the scene holds an EventSystem.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        /// <summary>Pixels the pointer must move from the press before a drag begins.</summary>
        public const int DragThreshold = 10;

        private static EventSystem _current;
        private static PointerEventData _pointer;

        /// <summary>The last enabled one, else one in the loaded scenes, else a new one.</summary>
        public static EventSystem current
        {
            get
            {
                if (_current == null) _current = FindObjectOfType<EventSystem>();
                if (_current == null) _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return _current;
            }
        }

        private void OnEnable() => _current = this;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Host.PreUpdate(20, Dispatch);
            Host.OnReset(() => (_current, _pointer) = (null, null));
        }

        /// <summary>The UI objects under the point, topmost (last drawn, i.e. last in depth-first order) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(Raycast(eventData.position));
        }

        private static List<RaycastResult> Raycast(Vector2 point)
        {
            var hits = new List<RaycastResult>();
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go.transform.parent == null) Collect(go.transform, point, hits);
            }
            hits.Reverse();
            return hits;
        }

        private static void Collect(Transform t, Vector2 point, List<RaycastResult> hits)
        {
            if (!t.gameObject.activeSelf) return;
            if (t is RectTransform rt && rt.Contains(point))
            {
                foreach (Graphic g in t.GetComponents<Graphic>())
                {
                    if (!g.enabled || !g.raycastTarget) continue;
                    hits.Add(new RaycastResult { gameObject = t.gameObject, screenPosition = point });
                    break;
                }
            }
            foreach (Transform child in t.children.ToArray()) Collect(child, point, hits);
        }

        private static void Dispatch()
        {
            PointerEventData d = _pointer ?? (_pointer = new PointerEventData(null));
            Vector2 position = Input.mousePosition;
            List<RaycastResult> hits = Raycast(position);
            GameObject over = hits.Count > 0 ? hits[0].gameObject : null;
            d.delta = position - d.position;
            d.position = position;
            d.button = PointerEventData.InputButton.Left;

            if (Input.GetMouseButtonDown(0))
            {
                d.eligibleForClick = true;
                d.delta = Vector2.zero;
                d.dragging = false;
                d.pressPosition = position;
                Hover(over);
                d.pointerPress = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(d)) ?? HandlerOf<IPointerClickHandler>(over);
                d.pointerDrag = HandlerOf<IDragHandler>(over);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Execute<IPointerUpHandler>(d.pointerPress, h => h.OnPointerUp(d));
                GameObject clicked = HandlerOf<IPointerClickHandler>(over);
                // A click needs the release over the pressed object; a drag that ends elsewhere drops there instead.
                if (d.pointerPress != null && d.pointerPress == clicked && d.eligibleForClick)
                    Execute<IPointerClickHandler>(d.pointerPress, h => h.OnPointerClick(d));
                else if (d.pointerDrag != null && d.dragging)
                    ExecuteHierarchy<IDropHandler>(over, h => h.OnDrop(d));
                d.eligibleForClick = false;
                d.pointerPress = null;
                if (d.pointerDrag != null && d.dragging) Execute<IEndDragHandler>(d.pointerDrag, h => h.OnEndDrag(d));
                d.dragging = false;
                d.pointerDrag = null;
            }
            Hover(over);

            // Drags move only on frames the pointer moves.
            if (!Input.GetMouseButton(0) || d.pointerDrag == null || d.delta.sqrMagnitude == 0f) return;
            if (!d.dragging && (d.position - d.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold)
            {
                Execute<IBeginDragHandler>(d.pointerDrag, h => h.OnBeginDrag(d));
                d.dragging = true;
            }
            if (!d.dragging) return;
            // Dragging something other than the pressed object lifts the press and cancels its click.
            if (d.pointerPress != d.pointerDrag)
            {
                Execute<IPointerUpHandler>(d.pointerPress, h => h.OnPointerUp(d));
                d.eligibleForClick = false;
                d.pointerPress = null;
            }
            Execute<IDragHandler>(d.pointerDrag, h => h.OnDrag(d));
        }

        /// <summary>Exit goes to each object from the old one up to the ancestor it shares with the new one; enter likewise down to the new one.</summary>
        private static void Hover(GameObject target)
        {
            PointerEventData d = _pointer;
            if (target != null && target == d.pointerEnter) return;
            Transform common = null;
            for (Transform t = d.pointerEnter?.transform; t != null && target != null; t = t.parent)
            {
                if (target.transform.IsChildOf(t))
                {
                    common = t;
                    break;
                }
            }
            for (Transform t = d.pointerEnter?.transform; t != null && t != common; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(d));
            d.pointerEnter = target;
            for (Transform t = target?.transform; t != null && t != common; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(d));
        }

        /// <summary>The object itself or its nearest parent with an active, enabled T.</summary>
        private static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (Transform t = go?.transform; t != null; t = t.parent)
            {
                foreach (T h in t.GetComponents<T>())
                {
                    if (Live(h)) return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject handler = HandlerOf<T>(go);
            Execute(handler, call);
            return handler;
        }

        private static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null) return;
            foreach (T h in go.GetComponents<T>())
            {
                if (!Live(h)) continue;
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Host.Exceptions.Add(e);
                    Console.Error.WriteLine(e);
                }
            }
        }

        private static bool Live(object handler) => !(handler is Behaviour b) || b.isActiveAndEnabled;
    }
}
