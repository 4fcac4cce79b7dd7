/*
 * Fills a four-tier gacha popup (small, medium, large, extra_large) for the current live event.
 * InitFromDefinition sets the title and chance text and loads the event atlas for the resource
 * icons. It then gathers every tier prefab and reward id and loads them asynchronously. In that
 * load callback it fills in costs, tier icons, reward point ranges, and up to two possible reward
 * icons per tier. Reward points come from a tier's own resource bounds, or else from the tap
 * behavior's loot tables. Update keeps the small cost showing 0 while the gacha is free. Each buy
 * button hides the popup and asks GGGachaManager to purchase its tier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.Goals;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_Gacha : MonoBehaviour, IModalDialog
{
    /// <summary>
    /// Fetched in Awake; Hide fetches it again if it is still null.
    /// </summary>
    private Component_NGUI_UITransition _transition;

    // components of the popup view
    public UILabel TitlePopup;

    public UILabel resourceRewardCountLabel_Small;
    public UILabel resourceRewardCountLabel_Medium;
    public UILabel resourceRewardCountLabel_Large;
    public UILabel resourceRewardCountLabel_ExtraLarge;

    public UILabel costLabel_Small;
    public UILabel costLabel_Medium;
    public UILabel costLabel_Large;
    public UILabel costLabel_ExtraLarge;

    public UISprite[] resourceIcons;

    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Small;
    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Medium;
    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_Large;
    public Component_NGUI_DrawnObjectIcon[] possibleRewardIcons_ExtraLarge;

    // small
    public Component_NGUI_DrawnObjectIcon gachaItemIcon_Small;

    // medium
    public Component_NGUI_DrawnObjectIcon gachaItemIcon_Medium;

    // large
    public Component_NGUI_DrawnObjectIcon gachaItemIcon_Large;

    // XL
    public Component_NGUI_DrawnObjectIcon gachaItemIcon_ExtraLarge;

    public UILabel ChanceLabel;

    /// <summary>
    /// Kept so Update can show the real cost once the free period ends; it is 0 until the prefab
    /// load callback sets it.
    /// </summary>
    private int smallGachaCost;

    private void Awake()
    {
        _transition = GetComponent<Component_NGUI_UITransition>();
    }

    private void Update()
    {
        // Runs every frame and overrides the small cost text set by the load callback.
        if (GGGachaManager.IsGachaFree())
        {
            costLabel_Small.text = "0";
        }
        else
        {
            costLabel_Small.text = smallGachaCost.ToString();
        }
    }

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        LiveEventGachaRO gachaDefinition = GGGachaManager.GetGachaDefinition();
        // Without a gacha definition the popup keeps its existing labels and icons.
        if (gachaDefinition == null) return;
        
        GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
        TitlePopup.text = string.Format(ScriptLocalization.Script.Thanksgiving_Event_Gacha_Title, currentEvent.EventName);
        // The chance count is fixed at 5 here.
        ChanceLabel.text = string.Format(ScriptLocalization.Script.XChances, 5);

        var eventAtlasName = currentEvent.GetEventAtlasName();
        if (!String.IsNullOrEmpty(eventAtlasName))
        {
            // The atlas loads asynchronously, and the callback reads the current event again for
            // the sprite name.
            PrefabDB.GetPrefabAsync<GameObject>(eventAtlasName, (atlasObj) =>
            {
                if (atlasObj != null)
                {
                    foreach (var icon in resourceIcons)
                    {
                        if (icon != null)
                        {
                            icon.atlas = atlasObj.GetComponent<UIAtlas>();
                            icon.spriteName = GGEventManager.GetCurrentEvent().GetEventResourceIconSpriteName();
                        }
                    }
                }
            });
        }

        // The list is deduplicated, so a prefab shared by two tiers, or by a tier and a reward, is
        // requested once.
        List<string> spawnPrefabNames = new List<string>();
        foreach (var kvp in gachaDefinition.GachaTierMap)
        {
            if (!spawnPrefabNames.Contains(kvp.Value.PrefabName))
            {
                spawnPrefabNames.Add(kvp.Value.PrefabName);
            }

            if (kvp.Value.Items != null)
            {
                foreach (LiveEventGachaEntryRO entry in kvp.Value.Items)
                {
                    if (!spawnPrefabNames.Contains(entry.RewardId))
                    {
                        spawnPrefabNames.Add(entry.RewardId);
                    }
                }
            }
        }

        PrefabDB.GetPrefabsAsync<GameObject>(spawnPrefabNames, possibleSpawnObjects =>
        {
            // All four tier keys must exist in GachaTierMap for the icons and labels to be filled.
            var smallGacha = gachaDefinition.GachaTierMap["small"];
            var mediumGacha = gachaDefinition.GachaTierMap["medium"];
            var largeGacha = gachaDefinition.GachaTierMap["large"];
            var xlGacha = gachaDefinition.GachaTierMap["extra_large"];

            if (xlGacha.Items == null)
            {
                // When the extra-large tier lists no items, the chance label's parent is hidden.
                ChanceLabel.transform.parent.gameObject.SetActive(false);
            }
            costLabel_Small.text = smallGacha.Cost.ToString();
            costLabel_Medium.text = mediumGacha.Cost.ToString();
            costLabel_Large.text = largeGacha.Cost.ToString();
            costLabel_ExtraLarge.text = xlGacha.Cost.ToString();

            smallGachaCost = smallGacha.Cost;

            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[smallGacha.PrefabName].PrefabName, gachaItemIcon_Small, false);
            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[mediumGacha.PrefabName].PrefabName, gachaItemIcon_Medium, false);
            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[largeGacha.PrefabName].PrefabName, gachaItemIcon_Large, false);
            DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[xlGacha.PrefabName].PrefabName, gachaItemIcon_ExtraLarge, false);

            // Small and medium show only the minimum with a plus sign; large and extra large show
            // min-max. For example, min 10 and max 40 give "10-40".
            resourceRewardCountLabel_Small.text = String.Format("{0}+", GetRewardPoints(smallGacha));
            resourceRewardCountLabel_Medium.text = String.Format("{0}+", GetRewardPoints(mediumGacha));
            resourceRewardCountLabel_Large.text = String.Format("{0}-{1}", GetRewardPoints(largeGacha), GetRewardPoints(largeGacha, true));
            resourceRewardCountLabel_ExtraLarge.text = String.Format("{0}-{1}", GetRewardPoints(xlGacha), GetRewardPoints(xlGacha, true));

            int rewardIndex = 0;
            // Each possibleRewardIcons array needs at least two slots, since up to two names are
            // returned.
            foreach (var prefabName in GetRewardPrefabNames(smallGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(prefabName, possibleRewardIcons_Small[rewardIndex++], false);
            }

            rewardIndex = 0;
            foreach (var prefabName in GetRewardPrefabNames(mediumGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(prefabName, possibleRewardIcons_Medium[rewardIndex++], false);
            }

            rewardIndex = 0;
            foreach (var prefabName in GetRewardPrefabNames(largeGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(prefabName, possibleRewardIcons_Large[rewardIndex++], false);
            }

            rewardIndex = 0;
            foreach (var prefabName in GetRewardPrefabNames(xlGacha, 2))
            {
                DrawnObject.CreateIcon_ForNGUI(prefabName, possibleRewardIcons_ExtraLarge[rewardIndex++], false);
            }
        });
    }

    /// <summary>
    /// If the tier lists items, returns the first limit reward ids in order. Otherwise it scrapes
    /// the tap behavior's prefabs, keeps those worth 0 on Activate, and ranks them.
    /// </summary>
    private static IEnumerable<string> GetRewardPrefabNames(LiveEventGachaTierRO gacha, int limit)
    {
        if (gacha.Items != null)
        {
            return gacha.Items.Select(i => i.RewardId).Take(limit);
        }

        var onTapBehaviorDefinition = MatchObjectDefinition.Definitions[gacha.PrefabName]?.TapBehavior;
        
        // A tier prefab with no tap behavior yields no reward icons.
        if (onTapBehaviorDefinition == null) {
            return new string[]{};
        }


        var bonusLootNames =
            onTapBehaviorDefinition
                .ScrapePrefabNames()
                .Select((n) => MatchObjectDefinition.Definitions[n])
                .Where((d) => GGEventManager.GetActionRewardValue(GameActionTypeID.Activate, d) == 0)
                .ToList();

        bonusLootNames.Sort((e1, e2) =>
        {
            // Higher category sorts first (Dragons 3, Nests 2, Eggs 1, others 0). Ties go to the
            // higher TakeHomeCost, and Math.Sign reduces that difference to -1, 0 or 1.
            var categoryPriorityDifference = GetCategoryValue(e2) - GetCategoryValue(e1);
            return categoryPriorityDifference != 0
                ? categoryPriorityDifference
                : Math.Sign(e2.TakeHomeCost - e1.TakeHomeCost);
        });

        return bonusLootNames.Select(d => d.PrefabName).Take(limit);
    }

    private static int GetCategoryValue(MatchObjectDefinition def)
    {
        // An object in several categories scores its highest match, since Dragons is checked
        // first.
        if (def.HasCategory(CategoryID.Dragons)) return 3;
        if (def.HasCategory(CategoryID.Nests)) return 2;
        if (def.HasCategory(CategoryID.Eggs)) return 1;
        return 0;
    }

    private static int EvaluateRange(RangeI value, bool max)
    {
        return max ? value.Max : value.Min;
    }

    // Worst case calculation. Instead of making the event take the leftmost value, assumes max for everything along the way.
    // This is likely to result in over-estimation, but it's a corner case that we want to over-compensate for.
    private static int GetRewardPoints(LiveEventGachaTierRO gacha, bool max = false)
    {
        int resourceReward = max ? gacha.MaxResource : gacha.MinResource;

        // A positive resource bound on the tier wins, and the tap behavior is not consulted.
        if (resourceReward > 0) return resourceReward;

        var onTapDef = MatchObjectDefinition.Definitions[gacha.PrefabName]?.TapBehavior;
        
        if (onTapDef == null) return 0;

        // Each loot table's per-item value is multiplied by its count range, and the loot list
        // total is added. For example, a creation item worth 4 with NumTaps 1-3 and CreationCount
        // 2-5 gives 4*1*2=8 at minimum and 4*3*5=60 at maximum.
        return GetRewardForLootTable(onTapDef.CreateOnTap, max) * EvaluateRange(onTapDef.CreationCount_Range, max) +
               GetRewardForLootTable(onTapDef.BonusLoot, max) * EvaluateRange(onTapDef.BonusLootCount_Range, max) +
               GetRewardForLootList(onTapDef.BonusLootList, max);
    }

    private static int GetRewardForLootTable(LootTable lt, bool max)
    {
        // Only the table's default loot prefab is valued, not its other entries.
        if (lt == null) return 0;
        var prefabName = lt.GetDefaultLootPrefab();
        MatchObjectDefinition spawnTargetDef = MatchObjectDefinition.Definitions[prefabName];
        return GGEventManager.GetActionRewardValue(GameActionTypeID.Activate, spawnTargetDef) * EvaluateRange(spawnTargetDef.NumTaps, max);
    }

    private static int GetRewardForLootList(LootListDefinition ll, bool max)
    {
        if (ll == null) return 0;

        int sum = 0;
        foreach (var itemAmount in ll.Items)
        {
            MatchObjectDefinition spawnTargetDef = MatchObjectDefinition.Definitions[itemAmount.ItemID];
            // Each list item adds its Activate value times its tap count times its Count.
            sum += GGEventManager.GetActionRewardValue(GameActionTypeID.Activate, spawnTargetDef) * EvaluateRange(spawnTargetDef.NumTaps, max) * itemAmount.Count;
        }
        return sum;
    }

    public void OnSmallGachaClicked()
    {
        // The popup hides before the purchase request, and OnPurchase does nothing with the
        // result.
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.Small, OnPurchase);
    }

    public void OnMediumGachaClicked()
    {
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.Medium, OnPurchase);
    }

    public void OnLargeGachaClicked()
    {
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.Large, OnPurchase);
    }

    public void OnExtraLargeGachaClicked()
    {
        Hide();
        GGGachaManager.TryPurchaseGacha(GGGachaManager.GachaLevel.ExtraLarge, OnPurchase);
    }

    private void OnPurchase(bool success)
    {
    }

    public void Hide()
    {
        // Covers Hide being called before Awake has cached the transition.
        if (_transition == null)
        {
            _transition = GetComponent<Component_NGUI_UITransition>();
        }

        _transition.Hide();
    }
}
