// Stand-in for NGUI's UIAtlas: a component naming a set of sprites drawn from one texture (its material's).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [HideInInspector] [SerializeField] Material material;

    public Texture texture { get { return material != null ? material.mainTexture : null; } }
}
