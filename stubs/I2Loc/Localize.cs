// Stand-in for I2 Localization's Localize component: it shows its term's translation on the text
// component beside it (any component with a writable string `text`, such as an NGUI UILabel or a
// TextMeshPro text), when enabled and again whenever the language changes.
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        public string Term { get { return mTerm; } set { mTerm = value; OnLocalize(); } }

        void OnEnable() { OnLocalize(); }

        public void OnLocalize()
        {
            if (!enabled || string.IsNullOrEmpty(mTerm) || gameObject == null) return;
            string text = LocalizationManager.GetTranslation(mTerm);
            foreach (Component c in GetComponents<Component>().Where(c => c != this))
            {
                PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType == typeof(string) && p.CanWrite) { p.SetValue(c, text); return; }
            }
        }
    }
}
