using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Goals;
using I2.Loc;
using System;
using UnityEngine;


/// <summary>
/// One row of the Bring Home menu. Selecting a row charges TakeHomeCost at once and deselecting
/// credits it back. Free rows skip both.
/// </summary>
public class Component_NGUI_BringHomeMenuItem : MonoBehaviour 
{
	// Instance vars
	private CurrencyID m_currencyType = CurrencyID.Premium;
	public int m_count = 1;

	// Inspector vars
	public UIWidget m_widget;
	public UIButton m_button;
	public Component_NGUI_DrawnObjectIcon m_drawnMainIcon;
	public Component_NGUI_DrawnObjectIcon m_drawnMainIconDuplicated; 
	public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
	public UILabel m_labelName;
	public UILabel m_labelLevel;
	public UILabel m_labelDesc;
	public UILabel m_labelCost;
	public UILabel m_rarityLabel;
	public UILabel m_victoryChestTimedUnlock;
	public UILabel m_labelVictoryChestCollected;
	public UILabel m_countLabel;
	public GameObject m_objCount;
	public UILabel m_dragonNameLabel;
	public UILabel m_labelFree;
	public UI2DSprite m_iconCheckMark;

	// star decorations
	public GameObject m_singleStarDecoration;
	public GameObject m_doubleStarDecoration;
	public GameObject m_tripleStarDecoration;
	public GameObject m_quadrupleStarDecoration;
	public GameObject m_fiveStarDecoration;
	public GameObject m_rays;

	// goal/daily quest needs
	public GameObject m_kalaNeeds;
	public GameObject m_goalNeeds;
	public GameObject m_lucky;

	// Public vars
	[HideInInspector] public DrawnObject m_drawnObjectInstance = null;
	[HideInInspector] public MatchObjectDefinition m_drawnObjectDef = null;
	public bool m_free = false;
	public bool m_selected = false;
	public bool m_victoryChestCollected = false;
	public bool m_isVictoryChest = false; // track if this is a victory chest so we can make victory chest-related analytics events

	// Methods
	public void Event_Pressed()
	{
		// The selected count changes only when selection succeeds. Every row's affordability is
		// then recomputed because the balance just changed.
		if ( m_selected ) { DeselectThisItem(); Component_NGUI_BringHomeMenu.UpdateNumSelected(-1); }
		else if ( TrySelectThisItem() ) { Component_NGUI_BringHomeMenu.UpdateNumSelected(1); }
		Component_NGUI_BringHomeMenu.UpdateAffordabilityOfAllItems();
	}

	private void OnDestroy()
	{
		// This prevents a NGUI null exception if tapping during the rock breaking vfx and then switching screens before the animation completes
		LeanTween.cancelAll(false);
	}

	private bool TrySelectThisItem()
	{
		int gemCost = m_drawnObjectDef.TakeHomeCost;
		// Free rows can be selected even when the player can't afford the cost.
		if ( Currencies.CanAfford(m_currencyType, gemCost) || m_free ) 
		{ 
			m_selected = true;
			m_iconCheckMark.gameObject.SetActive(true);
			if ( !m_free ) 
			{ 
				Currencies.Charge( m_currencyType, gemCost );
			}

			m_drawnMainIcon.Punch();
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_ButtonClick1, 1 ); 
			PlaySting();
			return true; 
		}

