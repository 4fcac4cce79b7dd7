// Stand-in for NGUI's UI2DSprite: a widget showing a Unity Sprite; keeps the sprite set on it.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    [HideInInspector] [SerializeField] Sprite mSprite;

    public Sprite sprite2D { get { return mSprite; } set { mSprite = value; MarkAsChanged(); } }
    public override Texture mainTexture { get { return mSprite != null ? mSprite.texture : null; } set { } }
}
