// Stand-in for TextMeshPro (TMP_Text, TextMeshProUGUI, TMP_FontAsset): labels keep their text, nothing is drawn.
// FastAction is the project's own (src/TMPro/).
using System.Collections.Generic;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_FontAsset : UnityEngine.Object
    {
        public List<TMP_FontAsset> fallbackFontAssets = new List<TMP_FontAsset>();
    }
}
