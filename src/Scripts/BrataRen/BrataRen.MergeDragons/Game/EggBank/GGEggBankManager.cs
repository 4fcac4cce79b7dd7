/*
 * Holds the royal egg bank in static state: up to six collected egg entries and an Updated event
 * fired after changes. Eggs are added blank, given a name when opened, and all taken at once by
 * OpenBank. OpenBank grants a mystery egg only when the bank was full. Whether the feature is on,
 * and how opening is priced, come from the app config variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank {
    public class GGEggBankManager {
        public const int MaxEggs = 6;
        public static readonly List<GGEggBankItemDefinition> CollectedEggs;
        public static event Action Updated;

        private static GGEggBankVariant GetAbTestVariant() {
            return MergeDragonsAppConfig.EGG_BANK_DATA;
        }

        public static bool IsFeatureActive() => GetAbTestVariant().isEnabled;

        static GGEggBankManager() {
            // Starting with an empty handler lets Updated.Invoke run safely when nothing has
            // subscribed.
            Updated = () => { };
            CollectedEggs = new List<GGEggBankItemDefinition>();
        }

        /// <summary>
        /// Passing false lets a caller add several eggs and then fire Updated once through
        /// ConfirmUpdate.
        /// </summary>
        public static bool AddEgg(bool updateInstantly) {
            if (CollectedEggs.Count >= MaxEggs) {
                return false;
            }
            // New entries carry no name until Open assigns one.
            CollectedEggs.Add(new GGEggBankItemDefinition());
            if (updateInstantly) {
                ConfirmUpdate();
            }
            return true;
        }

        public static int GetCost() {
            var price = GetAbTestVariant().pricing;
            // Example with a price value of 10: a flat price costs 10, otherwise 4 eggs cost 40
            // and an empty bank costs 0.
            return price.isFlat ? price.value : GetCollectedEggsCount() * price.value;
        }

        public static GGRoyalEggBankContents OpenBank() {
            string[] prefabs = CollectedEggs.Select(e => e.Name).ToArray();
            // Read before Clear, because afterwards the count is zero and IsFull would return
            // false.
            bool rewardMysteryEgg = IsFull();
            CollectedEggs.Clear();
            ConfirmUpdate();
            
            return new GGRoyalEggBankContents() {
                prefabs = prefabs,
                rewardMysteryEgg = rewardMysteryEgg
            };
        }

        public static bool HasUnopenedEggs() {
            return CollectedEggs.Any(o => GGEggBankItemDefinition.IsUnopened(o.Name));
        }
        
        public static bool HasDecisionEggs() {
            return CollectedEggs.Any(o => GGEggBankItemDefinition.IsDecision(o.Name));
        }

        public static int GetCollectedEggsCount() => CollectedEggs.Count;

        public static bool IsFull() => GetCollectedEggsCount() == MaxEggs;

        public static void Open(GGEggBankItemDefinition data, string name) {
            data.Name = name;
            Updated.Invoke();
        }

        public static bool CanGetMysteryEgg() => IsFull();

        public static int GetRemainingEggCountForMysteryEgg() => MaxEggs - GetCollectedEggsCount();

        public static void ConfirmUpdate() {
            Updated.Invoke();
        }
        
        public static string GetRandomEggName() {
            return Globals.RandomElement(CollectedEggs).Name;
        }

        public static GGEggBankItemDefinition GetEggAt(int index) {
            // Indexes past the end return null, but a negative index still throws from the list
            // indexer.
            return index < CollectedEggs.Count ? CollectedEggs[index] : null;
        }

        public static void LoadEggsFromSaveData(List<string> listEggs) {
        
            CollectedEggs.Clear();
            // Extra entries are logged and dropped, and ids without a definition are skipped.
            // Later eggs therefore move up, and the bank can hold fewer eggs than listed. Updated
            // is not fired here.
            if (listEggs.Count > MaxEggs) {
                Debug.LogError($"[EggBank] Tried to load more than MaxEggs from save data, count={listEggs.Count}");
            }
            var nLoaded = Mathf.Min(listEggs.Count, MaxEggs);
            for (var i = 0; i < nLoaded; ++i) {
                if (MatchObjectDefinition.Definitions.ContainsKey(listEggs[i])) {
                    CollectedEggs.Add(new GGEggBankItemDefinition() { Name = listEggs[i]});
                }
            }
        }
    }
}
