/*
 * Shows the egg bank: six egg slots with a matching progress bar, the mystery-egg status, and the
 * price for opening the bank. The first Show creates the mystery-egg icon, the character icon and
 * the mystery-egg particles, then plays the in transition and a sound and refreshes the display.
 * While the component is enabled, the display also refreshes on every GGEggBankManager.Updated
 * event. Opening the bank hides this modal and stacks a purchase confirmation. Cancelling shows
 * the modal again; confirming charges premium currency, opens the bank and drops its eggs, plus
 * any mystery egg, onto the map as one loot bundle.
 */
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_EggBank : MonoBehaviour
    {
        public UILabel mysteryEggLabel;
        public UILabel openBankCostLabel;
        public UIButton openBankButton;
        public UIWidget mysteryEggContainer;

        public UI_HorisontalList EggList;
        public UI_HorisontalList ProgressBarList;
        public Component_NGUI_UITransition Transition;
        public Component_NGUI_DrawnObjectIcon MysteryEggIcon;
        public Component_NGUI_DrawnObjectIcon KalaAnimatedIcon;

        /// <summary>
        /// Created once by Show and kept for the life of the modal. OnEggBankUpdated toggles it, so
        /// it expects Show to have run before a refresh.
        /// </summary>
        private GameObject MysteryEggFx;
        private DrawnObject Kala;

        public void Show()
        {
            if (!MysteryEggIcon.HasDrawnObject)
            {
                DrawnObject.CreateIcon_ForNGUI("EggBankMystery", MysteryEggIcon, true, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
            }

            if (MysteryEggFx == null)
            {
                MysteryEggFx = Globals.CreateParticlesOverUI("EggBankMysteryActive_InBankFX", mysteryEggContainer, mysteryEggContainer.gameObject);
            }

            if (Kala == null)
            {
                DrawnObject.CreateIcon_ForNGUI("Kala_Idle", KalaAnimatedIcon, true, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.RemapTo1AsMinimum);
            }

            Transition.Show();

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.OpenedEggBank);

            OnEggBankUpdated();
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable means the static event only reaches an
        /// enabled modal. Each enable adds exactly one handler, which the matching disable removes.
        /// </summary>
        private void OnEnable()
        {
            GGEggBankManager.Updated += OnEggBankUpdated;
        }

        private void OnDisable()
        {
            GGEggBankManager.Updated -= OnEggBankUpdated;
        }

        private void OnEggBankUpdated()
        {
            int eggCount = GGEggBankManager.GetCollectedEggsCount();

            List<object> data = new List<object>();
            List<object> progressBarData = new List<object>();

            // There are always six slots. Each slot gets the egg the manager reports at that
            // index, and a bar segment is lit when more eggs have been collected than its index;
            // with 4 eggs collected the bar data is true, true, true, true, false, false.
            for (int index = 0; index < 6; ++index)
            {
                data.Add(GGEggBankManager.GetEggAt(index));
                progressBarData.Add(eggCount > index);
            }

            EggList.SetData(data);
            ProgressBarList.SetData(progressBarData);

            // When the mystery egg can be claimed, the particles play and the ready text is shown;
            // otherwise the text reports how many more eggs are needed.
            MysteryEggFx.SetActive(GGEggBankManager.CanGetMysteryEgg());
            if (GGEggBankManager.CanGetMysteryEgg())
            {
                mysteryEggLabel.text = ScriptLocalization.Script.EggBank_Modal_MysteryBody_B;
            }
            else
            {
                mysteryEggLabel.text = string.Format(ScriptLocalization.Script.EggBank_Modal_MysteryBody_A, GGEggBankManager.GetRemainingEggCountForMysteryEgg());
            }

            openBankCostLabel.text = GGEggBankManager.GetCost().ToString();
            // Opening is allowed only when no eggs await a decision and none remain unopened.
            openBankButton.isEnabled = (!GGEggBankManager.HasDecisionEggs() && !GGEggBankManager.HasUnopenedEggs());
        }

        public void OnOpenBank()
        {
            MatchObjectDefinition definition = MatchObjectDefinition.Definitions["EggBank"];

            // This cost only fills the confirmation dialog; CompletePurchase reads and checks the
            // cost again when the player confirms.
            int cost = GGEggBankManager.GetCost();

            string title = ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
            string body = ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;
            body = body.Replace("{NAME}", definition.Name);

            // This modal is hidden before the confirmation is stacked on top; CancelPurchase
            // brings it back by calling Show.
            Hide();
            PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(title, body, CurrencyID.Premium, cost, true, definition, true,
                                                                                 CompletePurchase, CancelPurchase), PopupAdditionMode.STACK);
        }

        public void Hide()
        {
            Transition.Hide();
        }

        private void CancelPurchase()
        {
            Show();
        }

        private void CompletePurchase()
        {
            int cost = GGEggBankManager.GetCost();

            // A failed check hides the modal and shows the not-enough-premium prompt, without
            // charging or opening the bank.
            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                Hide();

                Currencies.ShowNotEnoughPremiumCurrency(true, false);
                return;
            }

            Currencies.Charge(CurrencyID.Premium, cost);

            // Charging comes before OpenBank, so the bank is opened only after payment has been
            // taken.
            GGRoyalEggBankContents bank = GGEggBankManager.OpenBank();

            // All eggs go into one EggBank object's custom loot bundle, one entry per prefab name.
            // The bundle is cleared first so it holds only this bank's prefabs.
            DrawnObject loot = DrawnObject.Create("EggBank");
            loot.CustomLootBundle.Clear();
            for (int index = 0; index < bank.prefabs.Length; ++index)
            {
                loot.CustomLootBundle.AddLoot(DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[bank.prefabs[index]]));
            }

            // A rewarded mystery egg is added as save data with its own loot list, which holds the
            // chosen prefab id count times; a count of 3 gives three copies of the same name.
            if (bank.rewardMysteryEgg)
            {
                SaveData_DrawnObject mysteryEgg = DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions["EggBankMystery"]);
                GGEggBankMysteryEggLoot mysteryEggLoot = GGEggBankItemDropManager.GetRandomMysteryEggLoot();
                mysteryEgg.m_exists_customLootBundle = true;
                mysteryEgg.m_customLootData = new SaveData_LootBundle();
                mysteryEgg.m_customLootData.m_instanceLoot = new List<SaveData_DrawnObject>();
                mysteryEgg.m_customLootData.m_lootPrefabNames = new List<string>();
                for (int index = 0; index < mysteryEggLoot.count; ++index)
                {
                    mysteryEgg.m_customLootData.m_lootPrefabNames.Add(mysteryEggLoot.prefabId);
                }
                loot.CustomLootBundle.AddLoot(mysteryEgg);
            }

            // The bundle lands on a free map cell or is pushed into an orb, and the camera follows
            // whichever object comes back.
            DrawnObject orbOrEggBank = Globals.SwoopDropToFreeMetaCell_OrShoveIntoOrb(loot, true);
            CameraManager.Instance.SetFollowTarget(orbOrEggBank, true);

            InLevel_UIEventHandler.Instance.GGCinematicController.TryStartCinematic(Camera.main.transform.position);
            InLevel_UIEventHandler.Instance.GGCinematicController.EndCinematic(1.5f);

            // The celebration waits one second and runs only if the dropped object is still
            // non-null and passes Verify at that point.
            Globals.Instance.WaitThenDo(1.0f, () =>
            {
                if (orbOrEggBank != null && orbOrEggBank.Verify())
                {
                    FloatingText.CreateCelebrationText(orbOrEggBank.DrawnCenter);
                    Globals.Instance.PlayFireworks();
                }
            });

            Tween.ShakeCamera_VerticalImpact();

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.BuyingEggBankContents);

            // The analytics call reads Game.Instance.CurrentLevel.ID, so this path expects to run
            // inside a level.
            GGAnalyticsHelper.SendEggBankEvent("get_eggs", Game.Instance.CurrentLevel.ID, null, 0);
            GGAnalyticsHelper.SendEggBankEconSpendEvent(cost, CurrencyID.Premium);

            Hide();
        }
    }
}
