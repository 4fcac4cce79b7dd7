using UnityEngine;

// An energy (life orb) pickup: when it reaches the energy bar the player is credited its strength;
// what the wallet cannot hold drops back on the board as the same object.
public class Component_Energy : MonoBehaviour {
	public void Event_EnergyHitUI() {
		DrawnObject energyObject = GetComponent<DrawnObject>();
		int overflow = Currencies.Credit(CurrencyID.Energy, (int) energyObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, energyObject);
		if (overflow > 0) {
			Globals.HandleCurrencyRemainderCreation(GuiManager.GetWorldPositionOfGUI(Singleton<InLevel_UIEventHandler>.Instance.Bar_Energy.m_iconSprite.gameObject), energyObject.Definition.PrefabName, overflow);
		}
	}
}
