/*
 * Speed and interaction settings shared by being definitions; wander speed is a fixed 0.65
 * fraction of WalkSpeed.
 */
using UnityEngine;

public abstract class BeingDefinition : MatchObjectDefinition
{
    public const float k_WanderSpeedFactor = 0.65f;

    public float WalkSpeed;
    public float FastSpeed;
    public float CarrySpeed;
    public int InteractionRange;
}
