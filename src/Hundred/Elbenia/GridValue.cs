/*
 * Snaps an input to the nearest 1/step grid point by writing it back, easing from the released
 * value to the snapped one over time seconds. While the button's Interacting result equals
 * buttonActiveState, the input is left alone and the snap target is recomputed every frame.
 * Without a button, it always snaps.
 */
using UnityEngine;
using Elbenia.Components;

namespace Hundred.Elbenia {
    public class GridValue : MonoBehaviour {
        [SerializeField]
        private Value input;

        [SerializeField]
        private float step = 10;

        [SerializeField]
        private float time = 0.5f;

        private float timer;

        private float previous;

        private float rounded;

        [SerializeField]
        private Interactable button;

        [SerializeField]
        private bool buttonActiveState;

        private void Start() {
            previous = input.Get();
            // Example: with step 10, an input of 0.37 rounds to 0.4.
            rounded = Mathf.Round( previous * step ) / step;
        }

        private void Update() {
            if ( button != null && button.Interacting() == buttonActiveState ) {
                previous = input.Get();
                timer = time;
                rounded = Mathf.Round( previous * step ) / step;
                return;
            }
            if ( timer > 0 ) {
                timer -= Time.deltaTime;
                // The lerp fraction climbs from 0 toward 1 as timer runs down.
                input.SetValue( Mathf.Lerp( previous, rounded, ( time - timer ) / time ) );
            } else {
                input.SetValue( rounded );
            }
        }
    }
}
