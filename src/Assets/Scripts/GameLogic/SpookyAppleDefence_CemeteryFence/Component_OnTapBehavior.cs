/*
 * Turns a tap on a drawn board object into its configured effects. Tap runs one sequence: drop
 * loot (bundled into loot orbs or placed item by item), play audio and particles, invoke the
 * definition's custom tap function, then record the action and check whether the object has run
 * out of taps. The public CustomCall_ methods take no arguments and cover special objects such as
 * currencies, chests, bundles, eggs and fog areas. The loot helpers share m_lootLeftToDrop and
 * m_tapBehaviorSuccess, so a failed drop carries its unfinished count into the next tap. A jeweled
 * egg tap and its flight-arrival callback share _actionSuccess.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;
using System;
using BrataRen.MergeDragons.UI;
using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;

/// <summary>
/// Needs a DrawnObject on the same GameObject; Awake reads it and its tap behavior definition, and
/// every other method relies on both.
/// </summary>
public class Component_OnTapBehavior : MonoBehaviour 
{
	/// <summary>
	/// Size of each loot orb; each orb draws its item count from this range, then clamps it to the
	/// items still owed.
	/// </summary>
	private RangeI m_lootOrbCapacity = new RangeI(1, 5);

	/// <summary>
	/// Starts true and persists between taps. When a direct drop finds no space it becomes false,
	/// and the next Tap keeps the leftover m_lootLeftToDrop instead of rolling a new count.
	/// </summary>
	private bool m_tapBehaviorSuccess = true;

	private DrawnObject m_owner;

	private OnTapBehaviorDefinition m_behavior;

	/// <summary>
	/// Items still owed by the current tap. The drop loops count it down, and it can be replaced by
	/// the custom loot bundle's size.
	/// </summary>
	private int m_lootLeftToDrop;	

	/// <summary>
	/// Written by CustomCall_JeweledEggTapped and read later by OnJeweledEggReachedUI when the
	/// flight ends. It holds the result of the most recent egg bank attempt.
	/// </summary>
	private bool _actionSuccess;

	private void Awake()
	{
		this.m_owner = base.GetComponent<DrawnObject>();
		// Cached once, so later changes to the definition's TapBehavior are not seen by this
		// component.
		this.m_behavior = this.m_owner.Definition.TapBehavior;
	}
	
	public void Tap()
	{
		// In the score puzzle event area, only the object whose prefab name matches the generator
		// reacts. Every other object returns here before any loot, sound or tap bookkeeping.
		if(Game.InAnEventArea_Type2_ScorePuzzle && m_owner.Definition.PrefabName != "ScorePuzzle_Generator")
		{
			return;
		}

		// A new count is rolled only after a fully successful previous tap. For example, if the
		// last tap owed 4 and placed 1 before running out of space, this tap resumes with the
		// remaining 3.
		if(m_behavior.CreateOnTap != null && m_tapBehaviorSuccess)
		{
			m_lootLeftToDrop = m_behavior.CreationCount_Range.Random();
		}

		// Reset before dropping so that only this tap's drop loop can mark it false. Only the
		// direct-drop path ever does.
		m_tapBehaviorSuccess = true;	// assume until proven otherwise

		// Handle object CreateOnTap
		if (m_behavior.CreateOnTap != null)
		{
			if (m_behavior.UseLootOrb)
			{
				this.DropLoot_UseLootOrbs();
			}
			else
			{
				this.DropLoot_NotInOrbs();
			}
		}

		// An audio clip set on the object instance takes precedence over the definition's clip; at
		// most one of the two plays.
		if (this.m_owner.OnTapAudioOverride != null)
		{
			Singleton<AudioManager>.Instance.PlayAt(this.m_owner.OnTapAudioOverride, this.m_owner.transform.position, 1f);
		}
		else if (this.m_behavior.AudioClip != null)
		{
			Singleton<AudioManager>.Instance.PlayAt(this.m_behavior.AudioClip, this.m_owner.transform.position, 1f);
		}

		// Particle Effects
		if (this.m_behavior.OnTapParticles != null)
		{
			Globals.CreateFromPrefabAt(m_behavior.OnTapParticles, m_owner.transform.position);
		}

		// Event Function
		if (this.m_behavior.Event_CustomTapFunction != null)
		{
			// Runs even when the drop failed. It passes this component and an empty argument
			// array.
			this.m_behavior.Event_CustomTapFunction.Invoke(this, new object[0]);
		}


		// The action, jitter, tap counter refresh and analytics apply only when every drop
		// succeeded. A refunded tap therefore counts as no activation.
		if (m_tapBehaviorSuccess)
		{
			GameActionHandler.RegisterAction(GameActionTypeID.Activate, this.m_owner, 1);
			// The jitter plays only while taps remain; the last tap goes to
			// CheckForDoneWithAllTaps instead.
			if (m_owner.m_tapsLeft > 0)
			{
				ObjectAnim.PlayTapBehaviorJitter(this.m_owner);
			}

			//update hud (currently only for successful tap with no error that changed the hud by reducing taps)
			if (m_owner.m_tapVisualizer)
			{
				m_owner.m_tapVisualizer.TapAmountChanged();
			}

			//analytics
			if(this.m_owner.Definition.Rarity.Rareness != RarityID.Common)
			{
				// Use analytics are sent only for objects whose rarity is not Common.
				GGAnalyticsHelper.SendUseEvent(Game.Instance.CurrentLevel.ID, this.m_owner.Definition, m_owner.GUID, Game.InAHomeArea);
			}
		}


		// Runs whatever the outcome, but a refunded tap has already restored m_tapsLeft, so a
		// failed last tap does not retire the component.
		CheckForDoneWithAllTaps();
	}

	/// <summary>
	/// Packs the owed items into orbs and drops each orb toward a free cell. Bonus loot is added to
	/// the bundle of the last orb made. A custom loot bundle with items overrides the count and is
	/// put into a single orb whole.
	/// </summary>
	private void DropLoot_UseLootOrbs()
	{
		SetDropCountToItemsLeftInCustomLootBundleIfAvailable();

		DrawnObject orb = null;

		// Example with 7 owed: the orb range draws 5, leaving 2; the next draw of 4 is clamped to
		// 2. The result is two orbs, holding 5 and 2.
		while (this.m_lootLeftToDrop > 0)
		{
			int lootCount = this.m_lootOrbCapacity.Random();
			if (lootCount > this.m_lootLeftToDrop)
			{
				lootCount = this.m_lootLeftToDrop;
			}

			// When the owner carries custom loot, the whole bundle goes into one orb and the count
			// is zeroed. The subtraction below then drives it to zero minus lootCount, which ends
			// the loop.
			if (this.m_owner.CustomLootBundle != null && this.m_owner.CustomLootBundle.HasLoot)
			{
				orb = LootOrb.Create(this.m_owner.CustomLootBundle);
				this.m_lootLeftToDrop = 0;
			}
			else
			{
				orb = LootOrb.Create(m_behavior.CreateOnTap, lootCount);
			}			

			orb.SetRootPosition(this.m_owner.X, this.m_owner.Y, this.m_owner.Z);
			
			Globals.SwoopDropToFreeMetaCell(orb);

			this.m_lootLeftToDrop -= lootCount;
		}

		// Handle object BonusLoot	(+loot when orbs are busted)

		if (this.m_behavior.BonusLoot != null && orb != null)
		{
			// All three bonus blocks add to the last orb created only, and are skipped when no orb
			// was made (zero owed). An orb without a custom bundle produces an error message
			// instead.
			if (!orb.HasCustomLoot)
			{
				GuiManager.ErrorMessage("Expected loot orb to have custom loot bundle, but it didn't.");
			}
			else
			{
				orb.CustomLootBundle.AddLoot(this.m_behavior.BonusLoot, this.m_behavior.BonusLootCount_Range.Random());
			}
		}

		//bonus loot 2
		if (this.m_behavior.BonusLoot_2 != null && orb != null && Globals.Chance(this.m_behavior.BonusLoot_2_Chance))
		{
			if (!orb.HasCustomLoot)
			{
				GuiManager.ErrorMessage("Expected loot orb to have custom loot bundle, but it didn't.");
			}
			else
			{
				orb.CustomLootBundle.AddLoot(this.m_behavior.BonusLoot_2, this.m_behavior.BonusLoot_2_CountRange.Random());

			}
		}

		// allows to add a bunch of items at once
		if (this.m_behavior.BonusLootList != null && orb != null)
		{
			if (!orb.HasCustomLoot)
			{
				GuiManager.ErrorMessage("Expected loot orb to have custom loot bundle, but it didn't.");
			}
			else
			{
				orb.CustomLootBundle.AddLoot(this.m_behavior.BonusLootList);
			}
		}

		// The flash runs even when no orb was produced.
		Flasher.FlashWhite(this.m_owner);
	}
	
	/// <summary>
	/// A custom loot bundle with items overrides any rolled count, so the drop loops empty exactly
	/// that bundle. An empty or missing bundle leaves the count as it was.
	/// </summary>
	private void SetDropCountToItemsLeftInCustomLootBundleIfAvailable()
	{
		var ownerBundle = m_owner.CustomLootBundle;
		if (ownerBundle != null && ownerBundle.HasLoot)
		{
			this.m_lootLeftToDrop = ownerBundle.Count;
		}		
	}

	private void TryAttachDropParticlesTo(DrawnObject droppedItem)
	{
		// Returns silently if either object or its definition or categories is missing, so callers
		// can pass any drop result.
		if (m_owner == null || m_owner.Definition == null || droppedItem == null || droppedItem.Definition == null
			|| m_owner.Definition.Categories == null || droppedItem.Definition.Categories == null)
			return;

		// are we dealing with a dragon chest
		if (m_owner.Definition.HasCategory(CategoryID.TreasureChests) || m_owner.Definition.HasCategory(CategoryID.LootOrbs))
		{
			// do we have eggs, nests or dragons in our chests?
			if (droppedItem.Definition.HasCategory(CategoryID.Eggs) || droppedItem.Definition.HasCategory(CategoryID.Nests) || droppedItem.Definition.HasCategory(CategoryID.Dragons))
			{
				// The impact particles are attached only when a chest or loot orb releases an egg,
				// nest or dragon, for 1.5 seconds.
				var particles = PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"); 
				droppedItem.AttachParticles(particles, 1.5f);
			}
		}
	}

	/// <summary>
	/// Drops owed items one at a time, each positioned and swooped to the board. Bonus loot follows
	/// only if every drop succeeded. The names of all items produced are collected for the level
	/// reward analytics.
	/// </summary>
	private void DropLoot_NotInOrbs()
	{
		SetDropCountToItemsLeftInCustomLootBundleIfAvailable();

		var itemsLeftToDrop = new List<string>();
		while (m_lootLeftToDrop > 0)
		{
			// The source is the definition's CreateOnTap while the owner has no custom loot,
			// otherwise the owner's bundle. The CreateOnTap branch assumes it is non-null, which
			// Tap checks before calling.
			var dropedchest = m_owner.CustomLootBundle == null || !m_owner.CustomLootBundle.HasLoot ?
				m_behavior.CreateOnTap.TryDrop_CheckFreeCells(m_owner) : m_owner.CustomLootBundle.TryDrop_CheckFreeCells();

			// A null result marks the tap as failed, cancels the selection and gives the tap back.
			// The loop stops with m_lootLeftToDrop still holding the unplaced count for the next
			// tap.
			if (dropedchest == null)
			{
				m_tapBehaviorSuccess = false;

				m_owner.Deselect();

				RefundATap();
				break;
			}

			TryAttachDropParticlesTo(dropedchest);

			Flasher.FlashWhite(this.m_owner);

			PositionTapSpawn(dropedchest);

			// The list is named itemsLeftToDrop but holds the prefab names of items already
			// dropped.
			itemsLeftToDrop.Add(dropedchest.Definition.PrefabName);

			m_lootLeftToDrop--;
		}

		// Handle object BonusLoot	(+loot when orbs are busted)
		if (m_tapBehaviorSuccess && m_behavior.BonusLoot != null)
		{
			// Bonus items are created at the owner's 2D position and swooped to a free cell
			// directly. Their placement does not go through the null check used in the loop above.
			int count = m_behavior.BonusLootCount_Range.Random();
			for (int i = 0; i < count; i++)
			{
				DrawnObject item = DrawnObject.CreateAtPointAndSwoopToFreeCell(m_behavior.BonusLoot.DropPrefab(), m_owner.Position2D);
				itemsLeftToDrop.Add(item.Definition.PrefabName);
				TryAttachDropParticlesTo(item);
			}
		}

		//bonus loot 2
		if (m_tapBehaviorSuccess && this.m_behavior.BonusLoot_2 != null && Globals.Chance(this.m_behavior.BonusLoot_2_Chance))
		{
			int m_2_Count = m_behavior.BonusLoot_2_CountRange.Random();

			for (int i = 0; i < m_2_Count; i++)
			{
				DrawnObject item = DrawnObject.CreateAtPointAndSwoopToFreeCell(m_behavior.BonusLoot_2.DropPrefab(), m_owner.Position2D);
				itemsLeftToDrop.Add(item.Definition.PrefabName);
				TryAttachDropParticlesTo(item);
			}
		}

		// Every entry of the bonus list spawns its full Count, with no random draw.
		if (m_tapBehaviorSuccess && this.m_behavior.BonusLootList != null)
		{
			foreach (var itemPair in this.m_behavior.BonusLootList.Items)
			{
				for (int i = 0; i < itemPair.Count; i++)
				{
					DrawnObject item = DrawnObject.CreateAtPointAndSwoopToFreeCell(itemPair.ItemID, m_owner.Position2D);
					itemsLeftToDrop.Add(item.Definition.PrefabName);
					TryAttachDropParticlesTo(item);
				}
			}
		}

		//send analytics event for level reward claim
		if(m_owner.CustomLootBundle != null && m_owner.CustomLootBundle.IsLevelReward && itemsLeftToDrop.Count > 0)
		{
			// Sent only for level reward bundles that actually produced items, as one
			// comma-separated string of prefab names.
			GGAnalyticsHelper.SendRewardClaimEvent(String.Join(",", itemsLeftToDrop.ToArray()), "claimed");			
		}
	}

	private void PositionTapSpawn(DrawnObject objSpawnedFromTap)
	{
		// Objects flagged SpawnAtSpawnersRoot start at the owner's logical X/Y; others start at
		// its drawn X/Y. Both use the owner's Z.
		if(objSpawnedFromTap.Definition.SpawnAtSpawnersRoot)//spawner root centered
		{
			objSpawnedFromTap.SetRootPosition(this.m_owner.X, this.m_owner.Y, this.m_owner.Z);			
		}
		else//position at dragon root being hit
		{
			objSpawnedFromTap.SetRootPosition(this.m_owner.DrawnX, this.m_owner.DrawnY, this.m_owner.Z);
		}
	
		Globals.SwoopDropToFreeMetaCell(objSpawnedFromTap);
	}

	/// <summary>
	/// Called when a drop found no space. For objects with finite taps it shows the
	/// not-enough-space text and tip, adds the tap back and refreshes the counter and shrink scale.
	/// Infinite-tap objects get none of this, not even the message.
	/// </summary>
	private void RefundATap()
	{
		if (!this.m_owner.Definition.InfiniteTaps)
		{
			FloatingText.CreateInfoText(I2.Loc.ScriptLocalization.Script.Info_NotEnoughSpace, InfoTextColorID.Red, this.m_owner);
			TomeTip.ShowGameTip(GameTipTypeID.Tip_LandFull);
			
			//refund the tap
			m_owner.m_tapsLeft++;
			
			if (m_owner.m_tapVisualizer != null)
			{
				m_owner.m_tapVisualizer.TapAmountChanged();
			}
			
			// reset the shrink scale
			m_owner.RefreshShrinkScaleFromTapOrHarvest();
		}
	}

	/// <summary>
	/// Only finite-tap objects with no taps left qualify. DieOnTap objects are also put into their
	/// dying state. Either way this component is destroyed, not the GameObject, so the object stops
	/// answering taps here.
	/// </summary>
	private void CheckForDoneWithAllTaps()
	{
		// Done with all taps  (unless exhausted, shrink first, then get tossed out...)
		if (this.m_owner.m_tapsLeft <= 0 && !this.m_owner.Definition.InfiniteTaps)
		{
			// Post-shrink out
			if (m_behavior.DieOnTap)
			{
				this.m_owner.TrySetToSetToDying(DeathReasonID.Tapped);
			}

			// No longer taps
			GameObject.Destroy(this);
		}
	}
	
	public void CustomCall_NeighborHealerActivate()
	{
		// Passes the owner to the shared neighbor healer tap handler.
		CustomCalls.NeighborHealerActivate_Tapped(this.m_owner);
	}
	
	public void CustomCall_MonsterHomeTapped()
	{
		// Objects without a Home ignore the tap.
		if (m_owner.Home != null)
		{
			m_owner.Home.Tapped();
		}
	}
	
	public void CustomCall_OnTapKalaShip()
	{
		Game.Instance.DailyQuestManager.OnTap();//this might attach information text to the drawn object.
	}

	/// <summary>
	/// When emblem storage is full, the object stays on the board and only feedback is shown. The
	/// spend banner appears only in a home area. Otherwise the emblem component is notified and the
	/// object flies to the coin bar, showing its Strength as a whole number.
	/// </summary>
	public void CustomCall_EmblemTapped()
	{
		if(Currencies.IsFull(CurrencyID.Emblems))
		{
			FloatingText.CreateInfoText(I2.Loc.ScriptLocalization.Script.Storage_CoinsFull, InfoTextColorID.Red, this.m_owner);

			if(Game.InAHomeArea)
			{
				Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.Show();
			}

			//TomeTip
			TomeTip.ShowGameTip(GameTipTypeID.Tip_CoinsFull);
			return;
		}

		this.GetComponent<Component_MagicEmblem>().Event_EmblemHitUI();
		
		m_owner.Deselect();

		this.m_owner.TryFlyToUIAtScreenLocation(Singleton<InLevel_UIEventHandler>.Instance.Bar_Coins.m_iconSprite.gameObject);

		Flasher.FlashWhite(this.m_owner);

		FloatingText.CreateCurrencyFloatingText("+$" + (int)this.m_owner.Strength, CurrencyID.Emblems, this.transform.position, this.m_owner.Definition.ItemLevel);
	}
	
	/// <summary>
	/// Unlike CustomCall_EmblemTapped, this credits exactly one emblem itself, after the same
	/// storage-full check and feedback.
	/// </summary>
	private void AwardSingleCoin()
	{
		if(Currencies.IsFull(CurrencyID.Emblems))
		{
			FloatingText.CreateInfoText(I2.Loc.ScriptLocalization.Script.Storage_CoinsFull, InfoTextColorID.Red, this.m_owner);

			if(Game.InAHomeArea)
			{
				Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.Show();
			}

			//TomeTip
			TomeTip.ShowGameTip(GameTipTypeID.Tip_CoinsFull);
			return;
		}

		Currencies.Credit(CurrencyID.Emblems, 1, EnumEconEarnType.COLLECT);

		m_owner.Deselect();

		this.m_owner.TryFlyToUIAtScreenLocation(Singleton<InLevel_UIEventHandler>.Instance.Bar_Coins.m_iconSprite.gameObject);

		Flasher.FlashWhite(this.m_owner);

		FloatingText.CreateCurrencyFloatingText("+$" + 1, CurrencyID.Emblems, this.transform.position, this.m_owner.Definition.ItemLevel);
	}
	
	/// <summary>
	/// In a home area the tap is worth one emblem. Elsewhere it credits Strength to the current
	/// event and animates the event bar. Nothing happens when there is no event save data.
	/// </summary>
	public void CustomCall_EventCurrencyTapped()
	{
		if(Game.InAHomeArea)
		{
			AwardSingleCoin();
		}
		else
		{
			var eventSave = GGEventManager.GetEventSaveDataForCurrentEvent();
			if(eventSave == null)
			{
				return;
			}

			// Progress is captured before crediting, so the bar animates from the old value to old
			// plus Strength. For example, 40 with Strength 10 animates from GetEventProgress(40)
			// to GetEventProgress(50).
			var baseProgress = eventSave.m_eventProgress;
			GGEventManager.RecieveEventCurrency((int)this.m_owner.Strength, default(Vector2));			
			m_owner.Deselect();

			Flasher.FlashWhite(m_owner);
			FloatingText.CreateCurrencyFloatingText("+" + (int)this.m_owner.Strength, CurrencyID.Emblems, this.transform.position, this.m_owner.Definition.ItemLevel);

			// Without an event bar the currency is already credited, but the object is not flown
			// or put into its dying state here.
			if (!Component_NGUI_EventBar.Exists)
			{
				return;
			}

			this.m_owner.TryFlyToUIAtScreenLocation(Component_NGUI_EventBar.Instance.gameObject, () =>
			{
				// The Unity object check skips the dying call if the owner was destroyed during
				// the flight.
				if(m_owner) m_owner.TrySetToSetToDying(DeathReasonID.ReachedTarget, true);

				if (Component_NGUI_EventBar.Exists)
				{
					var currentEvent = GGEventManager.GetCurrentEvent();
					if(currentEvent != null)
					{
						Component_NGUI_EventBar.Instance.AnimateIncrease(
								currentEvent.GetEventProgress(baseProgress),
								currentEvent.GetEventProgress(baseProgress + (int)this.m_owner.Strength),
								currentEvent.GetRewardTiers());
					}
				}
			});
		}
	}

	/// <summary>
	/// Spawns the claimed daily chest, plus any egg bank items when that feature is active. A null
	/// claim spawns nothing, and egg bank items then never spawn either.
	/// </summary>
	public void CustomCall_OnDailyChestPlinthTapped()
	{
		String chestPrefabName = GGDailyChestsManager.TryClaimChest();

		var itemPrefabNames = new List<String>();
		if (chestPrefabName != null)
		{
			itemPrefabNames.Add(chestPrefabName);
		}

		// Spawn Daily Chest
		if (chestPrefabName != null && GGEggBankManager.IsFeatureActive())
		{
			var eggBankItems = GGEggBankItemDropManager.TrySpawnEggBankItems(GGEggBankItemDropEvent.DailyChest);
			itemPrefabNames.AddRange(eggBankItems);
		}

		foreach(var itemPrefabName in itemPrefabNames)
		{ 
			// An item counts as the chest reward when its prefab name equals the claimed chest's
			// name. It gets impact particles, a floating name, the gacha sound and camera follow;
			// every other item gets the jeweled egg sound and egg bank tip.
			var isFirstIterrationReward = itemPrefabName == chestPrefabName;
			var item = DrawnObject.CreateAtPointAndSwoopToFreeCell(itemPrefabName, this.m_owner.DrawnCenter, null, isFirstIterrationReward ? PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact") : null, isFirstIterrationReward, -0.5f);
			if (isFirstIterrationReward)
			{
				// Create Text For Chests "+1 Chest!"
				FloatingText.CreateInfoText("+" + item.Definition.Name + "!", InfoTextColorID.Green, item, true, true, true, true, TextAppearLocationID.Above);
				
				// Play Audio For Chests
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_GachaHit);
				
				// Lock Camera To Chest
				CameraManager.Instance.SetFollowTarget(item, true);
			}
			else
			{
				// Play Jeweled Egg On Collect SFX
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.JeweledEggAppears);
				
				// Dialog?
				TomeTip.ShowGameTip(GameTipTypeID.Tip_EggBank);
			}
		}
	}
	
	/// <summary>
	/// Same shape as the emblem tap, but the spend banner is shown regardless of area, and a
	/// stone-collected tip follows a successful collection.
	/// </summary>
	public void CustomCall_StoneTapped()
	{
		if(Currencies.IsFull(CurrencyID.Stone))
		{
			FloatingText.CreateInfoText(I2.Loc.ScriptLocalization.Script.Storage_StoneFull, InfoTextColorID.Red, this.m_owner);
			Singleton<InLevel_UIEventHandler>.Instance.Obj_BuildButtonSpendBannerTransitioner.Show();
			
			//TomeTip
			TomeTip.ShowGameTip(GameTipTypeID.Tip_StoneFull);
			return;
		}
		
		this.GetComponent<Component_Stone>().Event_StoneHitUI();
		m_owner.Deselect();
		this.m_owner.TryFlyToUIAtScreenLocation(Singleton<InLevel_UIEventHandler>.Instance.Bar_Stone.m_iconSprite.gameObject);
		Flasher.FlashWhite(this.m_owner);
		FloatingText.CreateCurrencyFloatingText("+" + (int)this.m_owner.Strength, CurrencyID.Stone, this.transform.position, this.m_owner.Definition.ItemLevel);
		TomeTip.ShowGameTip(GameTipTypeID.Tip_StoneCollected);
	}
	
	/// <summary>
	/// Unlike emblems and stone, premium currency, points and energy do not check storage before
	/// flying to the UI.
	/// </summary>
	public void CustomCall_PremiumTapped()
	{
		this.GetComponent<Component_PremiumCurrency>().Event_PremiumCurrencyHitUI();
		m_owner.Deselect();
		this.m_owner.TryFlyToUIAtScreenLocation(Singleton<InLevel_UIEventHandler>.Instance.Bar_Premium.m_iconSprite.gameObject);
		Flasher.FlashWhite(this.m_owner);
		FloatingText.CreateCurrencyFloatingText("+" + (int)this.m_owner.Strength + "!", CurrencyID.Premium, this.transform.position, this.m_owner.Definition.ItemLevel);
	}

	public void CustomCall_PointsTapped()
	{
		this.GetComponent<Component_PointsObject>().Event_PointsHitUI();
		m_owner.Deselect();
		this.m_owner.TryFlyToUIAtScreenLocation(Singleton<InLevel_UIEventHandler>.Instance.ScorePointsFlyTarget.gameObject);
		Flasher.FlashWhite(this.m_owner);
		// Always uses the first prefab from the floating text manager's points prefabs.
		FloatingText.CreateBonusPointsText("+" + this.m_owner.Strength, (int)this.m_owner.Strength, Singleton<FloatingTextManager>.Instance.PointsAmountPrefabs[0], transform.position, this.m_owner.Definition.ItemLevel);
	}

	public void CustomCall_EnergyTapped()
	{
		this.GetComponent<Component_Energy>().Event_EnergyHitUI();
		m_owner.Deselect();
		this.m_owner.TryFlyToUIAtScreenLocation(Singleton<InLevel_UIEventHandler>.Instance.Bar_Energy.m_iconSprite.gameObject);
		Flasher.FlashWhite(this.m_owner);
		FloatingText.CreateCurrencyFloatingText("+" + this.m_owner.Strength, CurrencyID.Energy, this.transform.position, this.m_owner.Definition.ItemLevel);
	}

	public void CustomCall_TomeTipTapped()
	{
		this.GetComponent<Component_TomeTipObj>().DrawnObjectTapped();
	}

	public void CustomCall_FogAreaTapped_CloudDungeon()
	{
		Singleton<InLevel_UIEventHandler>.Instance.CloudDungeon_LockInfoPanel_Transitioner.Show();
	}

	public void CustomCall_KeyTapped_CloudDungeon()
	{
		this.GetComponent<Component_KeyIndicator>().ShowInfoPopup();
	}

	public void CustomCall_FogAreaTapped()
	{		
		 this.GetComponent<Component_FogArea>().Tapped();
	}

	/// <summary>
	/// The nest receives the current tap count, which the comment ties to the tap sound.
	/// </summary>
	public void CustomCall_EggNestTapped()
	{
		// Cool Tap Sound Determined By Nest Level
        m_owner.GetComponent<Component_Nest>().Tapped(m_owner.m_tapsLeft);

        // Flash
        Flasher.FlashWhite(this.m_owner);
	}

	/// <summary>
	/// Fills an empty owner bundle from the gold chest starter pack bundle. It drops directly
	/// first, then sends anything still in the bundle, for example items that found no free cell,
	/// to a loot orb. Afterwards it sets the starter pack flag and timer, and the owner is
	/// destroyed in every case.
	/// </summary>
	public void CustomCall_StarterPackGoldChestOpen()
	{
		Debug.Log("CustomCall_StarterPackGoldChestOpen---------------------------------------- 0001 ");

		if(!m_owner.CustomLootBundle.HasLoot)
		{
			BrataRen.MergeDragons.GGServices.GetBundleService().CreateLootContentsFromBundle(BrataRen.MergeDragons.GGServices.GetBundleService().GetBundle(MDConsts.BUNDLE__STARTER_PACK_GOLDCHEST__ID), m_owner);
		}

		if(m_owner.CustomLootBundle.HasLoot )
		{
			SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
			DropLoot_NotInOrbs();

			// The count is refreshed only if the bundle still has loot. Otherwise the orb step
			// works from the count left by the direct drop loop.
			SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
			DropLoot_UseLootOrbs();

			BrataRen.MergeDragons.GGServices.GetDB().SetInt("starter_pack_bundle", 1);
			BrataRen.MergeDragons.GGServices.GetBundleService().StartBundleTimer("starter_pack_bundle", true);
		}
		
		m_owner.DestroyDrawnObject();

		GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "starterPackClicked", PremiumCurrencyPackDefinition.GetStarterPackDefinition(), "camp");
	}
	
	public void CustomCall_OnTapAlarmBonus()
	{
		var alarmBonus = m_owner.GetComponent<Component_AlarmBonus>();
		
		if (alarmBonus != null)
		{
			Singleton<InLevel_UIEventHandler>.Instance.ShowTimedBonusObjectOffer(alarmBonus.alarmClock, alarmBonus.GetTimeRemaining());
		}
	}
	
	public void CustomCall_StarterPackDialogOpen()
	{
		OpenDialogForTimedBundleOrStarterPack("starter_pack_bundle", ShopSaveManager.DidPurchaseStarterPack);
	}
	
	public void CustomCall_TimedBundleDialogOpen()
	{
		Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> CustomCall_BundlePurchaseDialogOpen : " + m_owner.Definition.PrefabName + " -- " + m_owner.CustomLootBundle.HasLoot);

		// The bundle id is the prefab name in lower case, which is also the key passed to the
		// purchase check and the timer lookup.
		var bundleId = m_owner.Definition.PrefabName.ToLower();
		OpenDialogForTimedBundleOrStarterPack(bundleId, ShopSaveManager.HasPurchasedTimedBundleChest(bundleId));
	}
	
	/// <summary>
	/// Three outcomes. Unpurchased with a live timer: show the offer and send click analytics.
	/// Unpurchased with no timer or an expired one: replace the owner's loot with the ITEM entries
	/// of the expired bundle, drop it in an orb and remove the owner. Purchased: drop the bundle's
	/// loot, credit its currencies and remove the owner.
	/// </summary>
	void OpenDialogForTimedBundleOrStarterPack(string bundleId, bool wasBundlePurchased)
	{
		Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> CustomCall_BundlePurchaseDialogOpen : " + m_owner.Definition.PrefabName + " -- " + m_owner.CustomLootBundle.HasLoot);
		
		var bundle = BrataRen.MergeDragons.GGServices.GetBundleService().GetBundle(bundleId);
		
		if(!wasBundlePurchased)
		{
			var timer = BrataRen.MergeDragons.GGServices.GetTimerService().GetTimer(bundleId);
			// A missing timer is handled like an expired one and falls to the else branch.
			if(timer != null && timer.Status != EnumTimerStatus.EXPIRED)
			{ 
				Singleton<InLevel_UIEventHandler>.Instance.ShowTimedBundle(bundle);
				
				// Only the starter pack id sends the store funnel events; every other id sends a
				// single timed bundle event keyed by the bundle id.
				if(bundleId.Equals("starter_pack_bundle"))
				{
					GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", 
					                                          "itemClicked", 
					                                          PremiumCurrencyPackDefinition.GetStarterPackDefinition(), 
					                                          "camp");			
					
					GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", 
					                                          "storeOpen", 
					                                          PremiumCurrencyPackDefinition.GetStarterPackDefinition(), 
					                                          "camp");			
					
					GGAnalyticsHelper.SendTimedBundleEvent("starter_pack",
					                                       "click", 
					                                       "starter_pack",
					                                       timer.RemainingTime);
				}
				else
				{
					GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle",
					                                       "click", 
					                                       bundleId,
					                                       timer.RemainingTime);
				}
				
			}
			else
			{
				// Clearing first means the dropped orb holds only the expired bundle items, with
				// none of the owner's previous loot.
				m_owner.CustomLootBundle.Clear();
				
				var starterPackItemBundle = BrataRen.MergeDragons.GGServices.GetBundleService().GetBundle(("starter_pack_expired_bundle"));
				if (starterPackItemBundle != null && starterPackItemBundle.BundleItems != null && starterPackItemBundle.BundleItems.Count > 0)
				{
					for (int bundleIndex = 0; bundleIndex < starterPackItemBundle.BundleItems.Count; bundleIndex++)
					{
						// Entries of any type other than ITEM are skipped here, so currencies from
						// this bundle are not granted.
						if (starterPackItemBundle.BundleItems[bundleIndex].Type == BundleItemType.ITEM)
						{
							m_owner.CustomLootBundle.AddLoot(starterPackItemBundle.BundleItems[bundleIndex].BundleItemID);
						}
					}
				}
				
				SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
				DropLoot_UseLootOrbs();
				
				m_owner.DestroyDrawnObject();
			}
		}
		else
		{
			BrataRen.MergeDragons.GGServices.GetBundleService().CreateLootContentsFromBundle(bundle, m_owner);
			
			SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
			DropLoot_UseLootOrbs();
			
			if (bundle != null && bundle.BundleItems != null && bundle.BundleItems.Count > 0)
			{
				for (int bundleIndex = 0; bundleIndex < bundle.BundleItems.Count; bundleIndex++)
				{
					// Only COIN, STONE and GEM entries are credited, to Emblems, Stone and Premium
					// respectively. Other entry types are ignored by this switch.
					switch (bundle.BundleItems[bundleIndex].Type)
					{
					case BundleItemType.COIN:
						Currencies.Credit(CurrencyID.Emblems, bundle.BundleItems[bundleIndex].Amount);
						break;
					case BundleItemType.STONE:
						Currencies.Credit(CurrencyID.Stone, bundle.BundleItems[bundleIndex].Amount);
						break;
					case BundleItemType.GEM:
						Currencies.Credit(CurrencyID.Premium, bundle.BundleItems[bundleIndex].Amount);
						break;
					}
				}
			}
			
			m_owner.DestroyDrawnObject();
		}
	}
	
	public void CustomCall_ProgressionDupeDialogOpen()
	{
		Singleton<GGProgressionDupeController>.Instance.CustomCall_ProgressionDupeDialogOpen(m_owner);
	}
	
	public void CustomCall_ProgressionDupePurchasedTap()
	{
		Singleton<GGProgressionDupeController>.Instance.CustomCall_ProgressionDupePurchasedTap(m_owner);
	}
	
	public void CustomCall_ScorePuzzle_Generator()
	{
        Debug.LogError("Competition events are deprecated!");
	}
	
	//*Special cases for tap

	public void Drop_Loot_CustomLootOnly()
	{
		// The count comes from the bundle size even when it is zero, so an empty bundle drops
		// nothing and the owner is still destroyed.
		this.m_lootLeftToDrop = m_owner.CustomLootBundle.Count;
		while(m_lootLeftToDrop > 0)
		{
			var obj = m_owner.CustomLootBundle.DropPrefabLoot();
			Flasher.FlashWhite(m_owner);
			PositionTapSpawn(obj);
			this.m_lootLeftToDrop--;
		}
		m_owner.DestroyDrawnObject();
	}
	private void DropLoot_ScorePuzzleGenerator()
	{
		// The count is replaced only when the bundle has loot; otherwise the loop runs on whatever
		// count is left from earlier.
		SetDropCountToItemsLeftInCustomLootBundleIfAvailable();

		while (this.m_lootLeftToDrop > 0)
		{
			var obj = m_owner.CustomLootBundle.DropPrefabLoot();

			Flasher.FlashWhite(m_owner);

			PositionTapSpawn(obj);

			m_lootLeftToDrop--;
		}
	}

	public void CustomCall_TapMonument()
	{
		((Component)m_owner).gameObject.GetComponent<DragoniaMonument>().Tapped();
	}

	public void CustomCall_TapTemporaryObject()
	{
		// Offline here means either the backend service is unavailable or the device reports no
		// reachability, as checked in IsConnectionActive.
		bool offline = !IsConnectionActive();
		
		PopupManager.Show(
			ModalGeneric1ButtonDefinition.Create()
				.SetTexts(I2.Loc.ScriptLocalization.Dialogs.Missing_Art_Title, offline ? I2.Loc.ScriptLocalization.Dialogs.Missing_Art_Offline_Desc : I2.Loc.ScriptLocalization.Dialogs.Missing_Art_Title_Desc)
				.SetConfirmLabel(I2.Loc.ScriptLocalization.Script.Button_Okay)
				.SetFocalObject(m_owner.Definition), PopupAdditionMode.STACK);
	}

	/// <summary>
	/// Checks if there is network connection.
	/// </summary>
	/// <returns><c>true</c>, if the network is connected, <c>false</c> otherwise.</returns>
	static bool IsConnectionActive()
	{
		// Both checks must pass: the game backend must report available and Unity's reachability
		// must not be NotReachable.
		return BrataRen.MergeDragons.GGServices.GetGameBackendService().IsAvailable
			&& Application.internetReachability != NetworkReachability.NotReachable;
	}

	public void CustomCall_DirectUpgrade()
	{
		var ui = this.GetComponent<DirectUpgradeObject>().GetDirectUpgradeUI();
		// Each tap toggles the upgrade UI. Opening it initialises the UI with the owner's Strength
		// truncated to an int; closing only deactivates it.
		if(!ui.isActiveAndEnabled)
		{
			int obj_value = (int)m_owner.Strength;
			ui.Init(obj_value);
			ui.gameObject.SetActive(true);
		}
		else
		{
			ui.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The egg starts flying to the egg bank whatever the outcome, and OnJeweledEggReachedUI
	/// decides its fate on arrival. A successful bank attempt also spawns a coin chosen by coin
	/// flip between two prefabs. A failed attempt credits the egg's sell value in emblems at once.
	/// </summary>
	public void CustomCall_JeweledEggTapped()
	{
		// Attempt To Bank Egg
		_actionSuccess = GGEggBankManager.AddEgg(false);

		// Deselect Owner
		m_owner.Deselect();

		// Commence Flight To Egg Bank UI
		this.m_owner.TryFlyToUIAtScreenLocation(Singleton<InLevel_UIEventHandler>.Instance.Egg_Bank, OnJeweledEggReachedUI);

		// Flash That Egg White
		Flasher.FlashWhite(this.m_owner);
		
		// Analytics
		GGAnalyticsHelper.SendEggBankEvent("collect", Game.Instance.CurrentLevel.ID, this.m_owner.Definition, m_owner.GUID); 

		if (_actionSuccess)
		{
			DrawnObject.CreateAtPointAndSwoopToFreeCell(Globals.CoinFlip() ? "Magic_Coin_5_Root" : "Magic_Coin_4_Root", this.m_owner.DrawnCenter, null, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), false, -0.5f);
		}
		else
		{
			Currencies.Credit(CurrencyID.Emblems, this.m_owner.Definition.GetSellValue(Game.InAnEventArea));
		}
	}
	
	/// <summary>
	/// The cinematic is started and its end scheduled one after the other. The fireworks run one
	/// second later through Globals.WaitThenDo, and the camera shake plays both before and after.
	/// </summary>
	public void CustomCall_MysteryEggTapped()
	{
		// Do Camera Shake Impeccably
		Tween.ShakeCamera_VerticalImpact();
		
		// Play SFX
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_LevelComplete_5);
        
        // Center To Drawn Object
		CameraManager.Instance.CenterAt(m_owner.DrawnX, m_owner.DrawnY);
       
        // Start Cinamatic
		Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.TryStartCinematic(Camera.main.transform.position, null, false, 1f, 2.5f);
		
		// End Cinamatic
		Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.EndCinematic(1.5f);

		// Create Fireworks
		Singleton<Globals>.Instance.WaitThenDo(1f, ()=>
		{
			Singleton<Globals>.Instance.PlayFireworks(2);
		}, true);
		
		// Do Camera Shake Impeccably
		Tween.ShakeCamera_VerticalImpact();
	}

	public void CustomCall_ShakeCamera()
	{
		Tween.ShakeCamera();
	}
	
	/// <summary>
	/// Completion callback for the jeweled egg flight. The egg bank update is confirmed first. A
	/// banked egg dies on arrival, with extra bank UI and a final sound when the bank is full. A
	/// refused egg bounces to the bank's marker with a second flight that has no callback, so this
	/// method does not run again.
	/// </summary>
	void OnJeweledEggReachedUI()
	{
		// Confirm Update
		GGEggBankManager.ConfirmUpdate();
		
		// Cache Gameobject
		var go = Singleton<InLevel_UIEventHandler>.Instance.Egg_Bank;
		
		// Validate Success & Failure Cases
		if (_actionSuccess)
		{
			this.m_owner.TrySetToSetToDying(DeathReasonID.ReachedTarget, true);
			if (GGEggBankManager.IsFull())
			{
				Singleton<InLevel_UIEventHandler>.Instance.ShowEggBank();
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.JeweledEggCollectedFinal);
			}
			else
			{
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.JeweledEggCollected);
			}
			Globals.CreateParticlesOverUI("JeweledEggHudHitFX", go.GetComponent<UIWidget>(), go);
			Tween.ShakeCamera_VerticalImpact();
		}
		else
		{
			var bank = go.GetComponent<Component_NGUI_EggBankButton>();
			bank.ShowFullStatus();
			this.m_owner.TryFlyToUIAtScreenLocation(bank.BounceOffMarker);
			
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.JeweledEggBounce);
			Globals.CreateParticlesOverUI("EggBankHudBounceFX", go.GetComponent<UIWidget>(), go);
		}
	}
}
