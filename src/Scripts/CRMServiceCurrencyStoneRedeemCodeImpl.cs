/*
 * Handles a redeemed code for stones. It credits stones, creates any positive amount that Credit
 * returns in the camp, saves player data and sends an earn event. Any other product returns false.
 */
using BrataRen.Framework.Services.CRMService;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// CRM redeem code for currency(STONE) credit
    /// </summary>
    public class CRMServiceCurrencyStoneRedeemCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")] public const string ProductType = "merge_dragons_stone";

        public string GetProductType()
        {
            return ProductType;
        }

        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {
            if (i_redeemedCodeData.Product == GetProductType())
            {
                int amount = Currencies.Credit(CurrencyID.Stone, i_redeemedCodeData.Amount,
                    EnumEconEarnType.CRM_CODE_REDEEM);
                // A positive value from Credit is turned into stones in the camp.
                if (amount > 0)
                {
                    Currencies.CreateCurrencyInCamp(CurrencyID.Stone, amount);
                }

                // The analytics event gets the full code amount rather than the value Credit
                // returned.
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                // EOS
                GGAnalyticsHelper.SendCRMCodeRedeemEconEarnEvent(CurrencyID.Stone,
                    i_redeemedCodeData.Amount, i_redeemedCodeData.Code);
                return true;
            }

            return false;
        }
    }
}
