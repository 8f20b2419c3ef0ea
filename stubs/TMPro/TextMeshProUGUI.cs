// Stands in for TextMesh Pro (TMPro): TMP_Text / TextMeshProUGUI keep their text, font and size
// settings (rich-text tags such as <sprite=n> stay in the text as written); TMP_FontAsset is a font
// asset with nothing inside.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font;
        public float fontSize = 36;
        public bool enableAutoSizing;
        public float fontSizeMax = 72;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
