using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Game-side handler of the gifts returned by the CRM (registered in ctx/crmservice redeemgiftimpl).
    /// </summary>
    public interface ICRMServiceRedeemGiftImpl
    {
        /// <returns>true when the gifts were credited</returns>
        bool CompleteRedeem(List<RedeemGiftData> i_redeemedGifts);
    }
}
