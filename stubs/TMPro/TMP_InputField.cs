// Stand-in for TextMeshPro's TMP_InputField (namespace TMPro; typing and rendering are not rebuilt):
// keeps the text the code (or a test, as the player's typing) sets.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        string value = "";

        public string text { get { return value; } set { this.value = value ?? ""; } }
    }
}
