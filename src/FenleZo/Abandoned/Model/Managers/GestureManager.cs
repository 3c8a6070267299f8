using UnityEngine;

namespace FenleZo.Abandoned.Model.Managers
{
    /// <summary>
    /// Tells whether the pointer is swiping: held down and moved farther than swipeDistance pixels
    /// from where it went down. Gestures can be switched off (GestureDisabler).
    /// </summary>
    public class GestureManager : Singleton<GestureManager>
    {
        public float swipeDistance = 50f;

        private bool _gesturesEnabled = true;
        private bool _pressed;
        private Vector2 _start;

        public bool IsSwiping { get; private set; }

        public void DisableGestures()
        {
            _gesturesEnabled = false;
            IsSwiping = false;
        }

        public void EnableGestures()
        {
            _gesturesEnabled = true;
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = true;
                _start = Input.mousePosition;
                IsSwiping = false;
            }
            else if (!Input.GetMouseButton(0))
            {
                _pressed = false;
                IsSwiping = false;
            }

            if (_gesturesEnabled && _pressed && Vector2.Distance(_start, Input.mousePosition) > swipeDistance)
            {
                IsSwiping = true;
            }
        }
    }
}
