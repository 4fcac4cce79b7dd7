// Stand-in for TextMeshPro's input field: keeps the text typed into it (cut to characterLimit when set)
// and calls its onValueChanged listeners when the text changes.
using System;
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        string m_Text = string.Empty;

        public int characterLimit { get; set; }
        public bool interactable { get; set; } = true;
        public TMP_Text textComponent { get; set; }
        public event Action<string> onValueChanged;

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                if (onValueChanged != null) onValueChanged(v);
            }
        }
    }
}
