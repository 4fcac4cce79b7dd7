using UnityEngine;

/// <summary>
/// The loader scene's screen: the load progress bar with its percentage, the loading text (which a load step
/// may override), the name of the step being loaded in debug builds, the startup log, and the screen aspect
/// that the GUI is laid out for.
/// </summary>
public class GameLoader : MonoBehaviour
{
    public UISlider LoadProgressBar;
    public UILabel LoadProgressLabel;
    public UILabel LoadingLabel;
    public UILabel DebugLoadLabel;
    public GGStartupLoggingUI GGStartupLoggingUI;

    private static GameLoader s_instance;
    private string m_defaultLoadingText;
    private float m_loadProgress;

    /// <summary>The loader of the loader scene; where the scene holds none (a run without the scene), one is made.</summary>
    public static GameLoader Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<GameLoader>();
            }
            if (s_instance == null)
            {
                s_instance = new GameObject("GameLoader").AddComponent<GameLoader>();
            }
            return s_instance;
        }
    }

    private static float ScreenAspect
    {
        get
        {
            float w = Screen.width, h = Screen.height;
            return w > 0f && h > 0f ? Mathf.Max(w, h) / Mathf.Min(w, h) : 16f / 9f;
        }
    }

    /// <summary>Screens nearer 4:3 (tablets) than 16:9 get the 4:3 layout.</summary>
    public static bool UseAspect4x3 { get { return ScreenAspect < (4f / 3f + 16f / 9f) * 0.5f; } }
    public static bool UseAspect16x9 { get { return !UseAspect4x3; } }

    public float LoadProgress { get { return m_loadProgress; } }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
        m_defaultLoadingText = LoadingLabel != null ? LoadingLabel.text : string.Empty;
        if (DebugLoadLabel != null)
        {
            DebugLoadLabel.text = string.Empty;
        }
    }

    private void Update()
    {
        // The game data is loaded: leave the loader for the home camp, or the world map while there is no camp yet
        if (Game.IsLoaded && Game.GameState == GameStateID.GameLoadBegin)
        {
            Game.Instance.Request_LoadHome(true);
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public void SetLoadProgressTo(float progress)
    {
        m_loadProgress = Mathf.Clamp01(progress);
        if (LoadProgressBar != null)
        {
            LoadProgressBar.value = m_loadProgress;
        }
        if (LoadProgressLabel != null)
        {
            LoadProgressLabel.text = string.Format("{0}%", Mathf.CeilToInt(m_loadProgress * 100f));
        }
    }

    /// <summary>Shows the text instead of the usual loading text; null puts the usual one back.</summary>
    public void SetLoadingTextOverride(string text)
    {
        if (LoadingLabel != null)
        {
            LoadingLabel.text = text ?? m_defaultLoadingText;
        }
    }

    /// <summary>In debug builds, shows (and logs) which part of the game data is being loaded.</summary>
    public void TryShowDebugLoadText(string text)
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }
        if (DebugLoadLabel != null)
        {
            DebugLoadLabel.text = "Loading " + text;
        }
        Debug.Log("[GameLoader] Loading " + text);
    }
}
