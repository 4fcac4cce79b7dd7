/*
 * Processes a batch of redeemed gifts. Each entry that has a product and the status WAITING is
 * routed by product to a private helper, which credits or charges one currency or grants the
 * 30-day gem pack. The helpers repeat the per-code handlers' steps but send analytics with the
 * gift id. The recorded amounts feed an awards popup. The method returns the completion state left
 * by the last entry with a known product, or false if there was none.
 */
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons
{
    public class CRMServiceRedeemGiftImpl : ICRMServiceRedeemGiftImpl
    {
        /// <summary>
        /// Product string of the 30-day gem pack gift, which has no per-code handler.
        /// </summary>
        private const string GemPack30DayProductType = "merge_dragons_gempack30day";

        private LogWriter logger = GGLogger.GetLogWriter(typeof(CRMServiceRedeemGiftImpl));

        public bool CompleteRedeem(List<RedeemGiftData> i_redeemedGifts)
        {
            // Not reset for each entry, so it carries the result of the last entry with a known
            // product; an entry with an unknown product keeps the earlier value.
            bool completed = false;
            // These counts last across entries and go to the popup; each matching entry replaces
            // its currency's count instead of adding to it, so gem gifts of 50 and then 30 leave
            // gems at 30.
            int gems = 0;
            int emblems = 0;
            int stones = 0;
            bool recievedThirtyDayGemPack = false;

            // A null or empty list does nothing and returns false.
            if (i_redeemedGifts != null && i_redeemedGifts.Count > 0)
            {
                for (int i = 0; i < i_redeemedGifts.Count; i++)
                {
                    // Only gifts still WAITING are applied; entries with a missing product or
                    // status are skipped.
                    if (!string.IsNullOrEmpty(i_redeemedGifts[i].Product) &&
                        !string.IsNullOrEmpty(i_redeemedGifts[i].Status) &&
                        i_redeemedGifts[i].Status == "WAITING")
                    {
                        switch (i_redeemedGifts[i].Product)
                        {
                            // Redeem cases always mark the entry completed and ignore the helper's
                            // return value.
                            case CRMServiceCurrencyGemRedeemCodeImpl.ProductType:
                                completed = true;
                                redeemGems(i_redeemedGifts[i]);
                                gems = i_redeemedGifts[i].Amount;
                                break;
                            // Return cases take the helper's result, so an unaffordable charge
                            // sets completed to false, yet the amount is still recorded for the
                            // popup.
                            case CRMServiceCurrencyGemReturnCodeImpl.ProductType:
                                completed = returnGems(i_redeemedGifts[i]);
                                gems = i_redeemedGifts[i].Amount;
                                break;
                            case CRMServiceCurrencyEmblemRedeemCodeImpl.ProductType:
                                completed = true;
                                redeemEmblems(i_redeemedGifts[i]);
                                emblems = i_redeemedGifts[i].Amount;
                                break;
                            case CRMServiceCurrencyEmblemReturnCodeImpl.ProductType:
                                completed = returnEmblems(i_redeemedGifts[i]);
                                emblems = i_redeemedGifts[i].Amount;
                                break;
                            case CRMServiceCurrencyStoneRedeemCodeImpl.ProductType:
                                completed = true;
                                redeemStones(i_redeemedGifts[i]);
                                stones = i_redeemedGifts[i].Amount;
                                break;
                            case CRMServiceCurrencyStoneReturnCodeImpl.ProductType:
                                completed = returnStones(i_redeemedGifts[i]);
                                stones = i_redeemedGifts[i].Amount;
                                break;
                            // The gem pack sets a popup flag instead of a count.
                            case GemPack30DayProductType:
                                completed = true;
                                redeemGemPack30Day(i_redeemedGifts[i]);
                                recievedThirtyDayGemPack = true;
                                break;
                            // Unknown products leave completed and the counts as they were.
                            default:
                                break;
                        }

                        // The popup is shown inside the loop, once for each processed entry while
                        // completed is true, with the counts gathered so far; an unknown product
                        // after a success shows it again with the earlier values.
                        if (completed)
                        {
                            GGUtils.ShowGemsAwardedPopup(gems, emblems, stones, recievedThirtyDayGemPack);
                        }
                    }
                }
            }

            return completed;
        }

        /// <summary>
        /// The analytics event reports Amount minus the value Credit returned and identifies the
        /// gift by its id.
        /// </summary>
        private static bool redeemGems(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == CRMServiceCurrencyGemRedeemCodeImpl.ProductType)
            {
                int remain = Currencies.Credit(CurrencyID.Premium, i_giftData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Premium,
                    i_giftData.Amount - remain, i_giftData.ID);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Charges only when the full amount is affordable and reports through the code-return
        /// spend event with the gift id.
        /// </summary>
        private static bool returnGems(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == CRMServiceCurrencyGemReturnCodeImpl.ProductType)
            {
                if (!Currencies.CanAfford(CurrencyID.Premium, i_giftData.Amount))
                {
                    return false;
                }
                Currencies.Charge(CurrencyID.Premium, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);
                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Premium, i_giftData.Amount,
                    i_giftData.ID);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A positive value from Credit is created in the camp, as in the emblem code handler;
        /// analytics reports the full amount.
        /// </summary>
        private static bool redeemEmblems(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == CRMServiceCurrencyEmblemRedeemCodeImpl.ProductType)
            {
                int remain = Currencies.Credit(CurrencyID.Emblems, i_giftData.Amount,
                    EnumEconEarnType.CRM_CODE_REDEEM);
                if (remain > 0)
                {
                    Currencies.CreateCurrencyInCamp(CurrencyID.Emblems, remain);
                }

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Emblems, i_giftData.Amount,
                    i_giftData.ID);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rejects the gift with no change when the emblem balance is below the amount.
        /// </summary>
        private static bool returnEmblems(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == CRMServiceCurrencyEmblemReturnCodeImpl.ProductType)
            {
                if (!Currencies.CanAfford(CurrencyID.Emblems, i_giftData.Amount))
                {
                    return false;
                }
                Currencies.Charge(CurrencyID.Emblems, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);
                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Emblems, i_giftData.Amount,
                    i_giftData.ID);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stone version of redeemEmblems: a positive value from Credit goes to the camp, then
        /// player data is saved and the gift earn event is sent.
        /// </summary>
        private static bool redeemStones(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == CRMServiceCurrencyStoneRedeemCodeImpl.ProductType)
            {
                int remain = Currencies.Credit(CurrencyID.Stone, i_giftData.Amount,
                    EnumEconEarnType.CRM_CODE_REDEEM);
                if (remain > 0)
                {
                    Currencies.CreateCurrencyInCamp(CurrencyID.Stone, remain);
                }

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Stone, i_giftData.Amount,
                    i_giftData.ID);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stone version of returnGems: a short balance rejects the gift without any charge.
        /// </summary>
        private static bool returnStones(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == CRMServiceCurrencyStoneReturnCodeImpl.ProductType)
            {
                if (!Currencies.CanAfford(CurrencyID.Stone, i_giftData.Amount))
                {
                    return false;
                }
                Currencies.Charge(CurrencyID.Stone, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);
                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Stone, i_giftData.Amount,
                    i_giftData.ID);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Grants the pack through DailyPass; there is no save or analytics call here.
        /// </summary>
        private static bool redeemGemPack30Day(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == GemPack30DayProductType)
            {
                DailyPass.CRM_CreditDailyGemPack();
                return true;
            }

            return false;
        }
    }
}
