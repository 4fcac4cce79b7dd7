/*
 * Builds drop-rate text for a loot info button and shows it through the Scrollable1Button preset
 * of ModalGeneric1ButtonDefinition. Type selects the source: a shop mystery slot list, the egg
 * bank mystery loots, one of three victory chest slots, or one of four gacha tiers. GENERIC leaves
 * whatever header and body an earlier SetObject call stored. Object definitions are expanded
 * through AddLootList and the recursive AddLootTable, and the button shows itself only when the
 * loot box info config flag is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.UI;
using UnityEngine;
// ReSharper disable All

public class Component_NGUI_LootInfoButton : MonoBehaviour
{
    public LootInfoType Type;
    private string _header;
    private string _body;

    void Start()
    {
        gameObject.SetActive(MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED);
    }

    private void SetData()
    {

        if (Type == LootInfoType.KALA_MYSTERY_ITEM)
        {
            _header = I2.Loc.LocalizationManager.GetTermTranslation("Dialogs/Smart_Timed_Shop_Kala_Mystery_Item_Label");
            _body = GetKalaMysteryItemLootInfo();
        }
        
        else if (Type == LootInfoType.EGG_BANK_MYSTERY_ITEM)
        {
            _header = MatchObjectDefinition.Definitions["EggBankMystery"].Name;
            _body = GetEggBankMysteryItemLootInfo();
        }
        else if (Type == LootInfoType.VICTORY_CHEST_1)
        {
            // The victory chest types read slots 0 to 2 of the chest inventory, so the inventory
            // must hold at least that many entries.
            SetObject(MatchObjectDefinition.Definitions[VictoryChestManager.chestsInventory[0].m_chestPrefabName]);
        }
        else if (Type == LootInfoType.VICTORY_CHEST_2)
        {
            SetObject(MatchObjectDefinition.Definitions[VictoryChestManager.chestsInventory[1].m_chestPrefabName]);
        }
        else if (Type == LootInfoType.VICTORY_CHEST_3)
        {
            SetObject(MatchObjectDefinition.Definitions[VictoryChestManager.chestsInventory[2].m_chestPrefabName]);
        }
        else if (Type != LootInfoType.GENERIC)
        {
            LiveEventGachaTierRO gachaTier;
            switch (Type)
            {
                case LootInfoType.GACHA_SMALL:
                    gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["small"];
                    break;
                case LootInfoType.GACHA_MEDIUM:
                    gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["medium"];
                    break;
                case LootInfoType.GACHA_LARGE:
                    gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["large"];
                    break;
                case LootInfoType.GACHA_EXTRA_LARGE:
                    gachaTier = GGGachaManager.GetGachaDefinition().GachaTierMap["extra_large"];
                    break;
                default:
                    // Reached by any type that is neither GENERIC nor handled above.
                    throw new ArgumentOutOfRangeException();
            }

            // Visibility is recomputed on each click; a tier whose cost is 0 or less hides the
            // button.
            gameObject.SetActive(MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED && gachaTier.Cost > 0);
            _header = MatchObjectDefinition.Definitions[gachaTier.PrefabName].Name;
            _body = GetGachaLootInfo(gachaTier);
        }
    }

    public void SetObject(MatchObjectDefinition def)
    {
        _header = def.Name;
        _body = GetObjectLootInfo(def);
    }

    /// <summary>
    /// The data is rebuilt on every click, so it reflects the definitions as they are at that
    /// moment.
    /// </summary>
    public void ShowLootInfo()
    {
        SetData();
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Scrollable1Button(_header, _body), PopupAdditionMode.STACK);
    }

    private static string GetGachaLootInfo(LiveEventGachaTierRO gachaTier)
    {
        // Example: MinResource 10 and MaxResource 20 give "10-20".
        var rewardCountText = gachaTier.MinResource + "-" + gachaTier.MaxResource;

        var lines = new List<string>
        {
            I2.Loc.ScriptLocalization.Script.LootDropRates_GuaranteedReward,
            string.Format(I2.Loc.ScriptLocalization.Script.LootDropRates_GachaEventPoints, rewardCountText),
            string.Format(I2.Loc.ScriptLocalization.Script.LootDropRates_GachaItems, 5)
        };

        var totalWeight = gachaTier.Items.Sum(item => item.Weight);

        foreach (var item in gachaTier.Items)
        {
            var chancePerDraw = item.Weight / (float) totalWeight;
            // Uses the mean of the minimum and maximum rewards as the draw count, which can be
            // fractional: 5 and 6 give 5.5.
            var selectionCount = (gachaTier.MinRewards + gachaTier.MaxRewards) / 2.0f;

            // Chance of at least one hit across the draws. Example: weights 1 and 3 give 0.25 for
            // the first item, and with 5 draws 1 − 0.75^5 ≈ 0.763 shows as 76.3%.
            var chanceInAllDraws = 1 - Math.Pow(1 - chancePerDraw, selectionCount);

            var itemDef = MatchObjectDefinition.Definitions[item.RewardId];

            lines.Add(
                string.Format(
                    "{0:0.0}% {1} {2}",
                    chanceInAllDraws * 100,
                    itemDef.Name,
                    itemDef.GetVisibleLevelTextShortParenthetical()));
        }


        return string.Join("\n", lines.ToArray());
    }

    private static string GetKalaMysteryItemLootInfo()
    {
        var lines = new List<string>()
        {
            I2.Loc.ScriptLocalization.Script.LootDropRates_SharedMysteryItemBody
        };

        var totalWeight = 0;
        // Two passes: the first sums the weights, the second turns each weight into its share.
        // Weights 2, 3 and 5 show 20.0%, 30.0% and 50.0%. An empty list adds only the intro line.
        foreach (var info in Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions)
        {
            totalWeight += info.Weight;
        }

        foreach (var info in Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions)
        {
            var chancePerDraw = info.Weight / (float) totalWeight;
            var itemDef = info.ObjectDef;
            var rewardCount = info.SaleLimitRange.ToReadableString();

            lines.Add(
                string.Format(
                    "{0:0.0}% {1} {2} ({3}x)",
                    chancePerDraw * 100,
                    itemDef.Name,
                    itemDef.GetVisibleLevelTextShortParenthetical(),
                    rewardCount));
        }


        return string.Join("\n", lines.ToArray());
    }
    
    private static string GetEggBankMysteryItemLootInfo()
    {
        var lines = new List<string>()
        {
            I2.Loc.ScriptLocalization.Script.LootDropRates_SharedMysteryItemBody
        };

        var totalWeight = 0;
        foreach (var info in GGEggBankItemDropManager.MysteryEggLoots)
        {
            totalWeight += info.weight;
        }

        // Same single-draw share as the mystery slot list, computed over the egg bank's weights
        // and drop ranges.
        foreach (var info in GGEggBankItemDropManager.MysteryEggLoots)
        {
            var chancePerDraw = info.weight / (float) totalWeight;
            var itemDef = MatchObjectDefinition.Definitions[info.prefabId];
            var rewardCount = info.rangeDrop.ToReadableString();

            lines.Add(
                string.Format(
                    "{0:0.0}% {1} {2} ({3}x)",
                    chancePerDraw * 100,
                    itemDef.Name,
                    itemDef.GetVisibleLevelTextShortParenthetical(),
                    rewardCount));
        }


        return string.Join("\n", lines.ToArray());
    }
    

    private static string GetObjectLootInfo(MatchObjectDefinition def)
    {
        var lines = new List<string>();
        
        // An object with no tap behaviour yields an empty body.
        var tapBehavior = def.TapBehavior;
        if (tapBehavior == null)
        {
            return string.Empty;
        }

        // The tap count line appears only when more than one tap is possible.
        if (def.NumTaps.Max > 1)
        {
            lines.Add(string.Format(I2.Loc.ScriptLocalization.Script.LootDropRates_TapCount, def.NumTaps.ToReadableString()));
        }

        // Bonus loot list entries are listed as guaranteed, with counts but no percentages.
        if (tapBehavior.BonusLootList != null)
        {
            lines.Add(I2.Loc.ScriptLocalization.Script.LootDropRates_GuaranteedReward);
            AddLootList(tapBehavior.BonusLootList, lines);
        }


        if (tapBehavior.CreateOnTap != null)
        {
            lines.Add(
                string.Format(I2.Loc.ScriptLocalization.Script.LootDropRates_General_Body1, tapBehavior.CreationCount_Range.ToReadableString()));
            AddLootTable(tapBehavior.CreateOnTap, lines, 1);
        }

        if (tapBehavior.BonusLoot != null)
        {
            lines.Add(
                string.Format(I2.Loc.ScriptLocalization.Script.LootDropRates_General_Body1, tapBehavior.BonusLootCount_Range.ToReadableString()));
            AddLootTable(tapBehavior.BonusLoot, lines, 1);
        }

        if (tapBehavior.BonusLoot_2 != null)
        {
            // The second bonus table shows its own chance in the intro line, but its items are
            // still listed with base probability 1.
            lines.Add(string.Format(I2.Loc.ScriptLocalization.Script.LootDropRates_General_Body2, tapBehavior.BonusLoot_2_Chance,
                tapBehavior.BonusLoot_2_CountRange.ToReadableString()));
            AddLootTable(tapBehavior.BonusLoot_2, lines, 1);
        }

        return string.Join("\n", lines.ToArray());
    }

    private static void AddLootList(LootListDefinition loot, ICollection<string> result)
    {
        foreach (var pair in loot.Items)
        {
            // Example: an item with Count 3 shows as its name followed by "(3x)".
            result.Add(string.Format("{0} ({1}x)", MatchObjectDefinition.Definitions[pair.ItemID].Name, pair.Count));
        }
    }

    private static void AddLootTable(LootTable loot, ICollection<string> result, float baseProbability)
    {
        // The formula treats entries as tried in order until one hits. Each entry's chance is its
        // own chance times the chance that all earlier entries missed, scaled by the base.
        // Example: chances 0.5 then 0.4 give 50.0% and 0.4 × 0.5 = 20.0%.
        var invertedProbabilitySoFar = 1f;
        foreach (var pair in loot.GetAllLootPairs())
        {
            var probability = pair.DropChanceModifiedByABTest * invertedProbabilitySoFar * baseProbability;
            invertedProbabilitySoFar *= 1 - pair.DropChanceModifiedByABTest;

            // Sub-tables recurse with this entry's probability as their base, so nested items show
            // absolute percentages. A sub-table reached at 0.2 scales all its entries by 0.2.
            if (pair.m_subLootTable != null)
            {
                AddLootTable(pair.m_subLootTable, result, probability);
            }
            else
            {
                var subjectDef = MatchObjectDefinition.Definitions[pair.m_objectDefinitionID];
                result.Add(string.Format("{0:0.0}% {1} {2}", probability * 100, subjectDef.Name,
                    subjectDef.GetVisibleLevelTextShortParenthetical()));
            }
        }
    }
}
