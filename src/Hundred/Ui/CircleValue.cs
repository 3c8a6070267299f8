/*
 * Drives a UI image's fill from a value each frame. Positive amounts fill clockwise, and negative
 * amounts fill the same size counterclockwise, so -0.3 shows 30 percent reversed.
 */
using Hundred.Elbenia;
using UnityEngine;
using UnityEngine.UI;

namespace Hundred.Ui {
    public class CircleValue : MonoBehaviour {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Hundred.Elbenia.Value value;

        private void Update() {
            float amount = value.GetValue();
            if ( amount < 0 ) {
                image.fillClockwise = false;
                image.fillAmount = -amount;
            } else {
                image.fillClockwise = true;
                image.fillAmount = amount;
            }
        }
    }
}
