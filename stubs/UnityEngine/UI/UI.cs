// Stand-in for the engine's UI (RectTransform, RectTransformUtility, Canvas, UnityEngine.UI Graphic, Image, Text,
// Button, Scrollbar, ContentSizeFitter): plain holders in one screen space: a RectTransform's world x, y are pixels.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Its rect is sizeDelta around the pivot, placed at the transform's position (scale and rotation included);
    /// anchoredPosition is the local position, as if the anchors sat on the parent's pivot.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public RectTransform() { }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal Vector2 ScreenToLocal(Vector2 screenPoint) => InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, position.z));
        internal bool Contains(Vector2 screenPoint) => rect.Contains(ScreenToLocal(screenPoint));
    }

    public static class RectTransformUtility
    {
        /// <summary>The camera plays no part: UI lives in screen space here.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.ScreenToLocal(screenPoint);
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Something drawn on the UI; with raycastTarget it catches the pointer (see EventSystem).</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private Sprite _overrideSprite;
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => _overrideSprite != null ? _overrideSprite : sprite; set => _overrideSprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;

        /// <summary>Sizes the rect to the shown sprite's pixels (at 100 pixels per unit on the canvas).</summary>
        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown != null) rectTransform.sizeDelta = shown.rect.size * (100f / shown.pixelsPerUnit);
        }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>Invokes onClick on a left click that the EventSystem sends it, when active, enabled and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Scrollbar : Selectable
    {
        private float _value;
        public float value { get => _value; set => _value = Mathf.Clamp01(value); }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode verticalFit { get; set; }
    }
}
