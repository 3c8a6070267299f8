using UnityEngine;

namespace Helpers
{
    public static class GameObjectHelpers
    {
        /// <summary>
        /// Shows the component's object.
        /// </summary>
        public static void Activate(Component component)
        {
            component.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the component's object.
        /// </summary>
        public static void Deactivate(Component component)
        {
            component.gameObject.SetActive(false);
        }
    }
}
