/*
 * A scene singleton that holds shared references and tutorial flags, and fires OnBack when Escape
 * is pressed, at most once per half second.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FenleZo {
    public class GlobalContext : Singleton<GlobalContext> {
        public global::Abandoned.Items.InventoryController inventoryController;

        public bool isTutorTa3Active = false;
        public string tutorItemName = null;



        const float backDelay = 0.5f;
        float currentDelay = 0f;

        public UnityEvent OnBack;

        private void Update() {
            // While the cooldown counts down, Escape is not checked at all, so presses during that
            // half second are dropped.
            if (currentDelay > 0) {
                currentDelay -= Time.deltaTime;
            } else if (Input.GetKeyDown(KeyCode.Escape)) {
                currentDelay = backDelay;

                OnBack.Invoke();
            }
        }
    }
}
