// Stand-in for the engine's input: the host sets the mouse, buttons, keys and touches; presses and
// releases are worked out once per frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<int> Held = new HashSet<int>(), WasHeld = new HashSet<int>(), Set = new HashSet<int>();
        private static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>(), WasKeys = new HashSet<KeyCode>(), SetKeys = new HashSet<KeyCode>();

        /// <summary>
        /// Here mousePosition and touchCount change only when the host calls SetMouse or
        /// SetTouchCount, whereas Unity reads them from the mouse and touch devices.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get; private set; }

        public static void SetMouse(Vector3 position) => mousePosition = position;
        public static void SetButton(int button, bool held)
        {
            if (held) Set.Add(button);
            else Set.Remove(button);
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) SetKeys.Add(key);
            else SetKeys.Remove(key);
        }

        public static void SetTouchCount(int count) => touchCount = count;

        public static bool GetMouseButton(int button) => Held.Contains(button);
        public static bool GetMouseButtonDown(int button) => Held.Contains(button) && !WasHeld.Contains(button);
        public static bool GetMouseButtonUp(int button) => !Held.Contains(button) && WasHeld.Contains(button);
        public static bool GetKey(KeyCode key) => Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Keys.Contains(key) && !WasKeys.Contains(key);

        internal static void BeginFrame()
        {
            Copy(Held, WasHeld);
            Copy(Set, Held);
            Copy(Keys, WasKeys);
            Copy(SetKeys, Keys);
        }

        private static void Copy<T>(HashSet<T> from, HashSet<T> to)
        {
            to.Clear();
            to.UnionWith(from.ToList());
        }

        internal static void Reset()
        {
            Held.Clear();
            WasHeld.Clear();
            Set.Clear();
            Keys.Clear();
            WasKeys.Clear();
            SetKeys.Clear();
            mousePosition = default;
            touchCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119
    }
}
