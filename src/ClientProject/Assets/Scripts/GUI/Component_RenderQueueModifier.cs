using UnityEngine;

/// Draws a world object (a drawn object icon, particles) just in front of or just behind an NGUI widget,
/// by keeping its renderers' sorting order one above or below the widget's depth.
public class Component_RenderQueueModifier : MonoBehaviour
{
    public UIWidget m_target;
    public RenderQueueModifierID m_type = RenderQueueModifierID.FRONT;

    private int m_lastDepth = int.MinValue;

    public void Init( UIWidget target, RenderQueueModifierID type )
    {
        m_target = target;
        m_type = type;
        m_lastDepth = int.MinValue;
        Apply();
    }

    void LateUpdate()
    {
        Apply();
    }

    void Apply()
    {
        if( m_target == null || m_target.depth == m_lastDepth )
        {
            return;
        }
        m_lastDepth = m_target.depth;
        int order = m_type == RenderQueueModifierID.FRONT ? m_lastDepth + 1 : m_lastDepth - 1;
        foreach( Renderer r in GetComponentsInChildren<Renderer>( true ) )
        {
            r.sortingOrder = order;
        }
    }
}
