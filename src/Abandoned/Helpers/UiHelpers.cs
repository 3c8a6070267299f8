/*
 * Extension methods that attach and detach click handlers on Unity UI buttons, wrapping each
 * callback in a lambda.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Abandoned.Helpers
{
    public static class UiHelpers
    {
        public static void Listen(this Button button, System.Action callback)
        {
            button.onClick.AddListener(() => callback.Invoke());
        }
        
        /// <summary>
        /// The value is captured once, when the listener is added, and that same value is passed on
        /// every click.
        /// </summary>
        public static void Listen<TValue>(this Button button, System.Action<TValue> callback, TValue value)
        {
            button.onClick.AddListener(() => callback.Invoke(value));
        }
        
        /// <summary>
        /// Removes every listener on onClick, including ones added by other code, since the lambdas
        /// made by Listen cannot be removed one by one.
        /// </summary>
        public static void Unlisten(this Button button)
        {
            button.onClick.RemoveAllListeners();
        }
    }
}
