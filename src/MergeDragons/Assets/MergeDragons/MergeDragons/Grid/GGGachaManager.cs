/*
 * Runs an event gacha: tier lookup, premium-currency purchase behind a confirmation dialog, a
 * periodic free pull of the small tier, and reward generation into a chest placed on the board.
 * gachaDefinition and gachaUnlockPeriod are static state set by callers; if no definition is set,
 * TryPurchaseGacha substitutes a randomly generated dummy. The free-pull timestamp lives in the
 * current event's save data as UTC file time, and every time check shifts the clock by the timer
 * service's RemoteLocalTimeDelta so saved and current times agree. TryPurchaseGacha checks
 * affordability, then runs the purchase callback directly for a free small pull or hands it to the
 * dialog; the callback rechecks, charges or resets the timer, builds the reward list from a
 * currency breakdown plus weighted draws, and spawns the chest.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.Framework.Services.GameBackend.LiveEvent;

namespace BrataRen.MergeDragons
{
    public class GGGachaManager
    {
        /// <summary>
        /// Each value maps to a tier key in TryPurchaseGacha: small, medium, large and extra_large.
        /// </summary>
        public enum GachaLevel
        {
            Small,
            Medium,
            Large,
            ExtraLarge
        }

        private static LiveEventGachaRO gachaDefinition;
        /// <summary>
        /// Left at zero until SetGachaUnlockPeriod runs, in which case any positive elapsed time
        /// counts as past the period.
        /// </summary>
        private static TimeSpan gachaUnlockPeriod;

        private static DateTime GetTimeOfLastFreeGacha()
        {
            // The save stores file time, 100-nanosecond ticks since 1601 UTC.
            return DateTime.FromFileTimeUtc(GGEventManager.GetEventSaveDataForCurrentEvent().m_timeOfLastFreeGacha);
        }

        public static void SetGachaUnlockPeriod(TimeSpan gachaUnlockPeriod)
        {
            GGGachaManager.gachaUnlockPeriod = gachaUnlockPeriod;
        }

        public static void ResetGachaTimer()
        {
            SaveData_Event dragonCoinVendingMachineData = GGEventManager.GetEventSaveDataForCurrentEvent();
            DateTime now = DateTime.UtcNow;
            // Same RemoteLocalTimeDelta shift as IsGachaFree and GetGachaCountdownText, so the
            // stored time and later comparisons use one clock.
            now = now.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
            dragonCoinVendingMachineData.m_timeOfLastFreeGacha = now.ToFileTimeUtc();
            // Saves player data at once so the reset survives a restart.
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        }

        public static bool IsGachaFree()
        {
            // Free needs a current event, a last free pull no later than that event's end, and
            // elapsed time strictly above the period: with a 4 h period, 3 h elapsed gives false
            // and 5 h gives true.
            TimeSpan timeSpan = DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta) - GetTimeOfLastFreeGacha();
            if (GGEventManager.GetCurrentEvent() == null)
            {
                return false;
            }
            else if (GetTimeOfLastFreeGacha() > GGEventManager.GetCurrentEvent().GetEventEndTime())
            {
                return false;
            }
            else if (timeSpan > gachaUnlockPeriod)
            {
                return true;
            }
            return false;
        }

        public static string GetGachaCountdownText()
        {
            // Remaining time is period minus elapsed: 4 h period and 3 h elapsed leave 1 h, shown
            // through the free-in text; a negative result shows the free label.
            TimeSpan timeSpan = gachaUnlockPeriod - (DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta) - GetTimeOfLastFreeGacha());
            if (timeSpan.Ticks < 0)
            {
                return ScriptLocalization.Script.Event_Gacha_Free_Label;
            }
            else
            {
                return string.Format(ScriptLocalization.Script.Event_Gacha_Free_In, GGEventDefinition.FormatTimeSpan(timeSpan));
            }
        }

        public static void SetGachaDefinition(LiveEventGachaRO gachaDefinition)
        {
            GGGachaManager.gachaDefinition = gachaDefinition;
        }

        public static LiveEventGachaRO GetGachaDefinition()
        {
            return gachaDefinition;
        }

        /// <summary>
        /// Registers one shared tier object under the small, medium and large keys.
        /// </summary>
        public static LiveEventGachaRO GenerateDummyGachaDefinition()
        {
            LiveEventGachaRO gacha = new LiveEventGachaRO();
            string[] dummyItems = new string[] { "Dreamflower_2", "Magic_Coin_1_Root", "Dragon_Tribal_0", "Life_Orb_3_Root", "RainbowFlower_Seeds" };

            LiveEventGachaTierRO dummyTier = new LiveEventGachaTierRO();
            dummyTier.PrefabName = "Event_Space_Chest_1";
            dummyTier.Cost = 5;
            dummyTier.MinResource = 5;
            dummyTier.MaxResource = 15;
            dummyTier.MinRewards = 2;
            dummyTier.MaxRewards = 3;
            dummyTier.Items = GenerateDummyItems(dummyItems, 5);

            gacha.GachaTierMap = new Dictionary<string, LiveEventGachaTierRO>();
            gacha.GachaTierMap["small"] = dummyTier;
            gacha.GachaTierMap["medium"] = dummyTier;
            gacha.GachaTierMap["large"] = dummyTier;
            return gacha;
        }

        private static LiveEventGachaEntryRO[] GenerateDummyItems(string[] items, int size)
        {
            LiveEventGachaEntryRO[] result = new LiveEventGachaEntryRO[size];

            for (int i = 0; i < size; i++)
            {
                LiveEventGachaEntryRO item = new LiveEventGachaEntryRO();
                // UnityEngine.Random.Range on ints excludes the maximum, so quantity is 1 to 3,
                // weight 5 to 19, and the index covers every item.
                item.Quantity = UnityEngine.Random.Range(1, 4);
                item.Weight = UnityEngine.Random.Range(5, 20);
                item.RewardId = items[UnityEngine.Random.Range(0, items.Length)];
                result[i] = item;
            }
            return result;
        }

        public static void TryPurchaseGacha(GachaLevel gachaLevel, Action<bool> onComplete)
        {
            if (gachaDefinition == null)
            {
                // For testing
                gachaDefinition = GenerateDummyGachaDefinition();
            }

            LiveEventGachaTierRO gachaTier = null;
            // Only the small tier can be free.
            bool isFree = IsGachaFree() && gachaLevel == GachaLevel.Small;
            switch (gachaLevel)
            {
                case GachaLevel.Small:
                    gachaTier = gachaDefinition.GachaTierMap["small"];
                    
                    break;
                case GachaLevel.Medium:
                    gachaTier = gachaDefinition.GachaTierMap["medium"];
                    break;
                case GachaLevel.Large:
                    gachaTier = gachaDefinition.GachaTierMap["large"];
                    break;
                case GachaLevel.ExtraLarge:
                    gachaTier = gachaDefinition.GachaTierMap["extra_large"];
                    break;

            }
            
            // Checked before any dialog so an unaffordable pull stops here with onComplete(false).
            if (!isFree && !Currencies.CanAfford(CurrencyID.Premium, gachaTier.Cost))
            {
                Currencies.ShowNotEnoughPremiumCurrency();
                onComplete(false);
                return;
            }

            Action purchaseCallback = () =>
            {
                // Recomputed because the dialog may be confirmed later, after the free timer or
                // the balance has changed.
                isFree = IsGachaFree() && gachaLevel == GachaLevel.Small;
                if (!isFree && !Currencies.CanAfford(CurrencyID.Premium, gachaTier.Cost))
                {
                    Currencies.ShowNotEnoughPremiumCurrency();
                    onComplete(false);
                    return;
                }
                else if (!isFree)
                {
                    // Paid pulls charge the tier cost; a free pull resets the timer instead of
                    // charging.
                    Currencies.Charge(CurrencyID.Premium, gachaTier.Cost);
                }
                else
                {
                    ResetGachaTimer();
                }

                // The +1 makes the maximum inclusive, since int Range excludes it: the dummy
                // tier's 5 and 15 give 5 to 15.
                int resourceReward = UnityEngine.Random.Range(gachaTier.MinResource, gachaTier.MaxResource + 1);
                List<string> rewardList = GetCurrencyRewards(GGEventManager.GetCurrentEvent().GetCurrencyToPrefabNameDict(), resourceReward);

                // Each draw picks one weighted entry and adds its item quantity times.
                int treasureChests = UnityEngine.Random.Range(gachaTier.MinRewards, gachaTier.MaxRewards + 1);
                for (int i = 0; i < treasureChests; i++)
                {
                    string item;
                    int quantity;
                    GetRewardsFromGachaEntries(gachaTier.Items, out item, out quantity);

                    for (int q = 0; q < quantity; q++)
                    {
                        rewardList.Add(item);
                    }
                }

                LootBundle lootBundle = new LootBundle();
                foreach (string s in rewardList)
                {
                    lootBundle.AddLoot(s);
                }

                // The chest carries the generated rewards through CustomLootBundle.
                DrawnObject gachaReward = DrawnObject.CreateInFreeCell(gachaTier.PrefabName, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true, true);
                gachaReward.CustomLootBundle = lootBundle;
                FloatingText.CreateInfoText("+" + gachaReward.Definition.Name + "!", InfoTextColorID.Green, gachaReward, TextAppearLocationID.Right);
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_GachaHit);
                CameraManager.Instance.SetFollowTarget(gachaReward, true);
                // Reports a spend of 0 for a free pull and the tier cost otherwise.
                GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.BUY_GACHA, Game.Instance.CurrentLevel.Data.LevelID, gachaReward.Definition, gachaReward.GetInstanceID(), !isFree ? gachaTier.Cost : 0);
                onComplete(true);
            };

            // A free small pull skips the confirmation dialog.
            if (IsGachaFree() && (gachaLevel == GachaLevel.Small))
            {
                purchaseCallback();
                return;
            }

            // Create Popup dialog
            string dialogHeader = ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
            string dialogText = ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;
            MatchObjectDefinition objectDefinition = MatchObjectDefinition.Definitions[gachaTier.PrefabName];
            // The localized body text uses a {NAME} placeholder filled with the chest's definition
            // name.
            dialogText = dialogText.Replace("{NAME}", objectDefinition.Name);
            // purchaseCallback is passed to the dialog preset, which runs the reward path on
            // confirmation.
            global::BrataRen.MergeDragons.UI.PopupManager.Show(
                ModalDialogDefinition.Presets.PurchaseConfirmation(
                    dialogHeader,
                    dialogText,
                    CurrencyID.Premium,
                    gachaTier.Cost,
                    true,
                    objectDefinition,
                    true,
                    purchaseCallback),
                global::BrataRen.MergeDragons.UI.PopupAdditionMode.STACK);
        }

        /// <summary>
        /// Weighted pick: val is floor(Random.value × total weight), and the first entry whose
        /// running weight sum reaches val wins; weights 5 and 10 give total 15, val 0–5 picks the
        /// first and 6–15 the second. An empty array returns an empty id and quantity 0, so that
        /// draw adds nothing.
        /// </summary>
        private static void GetRewardsFromGachaEntries(LiveEventGachaEntryRO[] gachaEntries, out string rewardId, out int quantity)
        {
            int total = 0;
            foreach (LiveEventGachaEntryRO gg in gachaEntries)
            {
                total += gg.Weight;
            }

            float val = UnityEngine.Mathf.FloorToInt(UnityEngine.Random.value * total);
            total = 0;

            foreach (LiveEventGachaEntryRO gg in gachaEntries)
            {
                total += gg.Weight;
                if (total >= val)
                {
                    rewardId = gg.RewardId;
                    quantity = gg.Quantity;
                    return;
                }
            }

            rewardId = string.Empty;
            quantity = 0;
        }

        /// <summary>
        /// Greedy breakdown into currency prefabs, walking the keys in reverse of the dictionary's
        /// enumeration order: keys 1, 5, 10 and target 27 give two 10s, one 5 and two 1s. A
        /// remainder smaller than the last key visited is not awarded.
        /// </summary>
        private static List<string> GetCurrencyRewards(Dictionary<int, string> currencyToPrefabDict, int targetCurrency)
        {
            List<string> result = new List<string>();
            int[] currencyAmount = currencyToPrefabDict.Keys.Reverse<int>().ToArray<int>();
            for (int amount = 0; amount < currencyAmount.Length; amount++)
            {
                int cDropQuantity = targetCurrency / currencyAmount[amount];
                for (int i = 0; i < cDropQuantity; i++)
                {
                    result.Add(currencyToPrefabDict[currencyAmount[amount]]);
                }
                targetCurrency = targetCurrency % currencyAmount[amount];
            }
            return result;
        }
    }
}
