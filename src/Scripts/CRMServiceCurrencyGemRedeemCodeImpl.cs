/*
 * Credits premium gems for a matching redeem code, saves player data and sends an earn event; any
 * other product returns false.
 */
using BrataRen.Framework.Services.CRMService;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// CRM redeem code for currency(GEM) credit
    /// </summary>
    public class CRMServiceCurrencyGemRedeemCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")] public const string ProductType = "merge_dragons_gem";

        public string GetProductType()
        {
            return ProductType;
        }

        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {
            if (i_redeemedCodeData.Product == GetProductType())
            {
                 // Unlike emblems and stones, the value Credit returns is not placed in the camp;
                 // analytics subtracts it instead, so an Amount of 100 with 20 returned reports
                 // 80.
                 int amount = Currencies.Credit(CurrencyID.Premium, i_redeemedCodeData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);
                 GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                GGAnalyticsHelper.SendCRMCodeRedeemEconEarnEvent(CurrencyID.Premium,
                     i_redeemedCodeData.Amount- amount, i_redeemedCodeData.Code);
                return true;
            }

            return false;
        }
    }
}
