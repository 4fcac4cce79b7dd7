/*
 * When a stone reaches the UI, credits its Strength, truncated to an int, as stone currency and
 * spawns any overflow at the stone bar icon.
 */
using UnityEngine;

public class Component_Stone : MonoBehaviour {
	public void Event_StoneHitUI() {
		DrawnObject stoneObject = GetComponent<DrawnObject>();
		int overflow = Currencies.Credit(CurrencyID.Stone, (int) stoneObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, stoneObject);
		if (overflow > 0) {
			Globals.HandleCurrencyRemainderCreation(GuiManager.GetWorldPositionOfGUI(Singleton<InLevel_UIEventHandler>.Instance.Bar_Stone.m_iconSprite.gameObject), "Stone_Overflow", overflow);
		}
	}
}
