/*
 * Behaviourless component exposing two sprite renderers and an explosion parent object.
 */
using UnityEngine;

public class ProgressionDupe : MonoBehaviour
{
    public SpriteRenderer glass;
    public SpriteRenderer cracks;
    public GameObject explosionParent;
}
