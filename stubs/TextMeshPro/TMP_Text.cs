// Stand-in for TextMeshPro's text components (TMP_Text and its world-space TextMeshPro and UI
// TextMeshProUGUI forms): each keeps the text, font and look set on it, so a run can read what it shows.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        string m_text = string.Empty;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        public TextMeshProFont font { get; set; }
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36f;

        public void SetText(string sourceText) { text = sourceText; }
    }

    /// <summary>Text drawn in the world (a mesh renderer in Unity).</summary>
    public class TextMeshPro : TMP_Text { }

    /// <summary>Text drawn on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
