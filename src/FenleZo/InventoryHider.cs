/*
 * Hides the InventoryView's game object while this component is enabled and shows it again when
 * disabled, doing nothing if the scene has no InventoryView.
 */
using UnityEngine;
using Abandoned.Items;


namespace FenleZo
{
    public class InventoryHider : MonoBehaviour
    {
        void OnEnable() {
            if (Singleton<InventoryView>.Instance) {
                Singleton<InventoryView>.Instance.gameObject.SetActive(false);
            }
        }

        void OnDisable() {
            if (Singleton<InventoryView>.Instance) {
                Singleton<InventoryView>.Instance.gameObject.SetActive(true);
            }
        }
    }
}
