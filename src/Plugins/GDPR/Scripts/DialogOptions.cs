namespace BrataRen.Framework.Services.DataPolicy.UI
{
    /// <summary>
    /// Keys of the options passed to a GDPR dialog when it is shown.
    /// </summary>
    public enum DialogOptions
    {
        /// <summary>bool: the consent dialog offers "skip"</summary>
        SKIP_CONSENT,
        /// <summary>ConsentStatus: the current consent</summary>
        CONSENT_STATUS,
        /// <summary>bool: the consent dialog shows the allow / deny footer</summary>
        SHOW_WITH_ALLOW_DENY,
        /// <summary>bool: the notice is shown to an existing player for the first time</summary>
        EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO,
        /// <summary>string: the e-mail the confirmation code was sent to</summary>
        CONFIRMATION_EMAIL,
        /// <summary>bool: show the "enter a valid e-mail" error</summary>
        SHOW_ENTER_EMAIL_ERROR,
        /// <summary>bool: the error dialog is about the connection</summary>
        CONNECTION_ERROR
    }
}
