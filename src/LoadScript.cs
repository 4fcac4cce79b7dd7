/*
 * Tracks loading-screen progress as a weighted sum over a fixed list of load steps. The first
 * IncLoadProgress call builds the list and gives each step a share of the bar equal to its weight
 * divided by the total weight. Each later report sets one step's finished fraction, and the bar
 * shows the sum of fraction times share across all steps. CleanUpAfterLoad shows a full bar and
 * releases the list. The list, the total weight and the initialized flag are static and shared by
 * all callers.
 */
using System.Collections.Generic;
using UnityEngine;

/// Class that contains information for an individual load script which
/// is involved with Gameloader and Game initialization. Used to
/// approximate how long the loading screen will be and how full the
/// loading bar should be. 
public class LoadScript 
{
	public LoadScriptID m_scriptID;
	/// <summary>
	/// Relative cost of the step; only its ratio to TotalLoadWeight matters.
	/// </summary>
	public float m_loadWeight;
	
	//Set outside of load scripts.
	public float m_loadBarAmount;
	/// <summary>
	/// Finished fraction of this step, normally 0 to 1; each report replaces it rather than adding
	/// to it.
	/// </summary>
	public float m_percentComplete;

	/// <summary>
	/// For example, a step of weight 6 out of 47 that is half done contributes 0.5 × 6/47 ≈ 0.064
	/// of the bar.
	/// </summary>
	public float CurrentContributionToBarFill
	{
		get { return m_percentComplete * m_loadBarAmount; }
	}
	
	public static List<LoadScript> Scripts = new List<LoadScript> ();
	public static float TotalLoadWeight = 0;
	
	public LoadScript (LoadScriptID id, float loadWeight)
	{
        m_scriptID = id;
        m_loadWeight = loadWeight;
    }

	/// <summary>
	/// Shows a full bar whatever the per-step fractions are, then empties the list and drops it.
	/// </summary>
	public static void CleanUpAfterLoad()
	{
		FinishLoadProgress ();
		
		Scripts.Clear();
		Scripts = null;
	}

	static void InitLoadScriptObjects()
	{
		m_initialized = true;

        // These weights add up to 47, so MatchObjectDefinitions (6) fills about 12.8% of the bar
        // and each 0.2 step about 0.4%. Shares are worked out in a second pass because each one
        // needs the finished total.
        Scripts.Add(new LoadScript(LoadScriptID.ABTest, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.Events, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.Billing, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.Globals, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.LocText, 1f));	
		Scripts.Add(new LoadScript(LoadScriptID.TomeTips, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.PrimeTilesets, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.Currencies, 1f));
		
		Scripts.Add(new LoadScript(LoadScriptID.LootTables, 2f));
		Scripts.Add(new LoadScript(LoadScriptID.MatchRecipes, 2f));
		Scripts.Add(new LoadScript(LoadScriptID.MatchObjectDefinitions, 6f));
		Scripts.Add(new LoadScript(LoadScriptID.ProjectileDefinitions, 2f));
		
		Scripts.Add(new LoadScript(LoadScriptID.MonsterDefinitions, 4f));
		
		Scripts.Add(new LoadScript(LoadScriptID.EnemyDefinitions, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.EnemyScenarioDefinitions, 1f));

		Scripts.Add(new LoadScript(LoadScriptID.LevelData, 3f));
		
		Scripts.Add(new LoadScript(LoadScriptID.BuildMenu_ItemDefinitions, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.ShopMenu_ItemDefinitions, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.Goals, 3f));
		Scripts.Add(new LoadScript(LoadScriptID.Shouts, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.RetentionChests, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.EggNestChestMap, 0.5f));
		Scripts.Add(new LoadScript(LoadScriptID.MatchRecipeCleanup, 1f));
		
		Scripts.Add(new LoadScript(LoadScriptID.LoadPlayerData, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.LoadSettings, 0.2f));
		Scripts.Add(new LoadScript(LoadScriptID.LoadAllOwnedMonsters, 1f));
		Scripts.Add(new LoadScript(LoadScriptID.LoadTutorial, 0.5f));
		Scripts.Add(new LoadScript(LoadScriptID.LoadObjectDefState, 2f));
		Scripts.Add(new LoadScript(LoadScriptID.LoadInnerMetrics, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.TimedShopMenu_ItemDefinitions, 1f));
        Scripts.Add(new LoadScript(LoadScriptID.SleepingTimeData, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.CinematicsData, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.EggBankItemDropData, 0.2f));
		Scripts.Add(new LoadScript(LoadScriptID.LoadAudioManager, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.LoadEggBank, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.LoadPurchaseHistory, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.LoadWorldMap, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.LoadBreeds, 0.2f));
        Scripts.Add(new LoadScript(LoadScriptID.AssetMap, 1f));
        Scripts.Add(new LoadScript(LoadScriptID.AssetBundles, 1f));
        
		//Determine total load weight.
		foreach (LoadScript load in Scripts)
			TotalLoadWeight += load.m_loadWeight;
		
		//Determine contribution to percentage.
		foreach (LoadScript load in Scripts)
            load.m_loadBarAmount = load.m_loadWeight / TotalLoadWeight;
	}

	/// <summary>
	/// The default fraction of 1 marks the step finished; pass a smaller value to report partial
	/// progress. An unknown ID leaves every step unchanged, but the bar is still recomputed and
	/// pushed. With no GameLoader instance, progress is tracked but nothing is shown.
	/// </summary>
	public static void IncLoadProgress(LoadScriptID scriptID, float percentOfScriptLoaded = 1f)
	{
		//Init load scripts if not initialized.
		if(!m_initialized)
            InitLoadScriptObjects();
		
		UpdateLoadProgressOfScript(scriptID, percentOfScriptLoaded);
		
		float calcPercentageComplete = GetTotalLoadProgress ();
		
		if (GameLoader.Instance != null)
			GameLoader.Instance.SetLoadProgressTo (calcPercentageComplete);
	}

	public static void FinishLoadProgress()
	{
		if (GameLoader.Instance != null)
			GameLoader.Instance.SetLoadProgressTo (1f);
	}
	
	static void UpdateLoadProgressOfScript(LoadScriptID id, float percentComplete)
	{
        // Stops at the first entry whose ID matches.
        foreach (LoadScript scriptData in Scripts)
        {
            if (scriptData.m_scriptID == id)
            {
                scriptData.m_percentComplete = percentComplete;
                return;
            }
        }
        GuiManager.ErrorMessage("Script not present in LoadScript.cs: " + id);      
	}
	
	/// <summary>
	/// The shares sum to about 1, so while each fraction stays within 0 to 1 the result runs from 0
	/// to about 1.
	/// </summary>
	static float GetTotalLoadProgress()
	{
		float totalLoadProgress = 0;
        foreach (LoadScript script in Scripts)
            totalLoadProgress += script.CurrentContributionToBarFill;

		return totalLoadProgress;
	}
	
	public static bool m_initialized = false; 
}
