using UnityEngine;

/// The music track's player: its volume fades toward a target over time (full, soft, or silent).
public class MusicAudioPlayer
{
    public const float k_fullVolume = 1f;
    public const float k_softVolume = 0.35f;

    public AudioClip Clip { get; private set; }
    public float Volume { get; private set; }
    public bool IsPlaying { get; private set; }

    private float m_targetVolume = k_fullVolume;
    private float m_fadeSpeed;
    private bool m_stopWhenSilent;

    public void Play( AudioClip clip )
    {
        Clip = clip;
        IsPlaying = true;
        Volume = 0f;
        FadeIn( 1f, false );
    }

    public void Stop()
    {
        IsPlaying = false;
        Volume = 0f;
        m_fadeSpeed = 0f;
    }

    public void FadeIn( float seconds, bool restart = true )
    {
        if( restart ) Volume = 0f;
        IsPlaying = Clip != null || IsPlaying;
        FadeTo( k_fullVolume, seconds, false );
    }

    public void FadeToSoft( float seconds )
    {
        FadeTo( k_softVolume, seconds, false );
    }

    public void FadeOut( float seconds, float targetVolume, bool stopAtEnd = true )
    {
        FadeTo( targetVolume, seconds, stopAtEnd );
    }

    void FadeTo( float target, float seconds, bool stopWhenReached )
    {
        m_targetVolume = target;
        m_stopWhenSilent = stopWhenReached;
        m_fadeSpeed = seconds > 0f ? Mathf.Abs( target - Volume ) / seconds : float.MaxValue;
        if( seconds <= 0f ) Update( 0f );
    }

    /// Called every frame by MusicManager.
    public void Update( float deltaTime )
    {
        if( !IsPlaying || Volume == m_targetVolume && m_fadeSpeed == 0f )
        {
            return;
        }
        Volume = Mathf.MoveTowards( Volume, m_targetVolume, m_fadeSpeed == float.MaxValue ? 1f : m_fadeSpeed * deltaTime );
        if( Mathf.Approximately( Volume, m_targetVolume ) )
        {
            Volume = m_targetVolume;
            m_fadeSpeed = 0f;
            if( m_stopWhenSilent ) IsPlaying = false;
        }
    }
}
