/*
 * The chest room dialog. While enabled it listens to VictoryChestManager.UpdatedChests and
 * refreshes on enable and on each update; it unsubscribes on disable, so a hidden room does no
 * refreshing. Each refresh gives every slot its index, redraws it, and shows its loot info button
 * only for a non-empty chest while loot box info is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_ModalVictoryChestRoom : MonoBehaviour
    {
        public List<Component_NGUI_VictoryChestRoom_ChestItem> chestItems;
        public List<Component_NGUI_LootInfoButton> lootInfoButtons;

        Component_NGUI_UITransition _transitioner;

        void OnEnable()
        {
            Debug.Log(string.Format("[BRATAREN] Setting chests in chest room"));
            global::BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.UpdatedChests += RefreshChests;
            RefreshChests();
        }

        void OnDisable()
        {
            global::BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.UpdatedChests -= RefreshChests;
        }

        public void RefreshChests()
        {
            // chestItems, lootInfoButtons and chestsInventory are all indexed from 0 to chestCount
            // - 1, so each must hold at least chestCount entries or the indexing throws.
            for (int index = 0; index < global::BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.chestCount; index++)
            {
                var chestItem = chestItems[index];
                // The index must be assigned before SetChest, which reads it to find its chest.
                chestItem.chestIndex = index;
                chestItem.SetChest();

                global::BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestVO chestInventoryItem = global::BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
                    .VictoryChestManager.chestsInventory[index];
                lootInfoButtons[index].gameObject.SetActive(chestInventoryItem.IsNotEmpty() && MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED);
            }
        }

        public void Hide()
        {
            if(_transitioner==null)
                _transitioner = GetComponent<Component_NGUI_UITransition>();
            _transitioner.Hide();
        }
    }
}
