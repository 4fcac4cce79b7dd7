/*
 * Holds the player's currency balances, their caps, the start values for a new game, and the icon
 * prefab names, all in static dictionaries keyed by CurrencyID. Init must fill these dictionaries
 * before any other member reads them. Nearly every change to a balance goes through
 * UpdateCurrencyAmount or SetCurrencyAmount. Both clamp the result to the range from zero to the
 * cap, grow the Premium cap to match the balance, and refresh the shop pips and banners. Credit
 * and Charge wrap these calls with analytics and stats. The energy dialogs chain through callbacks
 * into a refill purchase, and CreateCurrencyInCamp turns an amount of coins or stone into
 * spawnable objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine.Purchasing;


public static class Currencies
{
	public const int k_MAX_OVERFILLED_ENERGY = 15;
	
	/// <summary>
	/// These tuning values are not assigned in this class; Init, SetNewGameData and the energy code
	/// read them, so they must be set before those run.
	/// </summary>
	public static int k_energyCostInPremium;
	public static int k_energyEveryNSeconds;
	
	public static int k_lifeCostPerEachInPremium;
	public static int k_lifeCostToRefill;
	public static int k_lifeEveryNSeconds;

    // Initial values of boosters
    public static int k_Booster_Initial_Value_Shovel;
    public static int k_Booster_Initial_Value_Bomb;
    public static int k_Booster_Initial_Value_Swapper;

    public static int k_PremiumCostShovel;
	public static int k_PremiumCostBomb;
    public static int k_PremiumCostSwapper;

    public static int k_PremiumCostBundleShovel;
	public static int k_PremiumCostBundleBomb;
    public static int k_PremiumCostBundleSwapper;

    public static int k_ShovelBundleSize;
	public static int k_BombBundleSize;
    public static int k_SwapperBundleSize;

    public static int Emblems
	{
		get
		{
			return GetCurrencyAmount(CurrencyID.Emblems);
		}
		set
		{
			SetCurrencyAmount(CurrencyID.Emblems, value, true);
		}
	}
	public static int Stone
	{
		get
		{
			return GetCurrencyAmount(CurrencyID.Stone);
		}
		set
		{
			SetCurrencyAmount(CurrencyID.Stone, value, true);
		}
	}
	public static int Premium
	{
		get
		{
			return GetCurrencyAmount(CurrencyID.Premium);
		}
		set
		{
			SetCurrencyAmount(CurrencyID.Premium, value, true);
		}
	}
	public static int Energy
	{
		get
		{
			return GetCurrencyAmount(CurrencyID.Energy);
		}
		set
		{
			SetCurrencyAmount(CurrencyID.Energy, value, true);
		}
	}
	public static int Life
	{
		get
		{
			return GetCurrencyAmount(CurrencyID.Life);
		}
		set
		{
			SetCurrencyAmount(CurrencyID.Life, value, true);
		}
	}
	/// <summary>
	/// How many lives are missing from a full count: the cap minus the current amount.
	/// </summary>
	public static int LifeDepleted
	{
		get
		{
			return (CurrencyCaps[CurrencyID.Life] - CurrencyAmounts[CurrencyID.Life]);
		}
	}

    public static int Booster_Shovel
    {
        get
        {
            return GetCurrencyAmount(CurrencyID.Booster_Shovel);
        }
        set
        {
            SetCurrencyAmount(CurrencyID.Booster_Shovel, value, true);
        }
    }
    public static int Booster_Bomb
    {
        get
        {
            return GetCurrencyAmount(CurrencyID.Booster_Bomb);
        }
        set
        {
            SetCurrencyAmount(CurrencyID.Booster_Bomb, value, true);
        }
    }
    public static int Booster_Swapper
    {
        get
        {
            return GetCurrencyAmount(CurrencyID.Booster_Swapper);
        }
        set
        {
            SetCurrencyAmount(CurrencyID.Booster_Swapper, value, true);
        }
    }

    /// <summary>
    /// Premium price to top energy up to its cap. Example: a cap of 10, 4 energy and a cost of 2
    /// per unit gives (10-4)*2 = 12. This drops to 0 once energy is full.
    /// </summary>
    public static int CostToRefillEnergy
	{
		get
		{
			return (CurrencyCaps[CurrencyID.Energy] - Energy) * k_energyCostInPremium;
		}
	}

	// Dictionaries containing the data for each Currency type.
	public static UberDictionary<CurrencyID, int> CurrencyCaps = new UberDictionary<CurrencyID, int>("CurrencyCaps", "Currencies.cs");
	public static UberDictionary<CurrencyID, int> CurrencyAmounts = new UberDictionary<CurrencyID, int>("CurrencyAmounts", "Currencies.cs");
	public static UberDictionary<CurrencyID, int> CurrencyNewGameAmounts = new UberDictionary<CurrencyID, int>("CurrencyNewGameAmounts", "Currencies.cs");
	public static UberDictionary<CurrencyID, string> CurrencyIconPrefabs = new UberDictionary<CurrencyID, string>("CurrencyIconPrefabs", "Currencies.cs");
	public static Color Color_CurrencyText = new Color(1f, 0.929f, 0.353f);
	public static Color Color_CurrencyTextUnaffordable = new Color(1f, 0.075f, 0.129f);
	/// <summary>
	/// Next time energy regenerates. It is null until SetNewGameData or a load assigns it.
	/// </summary>
	public static TimeStamp s_nextEnergyTime = null;
	public static TimeStamp s_nextLifeTime = null;

	/// <summary>
	/// Caps start at the base storage amounts, except energy, whose cap comes from
	/// ChaliceTestManager. Every balance starts at 0. Only the five main currencies get an icon
	/// prefab; the boosters get none.
	/// </summary>
	public static void Init()
	{
		CurrencyCaps.Add(CurrencyID.Emblems, Globals.CurrencyBaseStorageAmounts[CurrencyID.Emblems]);
		CurrencyCaps.Add(CurrencyID.Stone, Globals.CurrencyBaseStorageAmounts[CurrencyID.Stone]);
		CurrencyCaps.Add(CurrencyID.Premium, Globals.CurrencyBaseStorageAmounts[CurrencyID.Premium]);
		CurrencyCaps.Add(CurrencyID.Energy, ChaliceTestManager.GetChaliceCap());
		CurrencyCaps.Add(CurrencyID.Life, Globals.CurrencyBaseStorageAmounts[CurrencyID.Life]);
		CurrencyCaps.Add(CurrencyID.Booster_Shovel, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Shovel]);
		CurrencyCaps.Add(CurrencyID.Booster_Bomb, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Bomb]);
        CurrencyCaps.Add(CurrencyID.Booster_Swapper, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Swapper]);

		CurrencyNewGameAmounts.Add(CurrencyID.Emblems, 95);
		CurrencyNewGameAmounts.Add(CurrencyID.Stone, 30);
		
		// The Premium start amount can be overridden by a settings context value; without it, the
		// default is 200.
		if (BrataRen.Framework.Context.Context.GetInstance().ContainsData("mdsettingsctx", "sttg/initialgemamount"))
		{
			int initialAmount = (int)BrataRen.Framework.Context.Context.GetInstance().GetData("mdsettingsctx", "sttg/initialgemamount");
			CurrencyNewGameAmounts.Add(CurrencyID.Premium, initialAmount);
		}else{
			CurrencyNewGameAmounts.Add(CurrencyID.Premium, 200);
		}
		
		CurrencyNewGameAmounts.Add(CurrencyID.Energy, ChaliceTestManager.GetChaliceStartingCount());
		CurrencyNewGameAmounts.Add(CurrencyID.Life, Globals.CurrencyBaseStorageAmounts[CurrencyID.Life]);
		CurrencyNewGameAmounts.Add(CurrencyID.Booster_Shovel, k_Booster_Initial_Value_Shovel);
		CurrencyNewGameAmounts.Add(CurrencyID.Booster_Bomb, k_Booster_Initial_Value_Bomb);
        CurrencyNewGameAmounts.Add(CurrencyID.Booster_Swapper, k_Booster_Initial_Value_Swapper);
        CurrencyAmounts.Add(CurrencyID.Emblems, 0);
		CurrencyAmounts.Add(CurrencyID.Stone, 0);
		CurrencyAmounts.Add(CurrencyID.Premium, 0);
		CurrencyAmounts.Add(CurrencyID.Energy, 0);
		CurrencyAmounts.Add(CurrencyID.Life, 0);
		CurrencyAmounts.Add(CurrencyID.Booster_Shovel, 0);
		CurrencyAmounts.Add(CurrencyID.Booster_Bomb, 0);
        CurrencyAmounts.Add(CurrencyID.Booster_Swapper, 0);

		CurrencyIconPrefabs.Add(CurrencyID.Emblems, "Magic_Coin_1_Root");
		CurrencyIconPrefabs.Add(CurrencyID.Stone, "Stone_1_Root");
		CurrencyIconPrefabs.Add(CurrencyID.Premium, "Premium_1_Root");
		CurrencyIconPrefabs.Add(CurrencyID.Energy, "Energy_1");
		CurrencyIconPrefabs.Add(CurrencyID.Life, "Icon_Currency_Life");
	}

	/// <summary>
	/// Passes each start value as a delta with isNewGame true. The values are added to the current
	/// balances, so they only equal the start values when the balances are still at 0, as Init
	/// leaves them. The regeneration timestamps are restarted as well.
	/// </summary>
	public static void SetNewGameData()
	{
		if (DEBUG.PrintSaveLoadMessages){Globals.LogUnityMessage("Setting New Game Data for all currencies.");}
		UpdateCurrencyAmount(CurrencyID.Emblems,		CurrencyNewGameAmounts[CurrencyID.Emblems		], true);
		UpdateCurrencyAmount(CurrencyID.Stone,			CurrencyNewGameAmounts[CurrencyID.Stone			], true);
		UpdateCurrencyAmount(CurrencyID.Premium,		CurrencyNewGameAmounts[CurrencyID.Premium		], true);
		// With isNewGame true, energy skips both the full check and the cap clamp, so a starting
		// count above the energy cap is kept.
		UpdateCurrencyAmount(CurrencyID.Energy,			CurrencyNewGameAmounts[CurrencyID.Energy		], true);
		UpdateCurrencyAmount(CurrencyID.Life,			CurrencyNewGameAmounts[CurrencyID.Life			], true);
		UpdateCurrencyAmount(CurrencyID.Booster_Shovel, k_Booster_Initial_Value_Shovel,						true);
		UpdateCurrencyAmount(CurrencyID.Booster_Bomb,   k_Booster_Initial_Value_Bomb,						true);
		UpdateCurrencyAmount(CurrencyID.Booster_Swapper, k_Booster_Initial_Value_Swapper,					true);
		s_nextEnergyTime = new TimeStamp(k_energyEveryNSeconds);
		s_nextLifeTime = new TimeStamp(k_lifeEveryNSeconds);
	}

	/// <summary>
	/// Uses isNewGame false, so unlike SetNewGameData this call applies the full check and the cap
	/// clamp to energy too.
	/// </summary>
	public static void SetNewGameData_IndividualCurrency(CurrencyID currencyType)
	{
		if (DEBUG.PrintSaveLoadMessages)
		{
			Globals.LogUnityMessage("Setting New Game Data for: " + currencyType + " --> " + CurrencyNewGameAmounts[currencyType]);
		}
		UpdateCurrencyAmount(currencyType, CurrencyNewGameAmounts[currencyType], false);
	}

	/// <summary>
	/// Credits one energy for each regeneration cycle that elapsed. If the timestamp was never
	/// loaded, the method only creates a fresh one and credits nothing.
	/// </summary>
	public static void UpdateEnergyFromAppointment()
	{
		if (s_nextEnergyTime == null)
		{
			GuiManager.ErrorMessage("Trying to update energy based on time since last login, but s_nextEnergyTime is null. It should have been loaded.");
			s_nextEnergyTime = new TimeStamp(k_energyEveryNSeconds);
			return;
		}
		int cyclesToCredit = s_nextEnergyTime.Appointment_GetElapsedCycles(k_energyEveryNSeconds, true);
		if (cyclesToCredit > 0)
		{
			// Goes through Credit, so any cycles beyond the cap are dropped as overflow rather
			// than stored.
			Credit(CurrencyID.Energy, cyclesToCredit, EnumEconEarnType.TIME_PASS, null, null);
		}
		else if (cyclesToCredit < 0)
        {
			GuiManager.ErrorMessage("Energy Appointment wants to credit the player with negative energy. Something is wrong!");
		}
	}

	public static void UpdateLifeFromAppointment()
	{
		Debug.LogWarning("'Life' currency is deprecated!");
	}

	public static bool IsFull(CurrencyID currencyType)
	{
		return( CurrencyAmounts[currencyType] >= CurrencyCaps[currencyType] );
	}

	public static bool CanAfford(CurrencyID currencyType, int cost)
	{
		Debug.Log("currencyType =============> " + currencyType);
        return CurrencyAmounts[currencyType] >= cost;
	}

	/// <summary>
	/// Adds delta to a balance and returns the overflow, which is the part of a positive delta that
	/// did not fit under the cap. Example: cap 100, balance 90, delta 25 gives a balance of 100 and
	/// returns 15. A negative delta floors the balance at 0 and returns 0.
	/// </summary>
	public static int UpdateCurrencyAmount(	CurrencyID currency, int delta, bool isNewGame = false)
	{
		int oldCurrencyAmount = CurrencyAmounts[currency];

        if (!isNewGame || currency != CurrencyID.Energy)
        {
            // A non-Premium balance that is already full rejects the whole positive delta. The
            // method returns it all as overflow, without touching the balance or refreshing the
            // UI.
            if (currency != CurrencyID.Premium && delta > 0 && IsFull(currency))
            {
                return delta;
            }
        }

		// Added before any checks, so the floor and cap steps below work on the new total.
		CurrencyAmounts[currency] += delta;
		if (CurrencyAmounts[currency] < 0)
       	{
           	CurrencyAmounts[currency] = 0;
       	}

		int overflow = 0;
		if (delta > 0)
		{
			if (CurrencyAmounts[currency] > CurrencyCaps[currency])
			{
				if (currency == CurrencyID.Premium)
				{
					// Currently, there are no GemCaps. Sellers, maybe? But the cap should scale to equal the players gem balance.
					CurrencyCaps[currency] = CurrencyAmounts[currency];

				}
				else if (currency != CurrencyID.Energy || !isNewGame)
				{	
					if (currency == CurrencyID.Energy && oldCurrencyAmount > CurrencyCaps[currency]){
                        if (oldCurrencyAmount > k_MAX_OVERFILLED_ENERGY)
                        {
                            GuiManager.ErrorMessage("Loaded Chalices are greater than the allowed amount: " + k_MAX_OVERFILLED_ENERGY + ". Resetting to " + k_MAX_OVERFILLED_ENERGY);
                            CurrencyAmounts[currency] = k_MAX_OVERFILLED_ENERGY;
                            overflow = 0;
                        }
                        else
                        {
                            CurrencyAmounts[currency] = oldCurrencyAmount;
                            overflow = 0;
                        }
					} else {
                        // The ordinary clamp: the excess above the cap becomes the return value.
                        overflow = CurrencyAmounts[currency] - CurrencyCaps[currency];
                        CurrencyAmounts[currency] = CurrencyCaps[currency];
                    }
				}

            }
		}

		// The UI refresh is wrapped so a failure there is recorded without losing the
		// already-applied change or the overflow value.
		try
		{
			UpdateShopPips();
			UpdateShopBanners();
			return overflow;	
		}
		catch (Exception e)
		{
			Globals.RecordException(e);
			return overflow;
		}
	}


	/// <summary>
	/// Refreshes the count buttons and pips of the shop, build and timed-shop menus. This only
	/// happens in a level or home that is not complete, and never on the world map scene.
	/// </summary>
	public static void UpdateShopPips()
	{
		// Shop Pips
		if (!(Game.InLevelOrHome && Game.Instance.CurrentLevel.State != LevelStateID.Complete && Game.Instance.m_currentScene != SceneID.Scene_WorldMap))
		{
            return;
        }
		Component_NGUI_ShopMenu.RefreshShopCountButtonAndPips();
		Component_NGUI_BuildMenu.RefreshBuildCountButtonAndPips();
		Component_NGUI_TimedShopMenu.RefreshCountButtonAndPips();
	}

	/// <summary>
	/// Shows the spend banners on the egg and build buttons when Emblems or Stone is full. This
	/// only happens in a home area with the in-level UI present.
	/// </summary>
	public static void UpdateShopBanners()
	{
		if (Game.InLevelOrHome)
		{
			if (Game.Instance.CurrentLevel?.State != LevelStateID.Complete)
			{
				// Shop Banners
				if (IsFull(CurrencyID.Emblems) && Game.InAHomeArea && InLevel_UIEventHandler.Exists)
				{
					InLevel_UIEventHandler.Instance.Obj_EggButtonSpendBannerTransitioner.Show();
				}
				if (IsFull(CurrencyID.Stone) && Game.InAHomeArea && InLevel_UIEventHandler.Exists)
				{
					InLevel_UIEventHandler.Instance.Obj_BuildButtonSpendBannerTransitioner.Show();
				}
			}
		}
	}

	/// <summary>
	/// Sends the amount as a negative delta, so charging more than the balance leaves it at 0.
	/// GemsSpent still grows by the full requested amount.
	/// </summary>
	public static void Charge(CurrencyID currency, int delta)
	{
		UpdateCurrencyAmount(currency, - delta);
		if (currency == CurrencyID.Premium)
		{
			InnerMetrics.GemsSpent += delta;
		}
	}


	/// <summary>
	/// Charges first, then sends the spend event with the current level ID, or an empty string
	/// outside a level.
	/// </summary>
	public static void Charge(CurrencyID i_currency, int i_delta, EnumEconSpendType i_creditType, MatchObjectDefinition i_source = null, long i_itemIID = -1, string i_objectName = null, string i_objectFID = null)
	{
		Charge(i_currency, i_delta);

		string levelId = Game.Instance.CurrentLevel == null ? string.Empty : Game.Instance.CurrentLevel.ID;
		GGAnalyticsHelper.SendEconSpendEvent(i_currency, i_creditType, levelId, i_source, i_itemIID, i_delta, i_objectName, i_objectFID);
	}


	public static int Credit(CurrencyID currency, int delta)
	{
		return UpdateCurrencyAmount(currency, delta);
	}

    /// <summary>
    /// Credits the currency, then reports only the amount that actually landed, which is delta
    /// minus overflow. Example: delta 25 with 15 overflow reports 10. The stats counters below grow
    /// by one per call, not by the amount credited.
    /// </summary>
    public static int Credit(CurrencyID i_currency, int i_delta, EnumEconEarnType i_creditType, DrawnObject i_source = null, PremiumCurrencyPackDefinition i_premiumPackDef = null, Product i_product = null, MDCRMOffer offer = null)
	{
		int overflow = Credit( i_currency, i_delta);

		string levelId = Game.Instance.CurrentLevel == null ? string.Empty : Game.Instance.CurrentLevel.ID;

		long fuuid = i_source == null ? -1L : (long)i_source.GUID;

		// Don't send an event if source is redeeming any other kind of CRM code...we don't want it counted as earned premium currency for DAU purposes.
		//  This is because they get Life - but the amount might be overfilled, it's possible that we'd skip sending the event.
		if (i_creditType != EnumEconEarnType.CRM_CODE_REDEEM && i_creditType != EnumEconEarnType.CRM_CODE_REDEEM)
		{
			GGAnalyticsHelper.SendEconEarnEvent(i_currency, i_creditType, levelId, i_source == null ? null : i_source.Definition, fuuid, i_delta - overflow, null, null, offer);
		}
		
		switch (i_currency)
		{
			case CurrencyID.Emblems:
				LevelUtils.Stats.coinsEarned ++;
				break;
			case CurrencyID.Premium:
				LevelUtils.Stats.gemsEarned ++;
				break;
			case CurrencyID.Stone:
				LevelUtils.Stats.stonesEarned ++;
				break;
			case CurrencyID.Life:
				LevelUtils.Stats.lifeEarned ++;
				break;
		}

		return overflow;
	}

	/// <summary>
	/// Credits exactly the gap to the cap. Example: cap 10 and balance 3 credits 7. Nothing happens
	/// when the balance is at or above the cap.
	/// </summary>
	public static void Fill(CurrencyID currency)
	{
		int delta = CurrencyCaps[currency] - CurrencyAmounts[currency];
		if (delta > 0)
			Credit(currency, delta);
	}

	public static void Fill( CurrencyID currency, EnumEconEarnType i_creditType, DrawnObject i_source)
	{
		int delta = CurrencyCaps[currency] - CurrencyAmounts[currency];
		if (delta > 0)
			Credit(currency, delta, i_creditType, i_source);
	}
	
	/// <summary>
	/// Unknown currency IDs report an error and read as 0 instead of throwing.
	/// </summary>
	public static int GetCurrencyAmount(CurrencyID currencyType)
	{
		if (CurrencyAmounts.ContainsKey(currencyType))
		{
			return CurrencyAmounts[currencyType];
		}
		else
		{
			GuiManager.ErrorMessage("Unhandled Currency type in Currencies::GetCurrencyAmount() >> " + currencyType);
			return 0;
		}
	}

    /// <summary>
    /// These flags carry the caller's choice across to the modal-closed callback. Only the
    /// purchasable branch passes that callback.
    /// </summary>
    private static bool _openUberShopAfterComplete = false;
    private static bool _openCRMOfferAfterComplete = false;
    
	public static void ShowNotEnoughPremiumCurrency(bool openUberShopAfterComplete = false, bool openCRMOfferAfterComplete = false)
	{
        _openUberShopAfterComplete = openUberShopAfterComplete;
        _openCRMOfferAfterComplete = openCRMOfferAfterComplete;

        if (Game.CanMakePurchase())
	    {
	        PopupManager.Show(
	            ModalGeneric1ButtonDefinition.Presets.Simple1Button(
	                ScriptLocalization.Script.Dialog_NotEnoughGems_Title,
	                ScriptLocalization.Script.Dialog_NotEnoughGems_Body, 
	                ScriptLocalization.Script.Button_Hail, 
	                true, 
                    NotEnoughPremiumCurrency_ModalClosedCallback));
	    }
	    else
	    {
	        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
	            ScriptLocalization.Script.Dialog_CannotSpendGemsChild_Title,
	            ScriptLocalization.Script.Dialog_CannotSpendGemsChild_Body));
	    }
	}

    public static void NotEnoughPremiumCurrency_ModalClosedCallback()
    {
        Component_NGUI_PremiumCurrencyMenu.TriggerMenu(_openUberShopAfterComplete, _openCRMOfferAfterComplete);
        if (_openUberShopAfterComplete)
        {
            InLevel_UIEventHandler.Instance.UberShop.CloseShopClicked();
        }
    }

    /// <summary>
    /// Sets a balance outright rather than by delta. A negative value becomes 0, with an error. A
    /// value above the cap raises the Premium cap to match; for other currencies it is clamped
    /// unless allowOverflowOfCap is true. The property setters above pass true, so assigning
    /// through them can leave a balance above its cap.
    /// </summary>
    public static void SetCurrencyAmount(CurrencyID currencyType, int newAmount, bool allowOverflowOfCap)
	{
		if (CurrencyAmounts.ContainsKey(currencyType))
		{
			if (newAmount < 0)
			{
				GuiManager.ErrorMessage("Can't have a negative amount of currency: " + currencyType + " value requested: " + newAmount);
				newAmount = 0;
			}else if (newAmount > CurrencyCaps[currencyType]){
				if (currencyType == CurrencyID.Premium)
				{
					// Currently, there are no GemCaps. Sellers, maybe? But the cap should scale to equal the players gem balance.
					CurrencyCaps[CurrencyID.Premium] = newAmount;
				}
				else if (!allowOverflowOfCap)
				{
					newAmount = CurrencyCaps[currencyType];
					GuiManager.ErrorMessage("Requesting a currency amount of : " + currencyType + " that exceeds the current cap: " + CurrencyCaps[currencyType]);
				}
			}
			
			CurrencyAmounts[currencyType] = newAmount;
			UpdateShopPips();
			UpdateShopBanners();

		}
		else
		{
			GuiManager.ErrorMessage("Unhandled Currency type in Currencies::GetCurrencyAmount() >> " + currencyType);
		}
	}

	/// <summary>
	/// Moves a cap by delta but never below the base storage amount. Example: base 50, cap 60 and
	/// delta -20 gives 40, which is raised to 50. When shrinking with the flag set, a non-Premium
	/// balance above the new cap is cut down to it.
	/// </summary>
	public static void UpdateCurrencyCap(CurrencyID currency, int delta, bool decreaseCurrencyIfCapSinksBelowIt)
	{
		int newCap = CurrencyCaps[currency] + delta;
		if (newCap < Globals.CurrencyBaseStorageAmounts[currency])
		{
			GuiManager.ErrorMessage("Trying to reduce currency cap below the base starting value: " + currency + ". Request cap: " + newCap);
			newCap = Globals.CurrencyBaseStorageAmounts[currency];
		}

		if (delta < 0 && decreaseCurrencyIfCapSinksBelowIt && currency != CurrencyID.Premium && GetCurrencyAmount(currency) > newCap)
		{
			SetCurrencyAmount(currency, newCap, false);
		}

		if (DEBUG.PrintCurrencyCapUpdates)
		{
			Globals.LogUnityMessage(currency + " >> Old Cap: " + CurrencyCaps[ currency ] + " New Cap: " + newCap);
		}

		// Written after the debug log so the log can still show the old cap.
		CurrencyCaps[currency] = newCap;
	}

	/// <summary>
	/// Only ever raises a cap. A lower value is ignored, and balances are never touched.
	/// </summary>
	public static void MakeSureCapIsAtLeast(CurrencyID currency, int cap)
    {
        if (cap > CurrencyCaps[currency])
        {
            CurrencyCaps[currency] = cap;
        }
    }

	/// <summary>
	/// Sets the cap directly with no base floor, and trims any non-Premium balance above it.
	/// </summary>
	public static void DEBUG_CheatCapTo( CurrencyID currency, int cap)
	{
		CurrencyCaps[currency] = cap;
		if (GetCurrencyAmount(currency) > cap && currency != CurrencyID.Premium)
		{
			SetCurrencyAmount(currency, cap, false);
		}
	}

	/// <summary>
	/// Offered only when energy is below its cap. The price shown is CostToRefillEnergy at that
	/// moment.
	/// </summary>
	public static void ShowRefillEnergyDialog()
    {
		if (!IsFull(CurrencyID.Energy))
        {
            PopupManager.Show(
                ModalDialogDefinition.Presets.PurchaseConfirmation(
                    ScriptLocalization.Script.Dialog_RefillChalices_Title,
                    ScriptLocalization.Script.Dialog_RefillChalices_Body,
                    CurrencyID.Premium,
                    CostToRefillEnergy,
                    true,
                    p_onCancelButtonPressCallback: null,
                    p_spendVirtualCurrencyOnly: false,
                    p_confirmedCallback: Event_EnergyRefillPurchaseRequested));
        }
    }

	public static void ShowNotEnoughEnergyDialog(int energyNeeded)
    {
		if (!IsFull(CurrencyID.Energy))
        { 
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ShowNeedChalices);
			PopupManager.Show(
                ModalDialogDefinition.Presets.PurchaseConfirmation(
                    ScriptLocalization.Script.Dialog_NotEnoughChalices_Title,
                    ScriptLocalization.Script.Dialog_NotEnoughChalices_BodyA + "\n" + ScriptLocalization.Script.Dialog_NotEnoughChalices_BodyB,
                    CurrencyID.Premium,
                    CostToRefillEnergy,
                    true,
                    p_onCancelButtonPressCallback: null,
                    p_spendVirtualCurrencyOnly: false,
                    p_confirmedCallback: Event_EnergyRefillPurchaseRequested,
                    p_closedCallback: Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog));
        }
    }


    /// <summary>
    /// Called when the not-enough-energy dialog closes. It offers a shortcut to the camp, but only
    /// on the world map and only once the camp is unlocked in whichever map version is active.
    /// </summary>
    public static void Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog()
    {
        // Only offered in the world, and only once the camp is unlocked
        if (!Game.InWorld)
        {
            return;
        }
        if (Game.WorldMapV2)
        {
            if (!WorldMapManager.Instance.isWorldMapV2CampUnlocked)
            {
                return;
            }
        }
        else if (!Game.Instance.IsCampUnlocked())
        {
            return;
        }

        PopupManager.Show( 
            ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                ScriptLocalization.Script.Dialog_NoEnergy_ShortcutToCamp_Header,
                ScriptLocalization.Script.Dialog_NoEnergy_ShortcutToCamp_Body, 
                ScriptLocalization.Script.Button_PlayCamp, 
                true,
                objectToUndim: (MatchObjectDefinition)MatchObjectDefinition.Definitions["Tutorial_GoToCamp"],
                closedCallback: Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog_PressedPlayCamp));
    }

	public static void Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog_PressedPlayCamp()
	{
		Game.Instance.Request_LoadHome(false);
	}

    /// <summary>
    /// The cost is read before Fill, because CostToRefillEnergy depends on the current energy and
    /// would drop to 0 once energy is full.
    /// </summary>
    public static void Event_EnergyRefillPurchaseRequested()
    {
        int Cost = CostToRefillEnergy;
        if (!CanAfford(CurrencyID.Premium, Cost))
        {
            GuiManager.ErrorMessage("Somehow confirmed a Chalice purchase when the player can't afford it. Cost: " + CostToRefillEnergy + " " + CurrencyID.Premium);
            return;
        }

        // Energy is filled before Premium is charged, and essentials are saved only after both
        // steps.
        Fill(CurrencyID.Energy, EnumEconEarnType.BUY_ENERGY, null);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_RefillEnergy);
        // The particle effect targets the chalice icon of whichever UI is active, and is skipped
        // if no widget is found.
        GameObject onTarget = Game.InLevelOrHome ? InLevel_UIEventHandler.Instance.Obj_ChaliceIcon : WorldMap_UIEventHandler.Instance.ChaliceObj;
        UIWidget parentWidget = null;
        if (onTarget != null) {parentWidget = onTarget.GetComponent<UIWidget>();}
        if (parentWidget != null) {Globals.CreateParticlesOverUI("ParticleRoot_ChalicePurchase", parentWidget, onTarget);}

        Charge(CurrencyID.Premium, Cost, EnumEconSpendType.BUY_ENERGY, null);
        
        GGSaveLoad.SaveEssentials();


        Track.SpendGems(Game.Instance.m_currentScene.ToString(), Cost, "Refill Chalices");
        Track.SpendGems_RefillChalices(Cost);
    }

	/// <summary>
	/// Splits an amount into coin or stone pile objects by repeatedly taking the largest pile whose
	/// strength fits the remainder. Example: pile strengths 1, 5 and 20 with an amount of 27 give
	/// 20, 5, 1 and 1. If no pile fits what is left, that remainder is dropped.
	/// </summary>
	public static void CreateCurrencyInCamp(CurrencyID type, int amount)
	{
		if (amount <= 0)
		{
			GuiManager.ErrorMessage("CreateCurrencyInCamp() has requested value of " + amount);
			return;
		}
	
		if (type != CurrencyID.Stone && type != CurrencyID.Emblems)
		{
			GuiManager.ErrorMessage("Only Coins and Stone are supported by CreateCurrencyInCamp()");
			return;
		}
		
		CategoryID category = type == CurrencyID.Emblems ? CategoryID.Coins : CategoryID.StoneBricks;
		List<MatchObjectDefinition> shardpileDefs = new List<MatchObjectDefinition>();
		
		foreach(MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values)
		{
			if (def.HasCategory(category))
			{
				shardpileDefs.Add(def);
			}
		}
		
		List<MatchObjectDefinition> objectsToCreate = new List<MatchObjectDefinition>();
		
		while (amount > 0)
		{
			MatchObjectDefinition chosenDef = GetCurrencyObjectEqualToOrLessThan(shardpileDefs, amount);
		
			if (chosenDef == null)
			{
				break;
			}
			
			objectsToCreate.Add(chosenDef);
			
			amount -= (int)chosenDef.GetStrength();
		}
		
		if (objectsToCreate.Count == 0)
		{
			return;
		}
		
		// In a home area, the first object becomes a loot orb at the screen centre holding the
		// rest as treasure. Anywhere else, each object is saved as a bring-home reward.
		if(Game.InAHomeArea)
		{
			MatchObjectDefinition defToUse = objectsToCreate[0];
			objectsToCreate.RemoveAt(0);
			DrawnObject go = LootOrb.Create(defToUse.PrefabName);
			LootOrb orb = go.GetComponent<LootOrb>();
			foreach (MatchObjectDefinition currDef in objectsToCreate)
			{
				orb.AddTreasure(currDef.PrefabName);
			}
			go.SetRootPosition(GuiManager.GetScreenCenterInWorldSpace());
			go.UpdateZ(true);
		}
		else
		{
            foreach (MatchObjectDefinition currDef in objectsToCreate)
            {
                SaveLoad.AddItemToSavedBringHomeRewards(currDef.PrefabName);
            }
        }
    }

    /// <summary>
    /// Returns the definition with the largest strength that does not exceed the amount; on a tie,
    /// the first one wins. It returns null for an empty list, or when every strength is above the
    /// amount.
    /// </summary>
    public static MatchObjectDefinition GetCurrencyObjectEqualToOrLessThan(List<MatchObjectDefinition> defs, int amount)
    {
        MatchObjectDefinition objDef = null;

        foreach (MatchObjectDefinition def in defs)
        {
            if (objDef == null && def.GetStrength() <= amount)
            {
                objDef = def;
            }
            else if (def.GetStrength() <= amount && def.GetStrength() > objDef.GetStrength())
            {
                objDef = def;
            }
        }

        return objDef;
    }
}
