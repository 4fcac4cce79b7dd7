/*
 * Drives a choice between egg content slots. GetEgg rolls an egg name for a slot once and caches
 * it. Select records the chosen slot and raises Updated only when the slot changes. Submit opens
 * ProcessedEgg with the chosen slot's egg, then resets the selection and the cache. All slots
 * share one cache, so each slot's roll is checked against the eggs already given to the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public class GGDecisionEggManager
    {
        public static event Action Updated = () => { };

        public static GGEggBankItemDefinition ProcessedEgg = null;
        public static EggContentSlot SelectedSlot = EggContentSlot.None;
        private static Dictionary<EggContentSlot, string> _eggContentCache = new Dictionary<EggContentSlot, string>();

        public static void Select(EggContentSlot value)
        {
            if (SelectedSlot != value)
            {
                SelectedSlot = value;
                Updated();
            }
        }

        public static string GetEgg(EggContentSlot slot)
        {
            if (!_eggContentCache.ContainsKey(slot))
            {
                string eggName = null;
                // The first check fails on null, so at least one roll happens, and there are at
                // most ten. If all ten fail, the last roll is cached anyway, even if it is null or
                // a duplicate.
                for (int i = 0; !Acceptable(eggName) && i < 10; eggName = GetEggNameForSlot(slot), i++) ;
                _eggContentCache[slot] = eggName;
            }

            return _eggContentCache[slot];
        }

        /// <summary>
        /// Resolves in order. A Dupe selector with collected eggs picks a random collected egg. A
        /// Type that is a definition key gives that prefab. Otherwise Type is read as
        /// comma-separated categories.
        /// </summary>
        public static string GetEggNameForSlot(EggContentSlot slot)
        {
            var eggContent = GGEggBankItemDropManager.GetEggContent(slot);
            if (eggContent.Selector == SpecialSelector.Dupe && GGEggBankManager.GetCollectedEggsCount() > 0)
            {
                return GGEggBankManager.GetRandomEggName();
            }
            else if (MatchObjectDefinition.Definitions.ContainsKey(eggContent.Type))
            {
                return MatchObjectDefinition.Definitions[eggContent.Type].PrefabName;
            }
            else
            {
                var definitions = MatchObjectDefinition.GetDefinitionsForCategories(eggContent.Type.Split(','));
                if (definitions.Count == 0)
                {
                    return null;
                }
                else if (eggContent.Selector == SpecialSelector.Purchased ||
                         eggContent.Selector == SpecialSelector.PurchasedWeighted)
                {
                    var sample = new Dictionary<MatchObjectDefinition, float>();
                    foreach (var definition in definitions)
                    {
                        var count = PurchaseHistoryManager.GetPurchaseCount(definition.Name);
                        if (count > 0)
                        {
                            // With Purchased, every bought definition weighs 1. With
                            // PurchasedWeighted, the purchase count is the weight, so counts 3 and
                            // 1 give weights 3 and 1.
                            sample.Add(definition, eggContent.Selector != SpecialSelector.PurchasedWeighted ? 1 : count);
                        }
                    }

                    if (sample.Count > 0)
                    {
                        return Globals.RandomElementWeighted(sample).PrefabName;
                    }
                }

                // Used when the selector is not purchase-based or when none of the candidates has
                // been bought.
                return Globals.RandomElement(definitions).PrefabName;
            }
        }

        private static bool Acceptable(string eggName)
        {
            // Rejects null, names already cached for another slot, and the unopened and decision
            // eggs, so one choice cannot yield another jeweled egg.
            return eggName != null
                   && !_eggContentCache.Values.Contains(eggName)
                   && !GGEggBankItemDefinition.IsUnopened(eggName)
                   && !GGEggBankItemDefinition.IsDecision(eggName);
        }

        public static bool Submit()
        {
            if (SelectedSlot == EggContentSlot.None)
            {
                return false;
            }
            else
            {
                GGEggBankManager.Open(ProcessedEgg, GetEgg(SelectedSlot));
                SelectedSlot = EggContentSlot.None;
                // Clearing the cache makes the next decision roll new eggs for every slot.
                _eggContentCache.Clear();
                return true;
            }
        }
    }
}
