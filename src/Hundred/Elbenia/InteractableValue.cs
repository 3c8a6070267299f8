/*
 * Exposes an interactable as 1 while Interacting reports true and 0 otherwise. Writes set it from
 * the threshold's In test on the incoming value.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    public class InteractableValue : Value {
        [SerializeField]
        private Threshold threshold;

        [SerializeField]
        private global::Elbenia.Components.Interactable input;

        public override float GetValue() {
            return input.Interacting() ? 1f : 0f;
        }

        public override void SetValue(float value) {
            input.Set( threshold.In( value ) );
        }
    }
}
