/*
 * Shows the user id, app version and latest log message in three labels, all cleared on Awake.
 * Each method replaces its label's text, so Log keeps only the most recent message.
 */
using UnityEngine;

public class GGStartupLoggingUI : MonoBehaviour
{
	#region EditorSetupVariables

    public UILabel 	UserIdLabel 	= null;
    public UILabel 	VersionLabel 	= null;
    public UILabel 	LogLabel 		= null;

	#endregion

    #region UnityMethods

    private void Awake()
    {
        UserIdLabel.text = string.Empty;
        VersionLabel.text = string.Empty;
        LogLabel.text = string.Empty;
    }
    
    #endregion

    #region Methods

    public void DisplayUserId(string userId)
    {
        UserIdLabel.text = userId;
    }

    public void DisplayAppVersion(string versionLabel)
    {
        VersionLabel.text = versionLabel;
    }

    public void Log(string message)
    {
        LogLabel.text = message;
    }

    #endregion
}
