/*
 * Runs the HUD button that sums up every victory chest slot. OnEnable hides the button if the
 * feature is off or rewards aren't unlocked; otherwise it subscribes UpdateStatus to
 * VictoryChestManager.UpdatedChests, and OnDisable unsubscribes. UpdateStatus sets each slot's
 * icon and one summary label. Update calls it every frame, drives the timer slider and plays a
 * sound once when an unlock ends. Static fields let the static ShowChestHUD and GetChestTransform
 * reach the instance that woke last.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_VictoryChestsEntryButton : MonoBehaviour
    {
		/// <summary>
		/// Added to the remaining-time fraction, so a returned 0.25 shows as 0.26.
		/// </summary>
		const float k_TimerSliderPrefillValue = 0.01f;

        /// <summary>
        /// The three lists are indexed by chest slot; UpdateStatus reads index i up to chestCount -
        /// 1, so each list needs at least chestCount sprites.
        /// </summary>
        public List<UISprite> m_victoryChestsReady = new List<UISprite>();
        public List<UISprite> m_victoryChestsIdleLocked = new List<UISprite>();
        public List<UISprite> m_victoryChests_Unlocking = new List<UISprite>();
		public UISlider slider;
		public UILabel labelTimer;
        public UILabel labelNew;
        public UILabel labelReady;
		/// <summary>
		/// Shared by all instances and set in Awake; the static methods fail until some instance
		/// has woken.
		/// </summary>
		private static GameObject thisGameObject;
        /// <summary>
        /// ShowChestHUD(true) sets this to false and ShowChestHUD(false) sets it to true when the
        /// button stays visible; presses are ignored while it is false.
        /// </summary>
        private static bool isButtonActive = true;

		private void Awake()
		{
			thisGameObject = gameObject;
		}

        private void OnEnable()
        {
            if (!VictoryChestManager.FeatureIsActive() || !LevelDataManager.UnlockedRewardsYet())
            {
                gameObject.SetActive(false);
                return;
            }

            VictoryChestManager.UpdatedChests += UpdateStatus;

            UpdateStatus();
        }

        private void OnDisable()
        {
            VictoryChestManager.UpdatedChests -= UpdateStatus;
        }

		public static Transform GetChestTransform()
		{
			return thisGameObject.transform;
		}

		public static void ShowChestHUD(bool shouldShowInLevel = false)
		{
            if (!VictoryChestManager.FeatureIsActive())
            {
                thisGameObject.SetActive(false);
                return;
            }

			// For example, ShowChestHUD() during an away level hides the button, while
			// ShowChestHUD(true) there shows it but makes it inert.
			if (shouldShowInLevel == false && Game.InAwayLevel)
			{
				thisGameObject.SetActive(false);
				return;
			}
            
            thisGameObject.gameObject.SetActive(true);
            isButtonActive = !shouldShowInLevel;
        }

        private void UpdateStatus()
        {
            if (!VictoryChestManager.FeatureIsActive())
            {
                gameObject.SetActive(false);
                return;
            }

            bool anyChestIsUnlocking = false;
            bool anyChestIsReady = false;
            bool anyChestIsLocked = false;

			for (int i = 0; i < VictoryChestManager.chestCount; i++)
			{
				VictoryChestVO victoryChestVO = VictoryChestManager.chestsInventory[i];
			
				if(victoryChestVO.IsNotEmpty())
				{
					// A chest counts as ready only if it has also started unlocking; one that has
					// not started is shown as idle-locked.
					if (victoryChestVO.m_hasStartedUnlocking && victoryChestVO.IsReady())
					{				
                        m_victoryChestsReady[i].gameObject.SetActive(true);
                        m_victoryChestsIdleLocked[i].gameObject.SetActive(false);
                        m_victoryChests_Unlocking[i].gameObject.SetActive(false);
						anyChestIsReady = true;
					}
					else if(victoryChestVO.m_hasStartedUnlocking)
					{
						m_victoryChestsReady[i].gameObject.SetActive(false);
						m_victoryChestsIdleLocked[i].gameObject.SetActive(false);
						m_victoryChests_Unlocking[i].gameObject.SetActive(true);
						anyChestIsUnlocking = true;
					}
					else
					{
						m_victoryChestsReady[i].gameObject.SetActive(false);
						m_victoryChestsIdleLocked[i].gameObject.SetActive(true);
						m_victoryChests_Unlocking[i].gameObject.SetActive(false);
						anyChestIsLocked = true;
					}
				}
				else
				{
					m_victoryChestsReady[i].gameObject.SetActive(false);
					m_victoryChestsIdleLocked[i].gameObject.SetActive(false);
					m_victoryChests_Unlocking[i].gameObject.SetActive(false);
				}
			}

			// The checks run in priority order: unlocking, then ready, then locked. One ready
			// chest plus one unlocking chest shows neither label; ready-only shows Ready;
			// locked-only shows New.
			if (anyChestIsUnlocking)
			{
				labelNew.gameObject.SetActive(false);
				labelReady.gameObject.SetActive(false);
			}
			else if(anyChestIsReady)
			{
				labelNew.gameObject.SetActive(false);
                labelReady.gameObject.SetActive(true);
			}
			else if(anyChestIsLocked)
			{
                labelNew.gameObject.SetActive(true);
                labelReady.gameObject.SetActive(false);
            }
			else
			{
                labelNew.gameObject.SetActive(false);
                labelReady.gameObject.SetActive(false);
            }
        }

		public void Event_Pressed()
		{
            if (isButtonActive == true)
            {
                PopupManager.Show("ModalDialog_VictoryChestRoom", PopupAdditionMode.STACK);
            }
        }

        private void Update()
        {
            UpdateStatus();

            // The timer tracks only the chest GetChestCurrentlyUnlocking returns, whatever the
            // other slots are doing.
            if (VictoryChestManager.IsUnlockingInProgress())
            {
                slider.gameObject.SetActive(true);
                VictoryChestVO victoryChestVO = VictoryChestManager.GetChestCurrentlyUnlocking();
                labelTimer.text = victoryChestVO.GetFormattedTimeRemaining();
                slider.value = k_TimerSliderPrefillValue + ((float)victoryChestVO.GetRemainingTimePercentage());
				wasJustUnlocking = true;
            }
            else
            {
                slider.gameObject.SetActive(false);
                labelTimer.text = string.Empty;
                slider.value = 0.0F;

				// The sound plays on the first frame after IsUnlockingInProgress goes from true to
				// false, and then the flag is cleared.
				if (wasJustUnlocking)
				{
					wasJustUnlocking = false;
					Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_VictoryChest_TimerHitsZero);
				}
            }
        }

		/// <summary>
		/// Kept between frames by Update to catch the moment an unlock stops.
		/// </summary>
		private bool wasJustUnlocking = false;
    }
}
