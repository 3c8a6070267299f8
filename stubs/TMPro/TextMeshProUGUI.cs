// Stand-in for TextMeshPro's UI text (TMPro): a graphic that holds its text.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text { get; set; }
    }
}
