using UnityEngine;

/// The idle "breathing" tween of a drawn object, played on its LocalPositionAnimTarget; it knows the
/// bounds its local movement stays in (Component_LocalPositionFixer keeps the target inside them).
public class Component_BaseAnimTween : AbstractTween
{
    protected override Transform GetTarget()
    {
        DrawnObject owner = GetComponent<DrawnObject>();
        return owner != null ? owner.LocalPositionAnimTarget.transform : transform;
    }

    /// Null until the tween has started.
    public UberBounds GetMovementBounds()
    {
        if( !m_started )
        {
            return null;
        }
        float dx = Mathf.Abs( m_positionAmplitude.x );
        float dy = Mathf.Abs( m_positionAmplitude.y );
        return new UberBounds( m_restLocalPosition.x - dx, m_restLocalPosition.x + dx,
                               m_restLocalPosition.y - dy, m_restLocalPosition.y + dy );
    }
}
