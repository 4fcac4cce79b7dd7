namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// GDPR client service: terms of service and consent dialogs, privacy settings, personal data requests.
    /// </summary>
    public interface IGDPRClientService : IService
    {
        /// <returns>false when the privacy settings dialog could not be shown</returns>
        bool ShowPrivacyPolicySettings();

        void OverrideRollbackTimeScaleValue(float i_rollbackValue);

        ConsentStatus GetConsentStatus();

        bool IsEEAUser();

        bool IsConsentDialogSkippingNeeded();
    }
}
