/// Tap actions of board objects that live outside Component_OnTapBehavior.
public static class CustomCalls
{
    /// Tapping a neighbour healer starts its healing pulse.
    public static void NeighborHealerActivate_Tapped( DrawnObject owner )
    {
        if( owner == null )
        {
            return;
        }
        Component_NeighborHealer healer = owner.GetComponent<Component_NeighborHealer>();
        if( healer != null )
        {
            healer.Tapped();
        }
    }
}
