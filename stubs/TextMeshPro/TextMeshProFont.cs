// Stand-in for TextMeshPro's font assets: TextMeshProFont (the old name, as the GDPR dialogs use it) and
// TMP_FontAsset. No glyphs: a font is an asset that keeps its name.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProFont : ScriptableObject { }

    public class TMP_FontAsset : TextMeshProFont { }
}
