using UnityEngine;

/// The idle "breathing" tween of a plain GameObject (UI focal objects, labels).
public class Component_GameObjBaseAnimTween : AbstractTween
{
    protected override Transform GetTarget()
    {
        return transform;
    }
}
