/*
 * Handles the emblem-hit-UI event by crediting the Emblems currency with the drawn object's
 * Strength, truncated to int. Any positive return value is passed to the remainder handler at the
 * coin bar icon's world position.
 */
using UnityEngine;

public class Component_MagicEmblem : MonoBehaviour
{
    public void Event_EmblemHitUI()
    {
        DrawnObject drawnObject = GetComponent<DrawnObject>();

        int rejectedPts = Currencies.Credit(CurrencyID.Emblems, (int)drawnObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, drawnObject);

        if (rejectedPts > 0)
        {
            try
            {
                Globals.HandleCurrencyRemainderCreation(GuiManager.GetWorldPositionOfGUI(Singleton<InLevel_UIEventHandler>.Instance.Bar_Coins.m_iconSprite.gameObject), "Magic_Coin_Overflow", rejectedPts);
            }
            catch (System.Exception error)
            {
                // Failures in remainder creation are recorded instead of thrown, so the credit
                // above stays applied.
                Globals.RecordException(error);
            }

        }
    }
}
