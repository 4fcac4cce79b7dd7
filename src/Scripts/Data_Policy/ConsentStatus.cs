namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// The player's answer to the personalised-ads consent. Saved as an int ("data_policy_consent_status", 0 = no answer yet).
    /// </summary>
    public enum ConsentStatus
    {
        NO_RESPONSE = 0,
        ACCEPT = 1,
        DENY = 2,
        REJECT = DENY
    }
}
