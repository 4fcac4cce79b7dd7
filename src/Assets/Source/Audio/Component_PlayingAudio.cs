using System.Collections.Generic;
using UnityEngine;

/// An audio player object made by AudioManager for one playing sound: it plays the clip at a point or
/// following a source object, once or looped, and tells the manager when it stops (then destroys itself).
public class Component_PlayingAudio : MonoBehaviour
{
    public AudioClip m_clip;
    public int m_clipLoopID = -1;
    public float m_volume = 1f;

    private GameObject m_sourceObject;
    private bool m_followsSource;
    private bool m_killWhenSourceDies;
    private bool m_looped;
    private float m_timeLeft;
    private bool m_stopped;
    private AudioSource m_audioSource;

    public bool IsLooped { get { return m_looped; } }

    public void Init( AudioClip clip, GameObject sourceObject, float percentOfBaselineVolume )
    {
        Begin( clip, sourceObject, sourceObject != null ? sourceObject.transform.position : Vector3.zero, percentOfBaselineVolume );
    }

    public void Init( AudioClip clip, Vector3 location, float percentOfBaselineVolume )
    {
        Begin( clip, null, location, percentOfBaselineVolume );
    }

    public void InitLoop( AudioClip clip, GameObject sourceObject, Vector3 location, int loopID, bool killWhenSourceDies )
    {
        m_looped = true;
        m_clipLoopID = loopID;
        m_killWhenSourceDies = killWhenSourceDies;
        Begin( clip, sourceObject, sourceObject != null ? sourceObject.transform.position : location, 1f );
    }

    void Begin( AudioClip clip, GameObject sourceObject, Vector3 location, float volume )
    {
        m_clip = clip;
        m_sourceObject = sourceObject;
        m_followsSource = sourceObject != null;
        m_volume = volume;
        transform.position = location;
        m_timeLeft = clip != null && clip.length > 0f ? clip.length : 0f;
        m_audioSource = GetComponent<AudioSource>();
        if( m_audioSource != null )
        {
            m_audioSource.clip = clip;
            m_audioSource.loop = m_looped;
            m_audioSource.volume = volume;
            m_audioSource.Play();
        }
    }

    void Update()
    {
        if( m_stopped )
        {
            return;
        }
        if( m_followsSource )
        {
            if( m_sourceObject == null )
            {
                if( !m_looped || m_killWhenSourceDies )
                {
                    KillAudioManually();
                    return;
                }
                m_followsSource = false;
            }
            else
            {
                transform.position = m_sourceObject.transform.position;
            }
        }
        if( m_looped )
        {
            return;
        }
        m_timeLeft -= Time.deltaTime;
        if( m_timeLeft <= 0f )
        {
            KillAudioManually();
        }
    }

    public void KillAudioManually()
    {
        if( m_stopped )
        {
            return;
        }
        m_stopped = true;
        if( m_audioSource != null )
        {
            m_audioSource.Stop();
        }
        if( Singleton<AudioManager>.Instance != null )
        {
            Singleton<AudioManager>.Instance.AudioStopped( this );
        }
        Destroy( gameObject );
    }
}
