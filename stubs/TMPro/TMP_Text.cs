// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI and TextAlignmentOptions (namespace TMPro; text
// rendering is not rebuilt): a UI text keeps the string, colour and alignment the code (and I2's
// Localize) sets.
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Right }

    public abstract class TMP_Text : Graphic
    {
        string value = "";

        public string text { get { return value; } set { this.value = value ?? ""; } }

        /// <summary>Shows the string as given (it holds no format arguments).</summary>
        public void SetText(string sourceText) { text = sourceText; }

        public TextAlignmentOptions alignment { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
