/*
 * Handles a return code that removes premium gems. When the product matches and the whole amount
 * is affordable, it charges that amount and sends a spend event. Otherwise it returns false.
 */
using BrataRen.Framework.Services.CRMService;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// CRM return code for currency(GEM) removal
    /// </summary>
    public class CRMServiceCurrencyGemReturnCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")] public const string ProductType = "merge_dragons_gem_return";

        public string GetProductType()
        {
            return ProductType;
        }

        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {
            if (i_redeemedCodeData.Product == GetProductType())
            {
                 // The full amount must be affordable; otherwise the code is rejected and the
                 // balance is left as it was.
                 if (!Currencies.CanAfford(CurrencyID.Premium,i_redeemedCodeData.Amount))
                 {
                     return false;
                 }
                 // No save of player data follows the charge here.
                 Currencies.Charge(CurrencyID.Premium, i_redeemedCodeData.Amount,
                     EnumEconSpendType.CODE_RETURN);
                 GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Premium,
                     i_redeemedCodeData.Amount, i_redeemedCodeData.Code);
                return true;
            }

            return false;
        }
    }
}
