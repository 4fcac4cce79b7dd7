using UnityEngine;

/// Base of the game's own idle tweens: a looping sine offset of a target's local position and scale
/// (the "breathing" of objects and icons). Disabling the component puts the target back at rest.
public abstract class AbstractTween : MonoBehaviour
{
    public float m_period = 2f;
    public Vector3 m_positionAmplitude = new Vector3( 0f, 0.05f, 0f );
    public float m_scaleAmplitude = 0.02f;
    public bool m_randomStartPhase = true;

    protected Transform m_target;
    protected Vector3 m_restLocalPosition;
    protected Vector3 m_restLocalScale;
    protected float m_time;
    protected bool m_started;

    /// The transform the tween moves.
    protected abstract Transform GetTarget();

    protected virtual void OnEnable()
    {
        m_target = GetTarget();
        if( m_target == null )
        {
            return;
        }
        m_restLocalPosition = m_target.localPosition;
        m_restLocalScale = m_target.localScale;
        m_time = m_randomStartPhase ? Random.Range( 0f, m_period ) : 0f;
        m_started = true;
    }

    protected virtual void Update()
    {
        if( !m_started || m_target == null || m_period <= 0f )
        {
            return;
        }
        m_time += Time.deltaTime;
        float s = Mathf.Sin( m_time * 2f * Mathf.PI / m_period );
        m_target.localPosition = m_restLocalPosition + m_positionAmplitude * s;
        m_target.localScale = m_restLocalScale * ( 1f + m_scaleAmplitude * s );
    }

    protected virtual void OnDisable()
    {
        if( m_started && m_target != null )
        {
            m_target.localPosition = m_restLocalPosition;
            m_target.localScale = m_restLocalScale;
        }
        m_started = false;
    }
}
