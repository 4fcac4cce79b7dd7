using UnityEngine;

/// The idle "breathing" tween of a drawn object; it knows the bounds its local movement stays in.
public class Component_BaseAnimTween : AbstractTween
{
}
