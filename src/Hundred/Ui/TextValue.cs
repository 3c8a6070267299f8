/*
 * Each frame writes the value into a UI text with two decimals, so 0.456 shows as 0.46.
 */
using Hundred.Elbenia;
using UnityEngine;
using UnityEngine.UI;

namespace Hundred.Ui {
    public class TextValue : MonoBehaviour {
        [SerializeField]
        private Text label;

        [SerializeField]
        private Hundred.Elbenia.Value value;

        private void Update() {
            label.text = value.GetValue().ToString( "0.00" );
        }
    }
}
