/*
 * Singleton that holds floating-text prefab references and currency-to-prefab names.
 * GetCurrencyFloatingText loads a currency's prefab through PrefabDB and returns null, with an
 * error, for a currency that has no mapping.
 */
using BrataRen.MergeDragons.Goals;
using UnityEngine;
using Sirenix.OdinInspector;

public class FloatingTextManager : Singleton<FloatingTextManager>
{
	[SerializeField] public UberDictionary<CurrencyID, string> CurrencyFloatingTextPrefabNames = new UberDictionary<CurrencyID, string>("CurrencyFloatingTextPrefabNames", "FloatingTextManager")
	{
		{ CurrencyID.Emblems, 		"FloatingTextPro_Emblems1" },
		{ CurrencyID.Stone, 		"FloatingTextPro_Stone1" },
		{ CurrencyID.Premium, 		"FloatingTextPro_Premium1" },
		{ CurrencyID.Energy, 		"FloatingTextPro_Energy1" },
	};
	/// <summary>
	/// Indexed by chain count, clamped to the last entry, and also picked at random for celebration
	/// text. Both uses need it to be non-empty.
	/// </summary>
	public GameObject[] ChainTextPrefabs;
	public GameObject[] PointsAmountPrefabs;
	
	public static GameObject GetCurrencyFloatingText(CurrencyID currencyID)
	{
		if(FloatingTextManager.Instance.CurrencyFloatingTextPrefabNames.ContainsKey(currencyID) == false)
		{
			GuiManager.ErrorMessage("Could not find a floating text prefab for currency ID: " + currencyID);
			return null;
		}
		return PrefabDB.GetPrefab(FloatingTextManager.Instance.CurrencyFloatingTextPrefabNames[currencyID]);
	}
	
	
}
