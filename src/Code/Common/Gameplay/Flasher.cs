using System.Collections.Generic;
using UnityEngine;

/// Flashes a drawn object white for a moment (feedback on taps, upgrades and merges), then restores its colours.
public class Flasher : MonoBehaviour
{
    public const float k_flashSeconds = 0.15f;

    private readonly List<SpriteRenderer> m_renderers = new List<SpriteRenderer>();
    private readonly List<Color> m_originalColors = new List<Color>();
    private float m_timeLeft;

    public static void FlashWhite( DrawnObject obj )
    {
        if( obj == null || !obj.IsNotNull() )
        {
            return;
        }
        Flasher flasher = obj.Root.GetComponent<Flasher>();
        if( flasher == null ) flasher = obj.Root.AddComponent<Flasher>();
        flasher.Flash( Color.white, k_flashSeconds );
    }

    public void Flash( Color color, float seconds )
    {
        if( m_timeLeft <= 0f )
        {
            m_renderers.Clear();
            m_originalColors.Clear();
            foreach( SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>() )
            {
                m_renderers.Add( r );
                m_originalColors.Add( r.color );
            }
        }
        foreach( SpriteRenderer r in m_renderers )
        {
            r.color = color;
        }
        m_timeLeft = seconds;
    }

    void Update()
    {
        if( m_timeLeft <= 0f )
        {
            return;
        }
        m_timeLeft -= Time.deltaTime;
        if( m_timeLeft <= 0f )
        {
            Restore();
        }
    }

    void Restore()
    {
        for( int i = 0; i < m_renderers.Count; i++ )
        {
            if( m_renderers[i] != null ) m_renderers[i].color = m_originalColors[i];
        }
        m_renderers.Clear();
        m_originalColors.Clear();
    }

    void OnDisable()
    {
        Restore();
        m_timeLeft = 0f;
    }
}
