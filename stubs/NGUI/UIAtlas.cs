// Stand-in for NGUI's UIAtlas: a component naming a set of sprites drawn from one texture.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [HideInInspector] [SerializeField] Material material;
    [HideInInspector] [SerializeField] List<string> mSprites = new List<string>();

    public Material spriteMaterial { get { return material; } set { material = value; } }
    public Texture texture { get { return material != null ? material.mainTexture : null; } }
    /// <summary>The names of the sprites the atlas holds.</summary>
    public List<string> GetListOfSprites() { return new List<string>(mSprites); }
}
