/*
 * Each frame tints a UI graphic between two colors by the value. Color.Lerp clamps the value, so
 * anything below 0 shows from and anything above 1 shows to.
 */
using UnityEngine;
using UnityEngine.UI;
using Hundred.Elbenia;

namespace Hundred.Ui {
    public class ColorValue : MonoBehaviour {
        [SerializeField]
        private Hundred.Elbenia.Value value;

        [SerializeField]
        private MaskableGraphic target;

        [SerializeField]
        private Color from;

        [SerializeField]
        private Color to;

        private void Update() {
            target.color = Color.Lerp( from, to, value.GetValue() );
        }
    }
}
