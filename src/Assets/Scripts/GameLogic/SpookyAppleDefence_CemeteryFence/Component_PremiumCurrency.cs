using UnityEngine;

// A premium currency (gem) pickup: when it reaches the gem bar the player is credited its strength;
// what the wallet cannot hold drops back on the board as the same object.
public class Component_PremiumCurrency : MonoBehaviour {
	public void Event_PremiumCurrencyHitUI() {
		DrawnObject gemObject = GetComponent<DrawnObject>();
		int overflow = Currencies.Credit(CurrencyID.Premium, (int) gemObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, gemObject);
		if (overflow > 0) {
			Globals.HandleCurrencyRemainderCreation(GuiManager.GetWorldPositionOfGUI(Singleton<InLevel_UIEventHandler>.Instance.Bar_Premium.m_iconSprite.gameObject), gemObject.Definition.PrefabName, overflow);
		}
	}
}
