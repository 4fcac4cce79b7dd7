/*
 * Shows a rewarded-video button that lets the player watch an ad to wake the best monster of a
 * home. The static activeRewardedVideoButton lets only one instance show its button at a time.
 * Other instances start hidden and ignore show requests until the slot is released by
 * HideRewardedVideoButton or OnDestroy. The button hides itself whenever any monster is active.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class Component_SleepingBar : MonoBehaviour {
	
	public static Component_SleepingBar activeRewardedVideoButton;

	[SerializeField]
	private GameObject rewardedVideoButton;

	private Component_MonsterHome showingForHome;

	private void Awake() {
		if (activeRewardedVideoButton != this) {
			rewardedVideoButton.SetActive(false);
		}
	}
	
	public void ShowRewardedVideoButton(Component_MonsterHome forHome) {
		if (activeRewardedVideoButton == null) {
			GGAnalyticsHelper.SendRewardedFunnelEvent("wake_up", "visible");		
			rewardedVideoButton.SetActive(true);
			showingForHome = forHome;
			activeRewardedVideoButton = this;
		}
	}

	public void HideRewardedVideoButton() {
		rewardedVideoButton.SetActive(false);
		showingForHome = null;
		
		if (activeRewardedVideoButton == this) {
			activeRewardedVideoButton = null;
		}

		if (rewardedVideoButton != null) {
			rewardedVideoButton.SetActive(false);
		}
	}

	public void OnRewardedButtonClicked() {

		// Opens the wake popup for the home's best monster, and the popup's answer either starts
		// the ad or only records a cancel.
		Singleton<InLevel_UIEventHandler>.Instance.wakeDragonPopup.Show(showingForHome.GetBestMonster(), (confirmed) => {
			Singleton<InLevel_UIEventHandler>.Instance.wakeDragonPopup.Hide();
			if (confirmed) {
				WatchRewardedVideoConfirmed();
			}
			else
			{
				WatchRewardedVideoCancelled();
			}
		});
	}
	
	void WatchRewardedVideoConfirmed() {
		GGAnalyticsHelper.SendRewardedFunnelEvent("wake_up", "confirm");
		// showingForHome goes to the ad call as data and comes back in the callback, where the tag
		// check ignores results for other ads.
		GGAds.ShowRewardedVideo("wake_dragons", showingForHome, (tag, data) => {
			if (tag.Equals("wake_dragons")) 
			{
				GGAnalyticsHelper.SendRewardedFunnelEvent("wake_up", "success");
				Component_MonsterHome homeForWakingDragon = data as Component_MonsterHome;
				if (homeForWakingDragon != null) {
					Monster monster = homeForWakingDragon.GetBestMonster();
					if(monster != null) {
						homeForWakingDragon.ForceWakeUpDragon(monster);
						Game.Instance.player.IncrementRvDragonSleepCount();
						// Passes an empty level ID when no level is loaded.
						GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Rewarded, EnumEconSpendType.WAKE_UP, Game.Instance.CurrentLevel == null?string.Empty:Game.Instance.CurrentLevel.ID, null);
					}
				}
				showingForHome = null;
			}
		});
	}

	void WatchRewardedVideoCancelled() {
		GGAnalyticsHelper.SendRewardedFunnelEvent("wake_up", "cancel");
	}

	private void Update() {
		// Any entry in Monster.ActiveMonsters hides the button and frees the shared slot.
		if (rewardedVideoButton != null && rewardedVideoButton.activeSelf && Monster.ActiveMonsters.Count > 0) {
			HideRewardedVideoButton();
		}
	}

	private void OnDestroy() {
		if (activeRewardedVideoButton != null && activeRewardedVideoButton == this) {
			HideRewardedVideoButton();
		}
	}
	
}
