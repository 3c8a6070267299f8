using UnityEngine;

namespace FenleZo.Abandoned.Tutorial
{
    /// <summary>
    /// Points at one inventory item: until that item is selected, only it answers clicks and
    /// transitions ignore clicks.
    /// </summary>
    public class TutorialTa3 : Singleton<TutorialTa3>
    {
        /// <summary>
        /// The item must be in the inventory, and the inventory loaded.
        /// </summary>
        public void StartTutorial(string itemName)
        {
            var item = GlobalContext.Instance.inventoryController.GetItem(itemName);

            if (item == null)
            {
                Debug.LogWarning("TutorialTa3: no item " + itemName + " in the inventory");
                return;
            }

            GlobalContext.Instance.isTutorTa3Active = true;
            GlobalContext.Instance.tutorItemName = itemName;
            item.ShowTutor();
        }

        public void ItemSelected()
        {
            var context = GlobalContext.Instance;
            var item = context.inventoryController.GetItem(context.tutorItemName);

            if (item != null)
            {
                item.HideTutor();
            }

            context.isTutorTa3Active = false;
            context.tutorItemName = null;
        }
    }
}
