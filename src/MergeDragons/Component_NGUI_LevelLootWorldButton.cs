/*
 * Shows a HUD button with the level's loot count and opens a modal through the assigned
 * transitioner when pressed. The count lives in a static field shared by every scene, where -1
 * means no count and ClearLevelLootCount sets 0. The live button is reached through the static
 * Instance, which Awake sets and OnDestroy clears. Awake hides the button while the count is below
 * 1, and ShowIfHidden later refreshes the label, reactivates it and punches its scale.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AbstractTween))]
public class Component_NGUI_LevelLootWorldButton : MonoBehaviour
{
	public static Component_NGUI_LevelLootWorldButton Instance;
	public static int CurrentLevelRewardCount = -1;
	//=====================================//
	//
	// Members                             //
	//
	//=====================================//

	//Set Via Editor
	public UILabel m_labelCount; //SUM of All kitty, gift, egg, coin

	//Set Via Code
	public Component_NGUI_UITransition m_transitionerForModal;

	public static void ClearLevelLootCount()
	{
		CurrentLevelRewardCount = 0;
	}

	//=====================================//
	//
	// Methods                             //
	//
	//=====================================//
	//=====================================//
	// Lifecycle                           //
	//=====================================//

	void Awake()
	{
		Instance = this;

		// Both -1 and 0 hide the button here, so a freshly cleared count stays hidden until
		// ShowIfHidden runs.
		if (CurrentLevelRewardCount < 1)
		{
			gameObject.SetActive(false);
		}
	}

	void Start()
	{
		m_labelCount.text = CurrentLevelRewardCount.ToString();
	}

	//=====================================//
	// Event handlers                      //
	//=====================================//

	public void Event_Pressed()
	{
		BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("HUD", "LootWorldButton");
		m_transitionerForModal.Show();
	}

	//=====================================//
	// Public methods                      //
	//=====================================//

	void OnDestroy()
	{
		Instance = null;
	}

	public static void ShowIfHidden()
	{
		if (Instance == null || Instance.gameObject == null)
		{
			return;
		}
		if (CurrentLevelRewardCount < 0)
		{
			// A count of -1 shows a blank label instead of the text "-1".
			Instance.m_labelCount.text = String.Empty;
		}
		else
		{
			Instance.m_labelCount.text = CurrentLevelRewardCount.ToString();
		}
		Instance.gameObject.SetActive(true);

		Tween.PunchScale(Instance.gameObject, "PunchRewardChestIconCount");
	}
}
