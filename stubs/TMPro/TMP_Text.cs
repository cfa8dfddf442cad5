// Stand-in for TMPro (TextMesh Pro): TMP_Text, TextMeshProUGUI and TextMeshPro as plain text holders (nothing is drawn).
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
