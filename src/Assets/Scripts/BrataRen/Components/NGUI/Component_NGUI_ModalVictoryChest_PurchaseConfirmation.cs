/*
 * A confirmation dialog for one victory chest, picked by index from
 * VictoryChestManager.chestsInventory. InitFromDefinition stores the index and lays the dialog out
 * for the chest's Locked, Unlocking or Ready state. Update then keeps an unlocking chest's timer
 * current and switches to the ready layout once it finishes. The single button either pays gems to
 * open a locked or unlocking chest at once or collects a ready one. Both paths end in
 * CollectChest, which hands out the chest as a reward object, tells the manager, and closes the
 * dialog.
 */
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.UI;
using System.Collections;
using UnityEngine;
using static BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem : MonoBehaviour, IModalDialog
    {
        public UILabel labelName;
        public UILabel labelReadyIn;
        public UILabel labelProgress;
        public UILabel labelOpenNow;
        public UILabel labelGemCost;       
        public UILabel labelOtherUnlockInProgress;

        public UISprite gem;
        public UIButton buttonBuy;
        public UIButton buttonCollect;
        public UISprite progressBarBGDark;
        public UISprite progressBarBGLight;
        public UISprite progressBarUnlocking;
        public UISprite progressBarReady;

        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;

        Component_NGUI_UITransition _transitioner;
        public UISlider slider;

        /// <summary>
        /// The index to the chest in the inventory.
        /// </summary>
        int _chestIndex;
        
        public void InitFromDefinition(ModalDialogDefinition def)
        {
            var definition = def as PurchaseConfirmationDefinition;

            // Definitions of any other type are ignored, which leaves the index and layout as they
            // were.
            if (definition != null)
            {
                _chestIndex = definition.ChestId;
                SetChest();

                // The label is searched including inactive children, because the collect button is
                // inactive in every layout except Ready.
                buttonCollect.GetComponentInChildren<UILabel>(true).text = I2.Loc.ScriptLocalization.Script.Chest_Room_Collect;
            }
        }
        
        /// <summary>
        /// Each layout method sets the active flag of every widget, so switching states leaves
        /// nothing over from the previous layout. Locked shows the dark bar background and the
        /// other-unlock label, and hides the ready-in label.
        /// </summary>
        private void SetLockedState()
        {
            gem.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(true);
            labelProgress.gameObject.SetActive(true);
            progressBarBGDark.gameObject.SetActive(true);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(false);
            labelReadyIn.gameObject.SetActive(false);
            labelOtherUnlockInProgress.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unlocking shows the light background, the unlocking bar and the ready-in label instead,
        /// and keeps the gem and the buy button.
        /// </summary>
        private void SetUnlockingState()
        {
            gem.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(true);
            labelProgress.gameObject.SetActive(true);
            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(true);
            progressBarUnlocking.gameObject.SetActive(true);
            progressBarReady.gameObject.SetActive(false);
            labelReadyIn.gameObject.SetActive(true);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ready hides the gem, the open-now label and the buy button in favour of the ready bar
        /// and the collect button, and puts the same localized text into both labels.
        /// </summary>
        private void SetReadyState()
        {
            gem.gameObject.SetActive(false);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(false);
            labelProgress.gameObject.SetActive(true);
            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(true);
            labelReadyIn.gameObject.SetActive(true);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(true);
            drawnObjectIcon.gameObject.SetActive(true);

            labelReadyIn.text = I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5;
            labelProgress.text = I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5;
        }

        public void SetChest()
        {
            VictoryChestVO chestVO = chestsInventory[_chestIndex];
            // An empty slot is recorded as an exception together with the whole inventory
            // serialized to JSON. The dialog then closes one frame later, and no layout is
            // applied.
            if (chestVO == null)
            {
                Globals.RecordException($"Attempt to purchase unexisting victory chest.", 
                    $"Chest index: {_chestIndex}. " +
                    $"Current inventory: {JsonConvert.SerializeObject(chestsInventory)}");
                StartCoroutine(HideOnNextFrame());
                return;
            }
            switch (chestVO.GetState())
            {
                case VictoryChestState.Locked:
                    SetLockedState();
                    // A locked chest shows its full unlock time from its definition, while an
                    // unlocking one shows the time still remaining; both show the definition's
                    // OnTapGemCost as the price.
                    labelProgress.text = FormatTimeSpanWithUnits(chestVO.TimeToUnlockFromDefinition());
                    labelGemCost.text = $"{MatchObjectDefinition.Definitions[chestVO.m_chestPrefabName].OnTapGemCost}";
                    break;
                case VictoryChestState.Unlocking:
                    SetUnlockingState();
                    labelProgress.text = chestVO.GetFormattedTimeRemaining();
                    labelGemCost.text = $"{MatchObjectDefinition.Definitions[chestVO.m_chestPrefabName].OnTapGemCost}";
                    break;
                case VictoryChestState.Ready:
                    SetReadyState();
                    break;
            }

            // This runs after the switch in every state: it builds a fresh icon for the chest
            // prefab, gives it a punch-scale tween, and sets the name from the definition.
            MatchObjectDefinition definition = MatchObjectDefinition.Definitions[chestVO.m_chestPrefabName];
            Tween.PunchScale(DrawnObject.CreateIcon_ForNGUI(chestVO.m_chestPrefabName, drawnObjectIcon, false, true), "Punch Chest", 1.5f, 0.25f);
            labelName.text = definition.Name;
        }

        IEnumerator HideOnNextFrame()
        {
            yield return null;
            Hide();
        }

        /// <summary>
        /// Locked and Unlocking both lead to the gem purchase and Ready to collection; any other
        /// state only produces the two log lines.
        /// </summary>
        public void ButtonPressed()
        {
            VictoryChestVO chestVO = chestsInventory[_chestIndex];
            Debug.Log($"[BRATAREN] Victory Chest Purchase Confirmation Button Pressed - State {chestVO.GetState()}");
            switch (chestVO.GetState())
            {
                case VictoryChestState.Locked:
                    ConfirmPurchase();
                    break;
                case VictoryChestState.Unlocking:
                    ConfirmPurchase();
                    break;
                case VictoryChestState.Ready:
                    // The manager is called here with false, and then again with true inside this
                    // component's CollectChest after the reward is created.
                    VictoryChestManager.CollectChest(_chestIndex, false);
                    CollectChest();
                    Hide();
                    break;
            }
            Debug.Log($"[BRATAREN] Victory Chest Purchase Confirmation Button Pressed - State After {chestVO.GetState()}");
        }

        public void CollectChest()
        {
            VictoryChestVO chestVO = chestsInventory[_chestIndex];

            // The reward is a new drawn object built from the chest's definition, with its on-tap
            // cost marked as already paid.
            SaveData_DrawnObject saveData = DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[chestVO.m_chestPrefabName]);
            saveData.m_onTapCostPaid = true;

            // Outside a home area the reward is stored with the bring-home rewards. Inside one it
            // is loaded at the screen centre and jumped to a free meta cell or pushed into an orb,
            // with shop-buy impact particles.
            if (!Game.InAHomeArea)
            {
                SaveLoad.AddItemToSavedBringHomeRewards(saveData);
            }
            else
            {
                DrawnObject rewardDrawnObject = DrawnObject.LoadFromSave_Entity(saveData);
                rewardDrawnObject.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());

                Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(rewardDrawnObject, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"));
            }

            // After the reward exists, the manager records the collection, the dialog hides, the
            // chest room popup leaves the queue, and the level loot world button reappears if it
            // was hidden.
            VictoryChestManager.CollectChest(_chestIndex, true);
            
            Hide();
            PopupManager.RemoveFromQueue("ModalDialog_VictoryChestRoom");
            Component_NGUI_LevelLootWorldButton.ShowIfHidden();
        }

        private void ConfirmPurchase()
        {
            VictoryChestVO chestVO = chestsInventory[_chestIndex];

            // Hiding comes before the affordability check, so the dialog closes whether or not the
            // purchase happens.
            this.Hide();
            
            int cost = MatchObjectDefinition.Definitions[chestVO.m_chestPrefabName].OnTapGemCost;
            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                Currencies.ShowNotEnoughPremiumCurrency();
            }
            else
            {
                Currencies.Charge(CurrencyID.Premium, cost);

                // The spend event records the current level's id, or World_Map when no level is
                // loaded.
                string orbId = (Game.Instance.CurrentLevel == null) ? "World_Map" : Game.Instance.CurrentLevel.Data.LevelID;
                GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.SPEEDUP, orbId, MatchObjectDefinition.Definitions[chestVO.m_chestPrefabName], -1, cost, null);

                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_VictoryChest_UnlockNow, 1.0f);

                // A paid chest is collected straight away, whatever time its unlock timer had
                // left.
                CollectChest();
            }
        }

        public void Hide()
        {
            if(_transitioner==null)
                _transitioner = GetComponent<Component_NGUI_UITransition>();
            _transitioner.Hide();
        }

        /// <summary>
        /// Runs every frame but acts only while the chest reports IsUnlocking; an empty slot is
        /// skipped.
        /// </summary>
        private void Update()
        {
            VictoryChestVO chestVO = chestsInventory[_chestIndex];
            if (chestVO == null)
                return;

            if (chestVO.IsUnlocking())
            {
                if (chestVO.IsReady())
                {
                    SetReadyState();
                }
                else
                {
                    labelProgress.text = chestVO.GetFormattedTimeRemaining();
                    // The slider is set to 0.01 plus the returned percentage; for example, 0.5
                    // gives 0.51.
                    slider.value = slider.value = 0.01f + (float)chestVO.GetRemainingTimePercentage();
                }
            } 
        }        
    }
}
