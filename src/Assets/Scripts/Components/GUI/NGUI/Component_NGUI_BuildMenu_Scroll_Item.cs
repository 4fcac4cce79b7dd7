using UnityEngine;
using BrataRen.MergeDragons;

/// <summary>
/// A building in the build menu: its icon, name and cost; a tap buys it into a free cell of the camp.
/// </summary>
public class Component_NGUI_BuildMenu_Scroll_Item : MonoBehaviour
{
	public Component_NGUI_DrawnObjectIcon m_drawnItemIcon;
	public UILabel m_itemName;
	public UILabel m_cost;
	public GameObject m_container_lockedItems;
	public UILabel m_unlockStarCount;

	[System.NonSerialized]
	public BuildMenu_ItemDefinition m_itemDefinition;

	public void SetInfo(BuildMenu_ItemDefinition def)
	{
		m_itemDefinition = def;
		if (m_drawnItemIcon != null && m_drawnItemIcon.HasDrawnObject == false)
		{
			DrawnObject.CreateIcon_ForNGUI(def.PrefabName, m_drawnItemIcon);
		}
		m_itemName.text = def.ObjectDef.Name;
		UpdateInfo();
	}

	public void UpdateInfo()
	{
		m_cost.text = m_itemDefinition.Cost.ToString();
		m_cost.color = Currencies.CanAfford(m_itemDefinition.CurrencyType, m_itemDefinition.Cost) ? Color.white : Color.red;
		if (m_container_lockedItems != null) m_container_lockedItems.SetActive(m_itemDefinition.Locked);
		if (m_unlockStarCount != null) m_unlockStarCount.text = m_itemDefinition.StarsToUnlock.ToString();
	}

	public void Event_Pressed()
	{
		if (m_itemDefinition.Locked) return;

		if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, m_itemDefinition.Cost))
		{
			if (m_itemDefinition.CurrencyType == CurrencyID.Premium)
			{
				Currencies.ShowNotEnoughPremiumCurrency();
			}
			GGAnalyticsHelper.SendStoreFunnelEvent("build_shop", "fail", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
			return;
		}

		DrawnObject built = DrawnObject.CreateInFreeCell(m_itemDefinition.PrefabName, availablePrefab: PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"));
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop, 1f);
		CameraManager.Instance.SetFollowTarget(built);

		Currencies.Charge(m_itemDefinition.CurrencyType, m_itemDefinition.Cost, EnumEconSpendType.BUY_ITEM, m_itemDefinition.ObjectDef);
		Track.PurchasedStoreOrBuildItem(m_itemDefinition.PrefabName, m_itemDefinition.Cost, m_itemDefinition.CurrencyType);
		GGAnalyticsHelper.SendStoreFunnelEvent("build_shop", "success", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");

		Component_NGUI_BuildMenu.UpdateAllMenuItems();
		Currencies.UpdateShopPips();
	}
}
