// Stand-in for TextMeshPro (TMPro): text components hold what the code sets, readable back.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] private string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        // No layout here: every text fits its box, so nothing overflows.
        public int firstOverflowCharacterIndex => -1;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
