/*
 * Shows three tick marks on the mystery-item panel. Once three or more entries are saved, tick i
 * is on when slot i's purchases reach its sale limit.
 */
using UnityEngine;
using BrataRen.MergeDragons.Saving;

public class Component_NGUI_TimedShopMenu_Mystery_Item : MonoBehaviour
{
    public GameObject[] TickGameObjects;

    public void RefreshTicks()
    {
        if (ShopSaveManager.SmartTimedShopEntries.Count >= 3)
        {
            for (int i = 0; i < 3; i++)
            {
                SaveData_TimedShopEntry tempEntry = ShopSaveManager.SmartTimedShopEntries[i];
                TickGameObjects[i].SetActive(tempEntry.m_timesPurchased >= tempEntry.m_saleLimit);
            }
        }
    }
}
