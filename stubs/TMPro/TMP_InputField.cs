// Stand-in for TMPro (TextMesh Pro): TMP_InputField as a plain text holder.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public string text = "";
    }
}
