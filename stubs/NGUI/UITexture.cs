// Stand-in for NGUI's UITexture: a widget showing a whole texture; keeps the texture set on it.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [HideInInspector] [SerializeField] Texture mTexture;
    [HideInInspector] [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; MarkAsChanged(); } }
    public Rect uvRect { get { return mRect; } set { mRect = value; } }
}
