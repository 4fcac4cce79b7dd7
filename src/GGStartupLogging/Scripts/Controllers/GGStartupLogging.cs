/*
 * Fulfils the startup logging service by forwarding the user id, app version and log messages to
 * the GGStartupLoggingUI held by GameLoader.Instance. The lifecycle methods do nothing.
 */
using BrataRen.Framework.Services;
using UnityEngine;

public class GGStartupLogging : AbstractService, IStartupLogging
{
    public GGStartupLogging() : base(null)
    {
    }

    #region IService implementation

    public void Awake()
    {
    }

    public void Start()
    {
    }

    public void Destroy()
    {
    }

    #endregion

    public void DisplayUserId(string userid)
    {
        // When no GameLoader instance exists, the value is dropped without error; the same check
        // guards the other two methods.
        if (GameLoader.Instance != null)
        {
            GameLoader.Instance.GGStartupLoggingUI.DisplayUserId(userid);
        }
    }

    public void DisplayAppVersion(string version)
    {
        if (GameLoader.Instance != null)
        {
            GameLoader.Instance.GGStartupLoggingUI.DisplayAppVersion(version);
        }
    }

    public void Log(string message)
    {
        if (GameLoader.Instance != null)
        {
            GameLoader.Instance.GGStartupLoggingUI.Log(message);
        }
    }
}
