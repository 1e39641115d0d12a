// Stand-in for TextMeshPro's UI text: holds its text and colour; draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = string.Empty;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
