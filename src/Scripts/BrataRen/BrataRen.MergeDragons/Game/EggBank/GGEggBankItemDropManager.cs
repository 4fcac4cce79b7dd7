/*
 * Loads the egg bank tables from three spreadsheet text files into static collections and draws
 * weighted random results from them. Init must run before any draw: it fills drop chances per
 * event, egg content per slot and the mystery egg loot list. Nothing is ever cleared, so a second
 * call appends every row again. A drop event becomes an egg count by weighting each listed count
 * by its chance and giving the leftover probability to zero eggs. Egg content and mystery loot are
 * drawn from their rows through Globals' weighted picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank {
    
    public static class GGEggBankItemDropManager {
        /// <summary>
        /// Chance rows per drop event. An event with no parsed rows has no key here, so a draw for
        /// it throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<GGEggBankItemDropEvent, List<GGEggBankItemDropChanceData>>
            DropChances = new Dictionary<GGEggBankItemDropEvent, List<GGEggBankItemDropChanceData>>();

        public static readonly List<GGEggBankMysteryEggLootData> MysteryEggLoots = new List<GGEggBankMysteryEggLootData>();

        /// <summary>
        /// Content rows per slot. GetEggContent throws KeyNotFoundException for a slot that has no
        /// rows.
        /// </summary>
        private static readonly Dictionary<EggContentSlot, List<GGEggBankEggContentData>> EggContent =
            new Dictionary<EggContentSlot, List<GGEggBankEggContentData>>();

        private const string DropRatesDataFileName = "_Data_EggBankDropRates";
        private const string EggContentDataFileName = "_Data_EggBankEggContent";
        private const string MysteryEggContentDataFileName = "_Data_EggBankMysteryItems";

        public static void Init() {
            // Parse data from excel sheets
            ParseDropRates();
            ParseEggContent();
            ParseMyteryEggContent();
        }

        private static void ParseMyteryEggContent() {
            var database = new ExcelTextDatabase(new[] {
                MysteryEggContentDataFileName
            });

            foreach (ExcelRow row in database.Rows) {
                var loot = new GGEggBankMysteryEggLootData {
                    saveId = (string)row["Save ID"],
                    prefabId = (string)row["Prefab ID"],
                    weight = (int)row["Weight"],
                    rangeDrop = new RangeI((int)row["Min Drops"], (int)row["Max Drops"])
                };
                MysteryEggLoots.Add(loot);
            }
        }

        private static void ParseDropRates() {
            var database = new ExcelTextDatabase(new[] {
                DropRatesDataFileName
            });

            foreach (ExcelRow row in database.Rows) {
                var eventString = (string)row["Event"];
                GGEggBankItemDropEvent dropEvent;
                switch (eventString) {
                    case "Daily Chest":
                        dropEvent = GGEggBankItemDropEvent.DailyChest;
                        break;
                    case "Kala":
                        dropEvent = GGEggBankItemDropEvent.Kala;
                        break;
                    default:
                        dropEvent = GGEggBankItemDropEvent.None;
                        break;
                }
                // Unrecognized event names are logged and skipped, rather than stored under None
                // as unknown slots are in ParseEggContent.
                if (dropEvent == GGEggBankItemDropEvent.None) {
                    Debug.LogWarning($"Parsing egg bank drop chances: event {eventString} not recognized!");
                    continue;
                }
                var chance = (float)row["Chance"];
                var eggCount = (int)row["Count"];
                var dropChance = new GGEggBankItemDropChanceData() {
                    Chance = chance,
                    Count = eggCount
                };
                // Rows for the same event accumulate in file order. GetSpawnedEggCount later keys
                // them by Count, so each count may appear only once per event.
                if (DropChances.ContainsKey(dropEvent)) {
                    DropChances[dropEvent].Add(dropChance);
                } else {
                    DropChances[dropEvent] = new List<GGEggBankItemDropChanceData> {dropChance};
                }
            }
        }

        private static void ParseEggContent() {
            var database = new ExcelTextDatabase(new[] {
                EggContentDataFileName
            });

            foreach (ExcelRow row in database.Rows) {
                EggContentSlot slot;
                switch ((string)row["Slot"]) {
                    case "Unopened":
                        slot = EggContentSlot.Unopened;
                        break;
                    case "Decision:1":
                        slot = EggContentSlot.Decision1;
                        break;
                    case "Decision:2":
                        slot = EggContentSlot.Decision2;
                        break;
                    case "Decision:3":
                        slot = EggContentSlot.Decision3;
                        break;
                    default:
                        // Unknown Slot text is kept under None, not skipped.
                        slot = EggContentSlot.None;
                        break;
                }
                var type = (string)row["Type"];
                SpecialSelector selector;
                switch ((string)row["Misc"]) {
                    case "Dupe":
                        selector = SpecialSelector.Dupe;
                        break;
                    case "Unweighted":
                        selector = SpecialSelector.Purchased;
                        break;
                    case "Weighted":
                        selector = SpecialSelector.PurchasedWeighted;
                        break;
                    default:
                        selector = SpecialSelector.None;
                        break;
                }
                float chance = (float)row["Chance"];
                var eggContentData = new GGEggBankEggContentData() {
                    Type = type,
                    Selector = selector,
                    Chance = chance
                };
                if (EggContent.ContainsKey(slot)) {
                    EggContent[slot].Add(eggContentData);
                } else {
                    EggContent[slot] = new List<GGEggBankEggContentData>() {
                        eggContentData
                    };
                }
            }
        }

        /// <summary>
        /// Rolls item drop chances for egg bank
        /// </summary>
        /// <param name="dropEvent">a particular item drop event</param>
        /// <returns>List of eggs' prefabIds to spawn</returns>
        public static List<String> TrySpawnEggBankItems(GGEggBankItemDropEvent dropEvent) {
            // Only the count is random: every spawned item has the same prefab id, and a count of
            // 0 gives an empty list.
            var spawnItems = Enumerable.Repeat("JeweledEggNormal", GetSpawnedEggCount(dropEvent)).ToList();
            return spawnItems;
        }

        public static GGEggBankMysteryEggLoot GetRandomMysteryEggLoot() {
            // Each loot row is weighted by its integer Weight. The chosen row's drop count is then
            // drawn from its Min/Max Drops range.
            var mysteryEggLoot = Globals.RandomElementWeighted(MysteryEggLoots.ToDictionary(l => l, l => (float)l.weight));
            var loot = new GGEggBankMysteryEggLoot() {
                prefabId = mysteryEggLoot.prefabId,
                count = mysteryEggLoot.rangeDrop.Random()
            };
            return loot;
        }

        private static int GetSpawnedEggCount(GGEggBankItemDropEvent dropEvent) {
            // Weights are the listed chances plus the remainder for zero eggs. For example, rows
            // (Count 1, Chance 0.3) and (Count 2, Chance 0.1) leave p = 0.6, giving weights {1:
            // 0.3, 2: 0.1, 0: 0.6}.
            var resultsDict = new Dictionary<int, float>();
            var dropData = DropChances[dropEvent];
            float p = 1;
            foreach (var result in dropData) {
                p -= result.Chance;
                // Dictionary.Add throws on a repeated Count. A row with Count 0 also collides with
                // the remainder entry added below whenever p > 0.
                resultsDict.Add(result.Count, result.Chance);
            }
            // When the chances exceed 1, only a warning is logged and the listed weights are used
            // as they are, with no zero entry. When they sum to exactly 1, zero eggs cannot be
            // drawn.
            if (p < 0) {
                Debug.LogWarning(
                    $"Check drop egg chances for event {Enum.GetName(typeof(GGEggBankItemDropEvent), dropEvent)}. It appears to be more then 100% in total");
            } else if (p > 0) {
                resultsDict.Add(0, p);
            }
            return Globals.RandomElementWeighted(resultsDict);
        }

        public static GGEggBankEggContentData GetEggContent(EggContentSlot slot) {
            var contentList = EggContent[slot];
            var contentDataDict = new Dictionary<GGEggBankEggContentData, float>();
            foreach (var content in contentList) {
                // Each row's Chance becomes its weight, with no remainder entry as in
                // GetSpawnedEggCount.
                contentDataDict.Add(content, content.Chance);
            }

            return Globals.RandomElementWeighted(contentDataDict);
        }
    }
}
