using UnityEngine;

/// Background music: one track per scene (an AudioClip named "Music_" + the current SceneID, from Resources),
/// switched off and on from the settings; AudioPlayer fades it in and out around level events.
public class MusicManager : Singleton<MusicManager>
{
    public const string k_musicResourcePrefix = "Music_";

    private static readonly MusicAudioPlayer s_audioPlayer = new MusicAudioPlayer();
    public static MusicAudioPlayer AudioPlayer { get { return s_audioPlayer; } }

    private bool m_isMusicOn = true;
    private string m_currentTrack;

    public bool IsMusicOn
    {
        get { return m_isMusicOn; }
        set
        {
            m_isMusicOn = value;
            if( !value ) StopTrack();
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        s_audioPlayer.Update( Time.deltaTime );
    }

    string TrackForScene()
    {
        return k_musicResourcePrefix + ( Game.Instance != null ? Game.Instance.m_currentScene.ToString() : "Default" );
    }

    public void StartTrack()
    {
        if( !m_isMusicOn )
        {
            return;
        }
        m_currentTrack = TrackForScene();
        s_audioPlayer.Play( Resources.Load<AudioClip>( m_currentTrack ) );
    }

    /// Keeps the current track playing when it is already the scene's track, else starts it.
    public void TryStartOrContinueTrack()
    {
        if( m_isMusicOn && ( !s_audioPlayer.IsPlaying || m_currentTrack != TrackForScene() ) )
        {
            StartTrack();
        }
        else if( m_isMusicOn )
        {
            s_audioPlayer.FadeIn( 1f, false );
        }
    }

    public void StopTrack()
    {
        s_audioPlayer.Stop();
        m_currentTrack = null;
    }

    public void MusicToggled( bool isOn )
    {
        IsMusicOn = isOn;
        if( isOn ) StartTrack();
    }
}