		if ( m_currencyType == CurrencyID.Premium ) { Currencies.ShowNotEnoughPremiumCurrency(); }
		else 
		{ 
			string name = (m_drawnObjectInstance != null) ? m_drawnObjectInstance.ToString() : m_drawnObjectDef.EnglishName;
			GuiManager.ErrorMessage("For some reason, this non-premium object was enabled in the Bring Home list when it was not affordable: " + name); 
		}
		return false;
	}

	private void PlaySting()
	{
		RarityID rareness = m_drawnObjectDef.Rarity.Rareness;

		if ( rareness == RarityID.Common ) { Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_SpendLow, 1 ); }
		if ( rareness == RarityID.Uncommon ) { Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_SpendMed, 1 ); }
		if ( rareness == RarityID.Rare ) { Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_SpendHigh, 1 ); }
		// Rarities not listed here, such as None, play no sting.
		if ( rareness == RarityID.Epic || rareness == RarityID.Legendary || rareness == RarityID.Mythical ) { Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_SpendEpic, 1 ); }
	}

	private void DeselectThisItem()
	{
		int gemCost = m_drawnObjectDef.TakeHomeCost;
		m_selected = false;
		m_iconCheckMark.gameObject.SetActive(false);
		// Credits the current TakeHomeCost, so it must still equal the amount charged on
		// selection.
		if ( !m_free ) { Currencies.Credit( m_currencyType, gemCost ); }
		Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_ButtonUnClick1, 1 ); 
	}

	// Autocollect victory chest. Doesn't cost anything
	public void AutoCollectVictoryChest()
	{
		// Add in the chest
		VictoryChestManager.AddNewChestToInventory(m_drawnObjectDef.PrefabName);

		m_drawnCurrencyIcon.gameObject.SetActive(false);
		m_labelCost.gameObject.SetActive(false);

		m_victoryChestCollected = true;

		// Hack it as the real icon instead... needed to show star and glowing particles so have to use the PF name
		DrawnObject.CreateIcon_ForNGUI(m_drawnObjectDef.PrefabName, m_drawnMainIconDuplicated, true);
		m_drawnMainIconDuplicated.gameObject.SetActive(true);

		Globals.RemoveAllParticleSystemsFrom(m_drawnMainIconDuplicated.gameObject);

		// Both tweens start after a 1 s delay. The move runs 0.5 s and ends at 1.5 s. The scale
		// runs 0.3 s and its completion fires at 1.3 s.
		LeanTween.value( 0, 1, 0.5f )
			.setOnUpdate((float value) => 
			{ 
				// Lerp towards the menu chest icon
				if ( m_drawnMainIcon != null && m_drawnMainIcon.gameObject != null ) 
				{ 
					// The start point is the duplicated icon's position, which doesn't move, so
					// the lerp runs from a fixed start to the chest.
					m_drawnMainIcon.gameObject.transform.position = Vector3.Lerp(m_drawnMainIconDuplicated.gameObject.transform.position, 
						Component_NGUI_VictoryChestsEntryButton.GetChestTransform().position, value); 
				} 
			})
			.setDelay(1.0f)
			.setEase(LeanTweenType.easeInOutQuad);

		LeanTween.scale( m_drawnMainIcon.gameObject, 0.2f * Vector3.one, 0.3f )
			.setDelay(1.0f)
			.setOnComplete(() => 
			{ 
				// Hide the main icon once it reaches the chest
				if ( m_drawnMainIcon != null && m_drawnMainIcon.gameObject != null ) 
				{ 
					m_drawnMainIcon.gameObject.SetActive(false);

					// Punch the Victory Chest entry button in NGUI_Cinematics when attaining chest
					Tween.PunchScale (Component_NGUI_VictoryChestsEntryButton.GetChestTransform ().gameObject, "Punch Chest", 1.5f, 0.25f);

					m_labelVictoryChestCollected.gameObject.SetActive(true);

					Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_VictoryChestHitsHUD, 1);
				}
			});
	}


	// Pass the MatchObjectDefinition in to show the lowest stage
	public void SetInfo( MatchObjectDefinition def, bool free, int count )
	{
		// With no instance, no monster name is shown.
		SetInfo(null, def, free, count);
	}
	// Pass the DrawnObject in to show the current stage
	public void SetInfo( DrawnObject obj, bool free, int count )
	{
		SetInfo(obj, obj.Definition, free, count);
	}

	public void SetInfo( DrawnObject obj, MatchObjectDefinition def, bool free, int count )
	{
		m_count = count;
		m_drawnObjectInstance = obj;
		m_drawnObjectDef = def;
		m_free = free;

		// Fill in labels
		m_labelName.text = m_drawnObjectDef.Name;
		m_labelName.color = m_drawnObjectDef.Rarity.TextColor;
		m_labelName.effectColor = m_drawnObjectDef.Rarity.TextShadowColor;
		SetRarityLabel(m_drawnObjectDef.Rarity);
		// Stars are only switched on here. Common and None rarities show none.
		if(m_drawnObjectDef.Rarity.Rareness == RarityID.Uncommon)
		{
			m_singleStarDecoration.SetActive(true);
		}
		else if(m_drawnObjectDef.Rarity.Rareness == RarityID.Rare)
		{
			m_doubleStarDecoration.SetActive(true);
		}
		else if(m_drawnObjectDef.Rarity.Rareness == RarityID.Epic)
		{
			m_tripleStarDecoration.SetActive(true);
		}
		else if(m_drawnObjectDef.Rarity.Rareness == RarityID.Legendary)
		{
			m_quadrupleStarDecoration.SetActive(true);
		}
		else if(m_drawnObjectDef.Rarity.Rareness == RarityID.Mythical)
		{
			m_fiveStarDecoration.SetActive(true);
		}

		m_labelLevel.text = (!m_drawnObjectDef.HasVisibleLevel) ? string.Empty : I2.Loc.ScriptLocalization.Script.ObjectLevelLabel + " " + m_drawnObjectDef.VisibleLevel;
		m_labelDesc.text = m_drawnObjectDef.DescriptionShort_Base;
		// "n0" adds group separators and drops decimals, e.g. 12345 shows as "12,345" in an
		// English culture.
		m_labelCost.text = string.Format("{0:n0}", m_drawnObjectDef.TakeHomeCost);

		m_countLabel.text = ("x " + m_count);
		// The count badge appears only for counts above 1, e.g. "x 3".
		m_objCount.SetActive(m_count > 1);

		// Create the icons
		DrawnObject.CreateIcon_ForNGUI(m_drawnObjectDef.PrefabName, m_drawnMainIcon);
		DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[ m_currencyType ], m_drawnCurrencyIcon, collider: false);

		// particle rays
		m_rays.SetActive(def.Rarity.Rareness >= RarityID.Rare);

		// goal / daily quest decorations
		m_kalaNeeds.SetActive(false);
		m_goalNeeds.SetActive(false);

		// Victory chest info
		SetVictoryChestInfo();

		// request from kala
		MatchObjectDefinition requestedDef = null;
		if ( Game.Instance.DailyQuestManager.HasQuest() )
		{
			requestedDef = Game.Instance.DailyQuestManager.GetRequestedItemDefinition();
		}

		// A daily quest match wins over the star goal badge. Goal badges are only checked below
		// Rare.
		if ( (requestedDef != null) && requestedDef.Equals( m_drawnObjectDef ) ) 
		{
			m_kalaNeeds.SetActive(true);
		}
		else if ( m_drawnObjectDef.Rarity.Rareness < RarityID.Rare ) // The levelData does not support more than 1 star goal overall (not per item) right now
		{
			LevelData sourceData = LevelDataManager.LevelData["Level_Home"];
			if(sourceData.ActiveStarGoals != null)
			{
				foreach(var goal in sourceData.ActiveStarGoals)
				{
					if(goal.PrefabName != null &&  goal.PrefabName.Equals(m_drawnObjectDef.PrefabName))
					{
						// Goals of type Create never show the badge.
						if(goal.GoalType != GameActionTypeID.Create)
						{
							m_goalNeeds.gameObject.SetActive(true);
						}
					}
				}
			}
		}

		// Free labels and stuff
		m_labelFree.gameObject.SetActive(m_free);

		// Show the monster name if this a monster, has a name, and is only 1 dragon
		if ( obj != null && obj.IsAMonster && obj.AsMonster.FirstName != string.Empty && m_count == 1 ) 
		{
			m_dragonNameLabel.gameObject.SetActive(true);
			m_dragonNameLabel.text = obj.AsMonster.FirstName;
		}
		else { m_dragonNameLabel.gameObject.SetActive(false); }

		// Update all the enabled/disabled visual aspects
		UpdateAffordability();
	}

	private void SetVictoryChestInfo()
	{
		// Not a victory chest
		m_labelVictoryChestCollected.gameObject.SetActive(false);
		// -1 marks a definition that is not a victory chest. Any other value goes on.
		if( m_drawnObjectDef.TimedUnlockSeconds == -1 ) { return; }

		m_isVictoryChest = true;

		// Remove all particle systems
		Globals.RemoveAllParticleSystemsFrom( m_drawnMainIcon.gameObject );

		GetComponent<UIButton>().defaultColor = Color.white;

		// Force victory chest collection into inventory if there's space and then close the menu
		if ( VictoryChestManager.IsThereFreeSpace() )
		{ 
			// Removes the button's click handlers before the chest is collected for free.
			m_button.onClick.Clear();
			AutoCollectVictoryChest(); 
		}

		// Handle custom labels manually for victory chests
		bool isTimedVictoryChest = (m_drawnObjectDef.TimedUnlockSeconds != -1);
		m_rarityLabel.gameObject.SetActive(!isTimedVictoryChest);
		m_victoryChestTimedUnlock.gameObject.SetActive(isTimedVictoryChest);

		if ( isTimedVictoryChest ) 
		{
			TimeSpan time = TimeSpan.FromSeconds(m_drawnObjectDef.TimedUnlockSeconds);
			m_victoryChestTimedUnlock.text = VictoryChestManager.FormatHours( time );

			// 43200 s is 12 hours. Chests that unlock in 12 hours or more show the lucky marker.
			if (m_drawnObjectDef.TimedUnlockSeconds >= 43200f)
			{
				m_lucky.SetActive(true);
			}

			if ( !VictoryChestManager.IsThereFreeSpace() )
			{
				// Override default NGUI gem label
				if ( m_drawnObjectDef.OnTapGemCost != 0 ) 
				{
					m_labelCost.text = string.Format("{0:n0}", m_drawnObjectDef.OnTapGemCost);
					// This writes to the definition itself, so every later reader of TakeHomeCost
					// gets the on-tap gem cost.
					m_drawnObjectDef.TakeHomeCost = m_drawnObjectDef.OnTapGemCost;
				}
			}
			else
			{
				// With free space the chest was auto-collected, so no cost is shown.
				m_labelCost.gameObject.SetActive(false);
			}
		}
	}



	private void SetRarityLabel(Rarity rarity)
	{
		if ( rarity.Rareness == RarityID.None ) 
		{ 
			m_rarityLabel.gameObject.SetActive(false); 
			return; 
		}
		// Kill the white particles
		if ( rarity.Rareness == RarityID.Common || rarity.Rareness == RarityID.Uncommon ) 
		{
			// Common and Uncommon labels lose their tween component.
			Component_GameObjBaseAnimTween component = m_rarityLabel.gameObject.GetComponent<Component_GameObjBaseAnimTween>();
			if ( component ) { GameObject.Destroy(component); }
		}

		// Adds one '!' per Rareness value above 2, e.g. a value of 5 adds "!!!".
		m_rarityLabel.text = rarity.Name + Globals.GetRepeatedCharacterString( '!', (int)rarity.Rareness - 2 );
		m_rarityLabel.color = rarity.TextColor;
		m_rarityLabel.effectColor = rarity.TextShadowColor;
	}

	public void UpdateAffordability()
	{
		// Premium items stay tappable while purchases can be made
		if ( m_currencyType == CurrencyID.Premium && Game.CanMakePurchase()) { return; }

		if ( m_free || Currencies.CanAfford(m_currencyType, m_drawnObjectDef.TakeHomeCost) ) 
		{
			// The button and colour change only when the enabled state actually flips.
			if ( m_button.isEnabled == false ) 
			{ 
				// Live
				m_button.isEnabled = true; 
				m_labelCost.color = Currencies.Color_CurrencyText;
			}
		}
		else if ( m_button.isEnabled == true ) 
		{
			// Disable
			m_button.isEnabled = false; 
			m_labelCost.color = Currencies.Color_CurrencyTextUnaffordable;
		}
	}
}
