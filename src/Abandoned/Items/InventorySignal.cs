using UnityEngine;
using Zenject;

namespace Abandoned.Items
{
    public class InventorySignal
    {
        public class OnToggleClick : Signal<OnToggleClick>
        {
        }

        /// <summary>
        /// An item came into the inventory from this world position.
        /// </summary>
        public class OnPickUp : Signal<OnPickUp, ItemType, Vector3>
        {
        }

        /// <summary>
        /// The selected item was used: the selection is cleared and the inventory saved.
        /// </summary>
        public class OnUse : Signal<OnUse>
        {
        }

        public class OnPoachClick : Signal<OnPoachClick>
        {
        }
    }
}
