// Stand-in for NGUI's UISprite: a widget showing a sprite of an atlas by name; keeps the atlas and name set on it.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [HideInInspector] [SerializeField] UIAtlas mAtlas;
    [HideInInspector] [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }
    public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } set { } }
}
