/*
 * Offers, for a limited time, a duplicate of the item held in a glass case on the map, paid for
 * with premium gems. Show stores the glass case, asks GGProgressionDupeController for the offer's
 * timer id, builds the item icon, and fills the price, name and description before playing the in
 * transition. Update polls the timer service each frame to refresh the countdown text and slider,
 * and hides the modal once the timer expires. OnPurchase charges the gems and records the
 * purchase. It then replaces the glass case with a controller-chosen prefab that carries the item
 * as loot, and stops and removes the timer.
 */
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using I2.Loc;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_ProgressionDupeOffer : MonoBehaviour
    {
        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;
        public UILabel itemName;
        public UILabel description;
        public UILabel timer;
        public Component_NGUI_UITransition transitioner;
        public UILabel purchaseButtonLabel;
        public UISlider slider;

        /// <summary>
        /// Key into the timer service for this offer; Show sets it, and Update and OnPurchase use
        /// it.
        /// </summary>
        private string timerId;

        private MatchObjectDefinition matchObjectDefinition;
        private DrawnObject glassCase;

        public void Hide()
        {
            transitioner.Hide();
        }

        public void Show(DrawnObject glassCase, string itemInCase)
        {
            this.glassCase = glassCase;
            this.timerId = Singleton<GGProgressionDupeController>.Instance.GetDupeId(glassCase);
            DrawnObject.CreateIcon_ForNGUI(itemInCase, drawnObjectIcon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
            this.matchObjectDefinition = MatchObjectDefinition.Definitions[itemInCase];

            // The gem price depends on whether the game is in an event area. OnPurchase computes
            // it the same way, so the shown and charged prices match while that state holds.
            purchaseButtonLabel.text = string.Empty + matchObjectDefinition.GetDupeCostGems(Game.InAnEventArea);
            itemName.text = matchObjectDefinition.Name;

            if(matchObjectDefinition.HasVisibleLevel)
            {
                // Items with a visible level get it appended in parentheses, and this combined
                // name is also what goes into the description.
                itemName.text += " " + matchObjectDefinition.GetVisibleLevelTextShortParenthetical();
            }

            // The second format argument passes two line breaks for the localized template to
            // place.
            description.text = string.Format(ScriptLocalization.Script.ProgressionDupe_TimerLabel, itemName.text, "\n" + "\n");
            transitioner.Show();
        }

        public void OnPurchase()
        {
            // Purchase acts only while the modal is showing. The modal is hidden before the
            // affordability check, so it closes whether or not the player can pay.
            if (transitioner.IsShowing)
            {
                Hide();
                int cost = matchObjectDefinition.GetDupeCostGems(Game.InAnEventArea);
                if (!Currencies.CanAfford(CurrencyID.Premium, cost))
                {
                    Currencies.ShowNotEnoughPremiumCurrency(false, false);
                    return;
                }
                // The timer is read before it is removed so analytics can report its remaining
                // time, or -1 when no timer exists for the id.
                TimerData timer = GGServices.GetTimerService().GetTimer(timerId);

                Currencies.Charge(CurrencyID.Premium, cost);

                GGAnalyticsHelper.SendProgressionDupeEvent("purchase", this.matchObjectDefinition, 0, timer?.RemainingTime ?? -1, cost);
                GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.DUPLICATE, Game.Instance.CurrentLevel.ID, matchObjectDefinition, -1, cost, null, null);
                ShopSaveManager.PurchasedProgressionDupe(timerId);

                glassCase.Deselect();
                // The glass case is deselected and replaced by the prefab the controller picks for
                // the item's size, and the new object receives the item as loot.
                DrawnObject result = glassCase.DestroyAndReplaceWith(MatchObjectDefinition.Definitions[Singleton<GGProgressionDupeController>.Instance.GetPrefabForWidthAndHeight(matchObjectDefinition, true)], false);
                result.UpdateZ();
                result.CustomLootBundle.AddLoot(matchObjectDefinition.PrefabName);

                // Stopping and removing the timer ends the offer, so Update no longer finds it.
                GGServices.GetTimerService().StopTimer(timerId);
                GGServices.GetTimerService().RemoveTimer(timerId);
            }
        }

        void Update()
        {
            // With no timer for the id nothing is updated; an expired timer closes the modal.
            TimerData timerData = GGServices.GetTimerService().GetTimer(timerId);
            if (timerData != null)
            {
                if (timerData.Status == EnumTimerStatus.EXPIRED)
                {
                    Hide();
                }
                else
                {
                    timer.text = FormatTimeSpanWithUnits(TimeSpan.FromSeconds(timerData.RemainingTime));
                    // The slider fills as time runs out: a remaining percentage of 0.25 sets the
                    // slider to 0.75.
                    slider.value = 1 - (float)timerData.GetRemainingTimePercentage();
                }
            }
        }

        string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            // Negative spans show as zero seconds.
            if (timeSpan.Ticks < 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Second_Unit, 0);
            }

            // Days are folded into the hour count, so 1 day, 2 hours, 5 minutes and 3 seconds
            // formats as 26 hours, 5 minutes and 3 seconds.
            if (timeSpan.Hours > 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Hour_Unit, timeSpan.Hours + (timeSpan.Days*24)) + " " +
                       string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes) + " " +
                       string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
            }

            // Any positive span passes this check, so 45 seconds formats as 0 minutes and 45
            // seconds; only a zero span reaches the seconds-only return.
            if (timeSpan.TotalMinutes > 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes) + " " +
                       string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
            }

            return string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
        }
    }
}
