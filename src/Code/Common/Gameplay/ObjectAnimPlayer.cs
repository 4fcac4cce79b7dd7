using UnityEngine;

/// Plays one short procedural animation on a transform for ObjectAnim: a scale punch (grow from a start
/// scale back to rest) and/or a horizontal jitter, over a duration; then removes itself.
public class ObjectAnimPlayer : MonoBehaviour
{
    private Vector3 m_restScale;
    private Vector3 m_restLocalPosition;
    private float m_startScaleFactor = 1f;
    private float m_jitter;
    private float m_duration = 0.3f;
    private float m_time;

    public static ObjectAnimPlayer Play( GameObject target, float startScaleFactor, float jitter, float duration )
    {
        ObjectAnimPlayer player = target.GetComponent<ObjectAnimPlayer>();
        if( player != null )
        {
            player.Finish();
        }
        player = target.AddComponent<ObjectAnimPlayer>();
        player.m_restScale = target.transform.localScale;
        player.m_restLocalPosition = target.transform.localPosition;
        player.m_startScaleFactor = startScaleFactor;
        player.m_jitter = jitter;
        player.m_duration = Mathf.Max( 0.01f, duration );
        player.Apply( 0f );
        return player;
    }

    void Update()
    {
        m_time += Time.deltaTime;
        float t = Mathf.Clamp01( m_time / m_duration );
        Apply( t );
        if( t >= 1f )
        {
            Finish();
        }
    }

    void Apply( float t )
    {
        // overshoot a little past rest before settling
        float scale = Mathf.LerpUnclamped( m_startScaleFactor, 1f, t ) + Mathf.Sin( t * Mathf.PI ) * 0.1f * ( 1f - t );
        transform.localScale = m_restScale * scale;
        float x = m_jitter * Mathf.Sin( t * Mathf.PI * 6f ) * ( 1f - t );
        transform.localPosition = m_restLocalPosition + new Vector3( x, 0f, 0f );
    }

    void Finish()
    {
        transform.localScale = m_restScale;
        transform.localPosition = m_restLocalPosition;
        Destroy( this );
    }
}
