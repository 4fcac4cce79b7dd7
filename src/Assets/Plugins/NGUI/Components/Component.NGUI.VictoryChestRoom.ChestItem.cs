/*
 * Shows one victory chest slot in the chest room, read from VictoryChestManager.chestsInventory at
 * chestIndex. SetChest maps the chest's stored state onto one of the private Set*State methods,
 * which switch the labels, bars and buttons on or off. ChestPressed acts on a tap: it starts an
 * unlock, opens a purchase confirmation, or collects the reward. Update runs every frame to
 * advance the timer and slider, and it moves the view to Ready once when an unlocking chest
 * finishes. The private state field records which layout was applied last.
 */
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_VictoryChestRoom_ChestItem : MonoBehaviour
    {
        public UILabel labelName;

        public UILabel labelEmpty;

        public UILabel labelProgressBar;

        public UILabel labelOtherUnlockInProgress;

        public UILabel labelFindChestsInLevelsToUnlock;

        public UILabel labelOpenNow;

        public UILabel labelGemCost;

        public UIButton buttonBuy;

        public UIButton buttonCantUnlock;

        public UIButton buttonCollect;

        public UIButton buttonStartUnlocking;

        public UISprite progressBarFrame;

        public UISprite progressBarBGDark;

        public UISprite progressBarBGLight;

        public UISprite progressBarUnlocking;

        public UISprite progressBarReady;

        public UISprite gem;

        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;

        /// <summary>
        /// Position of this slot in VictoryChestManager.chestsInventory; every lookup here uses it,
        /// so it must be a valid index into that inventory.
        /// </summary>
        public int chestIndex;

		public UISlider slider;

        /// <summary>
        /// The layout last applied by a Set*State method. Update reads it so the ready switch
        /// happens once instead of every frame.
        /// </summary>
        private VictoryChestStateID state;

		private enum VictoryChestStateID
		{
			NONE,
			CannotUnlock,
			OpenNow,
			Ready,
			Empty,
			StartUnlock
		}

        public void OnEnable()
        {
			// GetComponentInChildren(true) also searches inactive children, so the label is found
			// while the collect button is hidden.
			buttonCollect.GetComponentInChildren<UILabel>(true).text = ScriptLocalization.Script.Chest_Room_Collect;
        }

        /// <summary>
        /// Layout for a locked chest when another unlock blocks this one: a dark bar, the
        /// in-progress notice and the can't-unlock button.
        /// </summary>
        private void SetCantUnlockState()
        {
            state = VictoryChestStateID.CannotUnlock;
            progressBarFrame.gameObject.SetActive(true);
            gem.gameObject.SetActive(false);
            labelName.gameObject.SetActive(true);
            labelEmpty.gameObject.SetActive(false);
            labelOtherUnlockInProgress.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(false);
            labelFindChestsInLevelsToUnlock.gameObject.SetActive(false);
            progressBarBGDark.gameObject.SetActive(true);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(false);
            labelProgressBar.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(false);
            buttonCantUnlock.gameObject.SetActive(true);
            buttonStartUnlocking.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Layout for a chest that is unlocking: a light bar with its fill, the gem icon and the
        /// buy button for opening it at once.
        /// </summary>
        private void SetUnlockingBuyToOpenNowState()
        {
            state = VictoryChestStateID.OpenNow;
            progressBarFrame.gameObject.SetActive(true);
            gem.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelEmpty.gameObject.SetActive(false);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            labelOpenNow.gameObject.SetActive(true);
            labelFindChestsInLevelsToUnlock.gameObject.SetActive(false);
            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(true);
            progressBarUnlocking.gameObject.SetActive(true);
            progressBarReady.gameObject.SetActive(false);
            labelProgressBar.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(true);
            buttonCantUnlock.gameObject.SetActive(false);
            buttonStartUnlocking.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Layout for a finished chest: a ready bar and the collect button; the bar label gets
        /// fixed ready text instead of a time.
        /// </summary>
        private void SetReadyState()
        {
            state = VictoryChestStateID.Ready;
            progressBarFrame.gameObject.SetActive(true);
            gem.gameObject.SetActive(false);
            labelName.gameObject.SetActive(true);
            labelEmpty.gameObject.SetActive(false);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            labelOpenNow.gameObject.SetActive(false);
            labelFindChestsInLevelsToUnlock.gameObject.SetActive(false);
            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(true);
            labelProgressBar.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(false);
            buttonCantUnlock.gameObject.SetActive(false);
            buttonStartUnlocking.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(true);
            drawnObjectIcon.gameObject.SetActive(true);
			labelProgressBar.text = ScriptLocalization.Script.Victory_Chest_Misc_5;
        }

        /// <summary>
        /// Hides the name, the icon and every bar, and shows the empty notice and the hint about
        /// finding chests in levels. It is public, so other code can clear the slot.
        /// </summary>
        public void SetEmptyState()
        {
            state = VictoryChestStateID.Empty;
            progressBarFrame.gameObject.SetActive(false);
            gem.gameObject.SetActive(false);
            labelName.gameObject.SetActive(false);
            labelEmpty.gameObject.SetActive(true);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            labelOpenNow.gameObject.SetActive(false);
            labelFindChestsInLevelsToUnlock.gameObject.SetActive(true);
            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(false);
            labelProgressBar.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(false);
            buttonCantUnlock.gameObject.SetActive(false); 
            buttonCollect.gameObject.SetActive(false);
            buttonStartUnlocking.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Layout for a locked chest that may start unlocking now: a dark bar and the
        /// start-unlocking button.
        /// </summary>
        private void SetStartUnlockState()
        {
            state = VictoryChestStateID.StartUnlock;
            progressBarFrame.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelEmpty.gameObject.SetActive(false);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            labelOpenNow.gameObject.SetActive(false);
            labelFindChestsInLevelsToUnlock.gameObject.SetActive(false);
            progressBarBGDark.gameObject.SetActive(true);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(false);
            labelProgressBar.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(false);
            buttonCantUnlock.gameObject.SetActive(false);
            buttonStartUnlocking.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }
        
        public void SetChest()
        {
            // SetChest is the full refresh; Update then only keeps the timer and slider current.
            VictoryChestVO victoryChestVO = VictoryChestManager.chestsInventory[chestIndex];

			switch(victoryChestVO.GetState())
			{
				// This returns early, so an empty slot skips the name and icon lookup below, which
				// needs m_chestPrefabName.
				case VictoryChestState.Empty:
					SetEmptyState();
					return;
				case VictoryChestState.Locked:
					// If CanStartUnlocking is false, the start button becomes the can't-unlock
					// button; in both cases the label shows the full unlock time from the
					// definition, not a countdown.
					if(VictoryChestManager.CanStartUnlocking())
					{
						SetStartUnlockState();
					}
					else
					{
						SetCantUnlockState();
					}
                    labelProgressBar.text = VictoryChestManager.FormatTimeSpanWithUnits(victoryChestVO.TimeToUnlockFromDefinition());
					break;
				case VictoryChestState.Unlocking:
					SetUnlockingBuyToOpenNowState();
                    // The gem price comes from the chest definition's OnTapGemCost and is written
                    // as a plain integer string.
                    labelGemCost.text = string.Format("{0}", MatchObjectDefinition.Definitions[victoryChestVO.m_chestPrefabName].OnTapGemCost);
					break;
				case VictoryChestState.Ready:
					SetReadyState();
					break;
			}

			// Ready and every other non-empty state fall through to here, so the name and icon are
			// redrawn each time SetChest runs.
			MatchObjectDefinition chestDefinition = MatchObjectDefinition.Definitions[victoryChestVO.m_chestPrefabName];
			
            drawnObjectIcon.m_scale = 1.5f;
            // The icon is rebuilt at scale 1.5 and given a short punch-scale tween each refresh.
            Tween.PunchScale(DrawnObject.CreateIcon_ForNGUI(victoryChestVO.m_chestPrefabName, drawnObjectIcon, false, true), "Punch Chest", 1.5f, 0.25f);
            labelName.text = chestDefinition.Name;
        }

        public void ChestPressed()
        {
            // Locked and Unlocking taps go through the purchase confirmation, Ready collects, and
            // Empty only logs.
            VictoryChestVO victoryChestVO = VictoryChestManager.chestsInventory[chestIndex];
            UnityEngine.Debug.Log("[BRATAREN] Victory Chest Button Pressed - State " + victoryChestVO.GetState());
			VictoryChestState state = victoryChestVO.GetState();

            switch (state)
			{
				case VictoryChestState.Locked:
					if(VictoryChestManager.CanStartUnlocking())
					{
						// The slot starts unlocking and the view switches at once, without waiting
						// for SetChest; the label now shows time remaining instead of the full
						// duration.
						VictoryChestManager.StartUnlocking(chestIndex);
						SetUnlockingBuyToOpenNowState();
						labelProgressBar.text = victoryChestVO.GetFormattedTimeRemaining();
						labelGemCost.text = string.Format("{0}", MatchObjectDefinition.Definitions[victoryChestVO.m_chestPrefabName].OnTapGemCost);
						Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_VictoryChest_TapUnlock);
					}
					else
					{
						// With another unlock already running, the tap offers a paid open instead.
						ShowPurchaseConfirmation();
					}					
					break;
				case VictoryChestState.Unlocking:
					ShowPurchaseConfirmation();
					break;
				case VictoryChestState.Ready:

					// The reward is a new save entry for the chest's definition, marked as already
					// paid so its on-tap cost isn't charged again.
					var chestReward_saveData = DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[victoryChestVO.m_chestPrefabName]);
                    chestReward_saveData.m_onTapCostPaid = true;
                    // Outside a home area, the reward is queued as a bring-home reward. Inside
                    // one, it spawns at screen centre and jumps to a free cell or into an orb.
                    if (Game.InAHomeArea != true)
                    {
                        SaveLoad.AddItemToSavedBringHomeRewards(chestReward_saveData);
                    }
                    else
                    {
                        DrawnObject nextStep_rewardChest = DrawnObject.LoadFromSave_Entity(chestReward_saveData);
                        nextStep_rewardChest.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());
                        Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(nextStep_rewardChest, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true);
                    }
                    Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_VictoryChest_TapCollect);

					// The slot is cleared only after the reward has been queued or spawned, and
					// then the view goes empty.
					VictoryChestManager.CollectChest(chestIndex);
					SetEmptyState();

					break;
			}

			UnityEngine.Debug.Log("[BRATAREN] Victory Chest Button Pressed - State After: " + victoryChestVO.GetState());
        }

        /// <summary>
        /// Runs every frame for this slot.
        /// </summary>
        private void Update()
        {
			VictoryChestVO victoryChestVO = VictoryChestManager.chestsInventory[chestIndex];
			// While the timer runs, the slider gets 0.01 plus GetRemainingTimePercentage, so a
			// returned 0.4 shows as 0.41.
			if(victoryChestVO.IsUnlocking() && !victoryChestVO.IsReady())
			{
                labelProgressBar.text = victoryChestVO.GetFormattedTimeRemaining();
			    slider.value = 0.01f + ((float) victoryChestVO.GetRemainingTimePercentage());
            }
			else if (victoryChestVO.IsUnlocking() && state != VictoryChestStateID.Ready)
			{
				SetReadyState();
				VictoryChestManager.ChestIsNowReady();
			}
		}

        private void ShowPurchaseConfirmation()
        {
            // The null check means a missing inventory entry opens no popup; the definition gets
            // only the slot index.
            if (VictoryChestManager.chestsInventory[chestIndex] != null)
            {
                PopupManager.Show(new PurchaseConfirmationDefinition(chestIndex), PopupAdditionMode.STACK);
            }
        }
    }
}
