// Stand-in for TextMeshPro's font asset TextMeshProFont (the old name, as the GDPR dialogs use
// it). No glyphs: a font is an asset that keeps its name.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProFont : ScriptableObject { }
}
