/*
 * Supplies chalice settings from A/B test data, falling back to caller or base-currency defaults.
 * SetChaliceData accepts a JSON object, stores it serialized in the database and clears the static
 * cache. GetChaliceData then reloads and caches the data on its next read. Each getter returns the
 * test value when the stored data has one and the default otherwise.
 */
using BrataRen.MergeDragons;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons {
    public class ChaliceTestManager
    {
        /// <summary>
        /// Null means not loaded or no data. A missing or unreadable entry is never cached, so each
        /// call in that state reads the database again.
        /// </summary>
        private static ChaliceTestData chaliceDataCached = null;

        public static ChaliceTestData GetChaliceData()
        {
            if (chaliceDataCached != null)
            {
                return chaliceDataCached;
            }
            
            var chaliceDataString = GGServices.GetDB().GetString("sttg/chalicedata", null);

            if (string.IsNullOrEmpty(chaliceDataString))
            {
                return null;
            }
            
            // A failed deserialization returns null here, and callers treat that as no data.
            chaliceDataCached = Deserialize(chaliceDataString);
            
            return chaliceDataCached;
        }

        public static void SetChaliceData(object abDatumValue)
        {
            // Anything that is not a JObject parses to null and is rejected with a log message,
            // leaving the stored data unchanged.
            ChaliceTestData chaliceTestData = ParseData(abDatumValue);

            if (chaliceTestData == null)
            {
                Debug.Log($"[CHALICE] Invalid chalice data received from ab test");
                return;
            }
            
            GGServices.GetDB().SetString("sttg/chalicedata", Serialize(chaliceTestData), true);
            // Clearing the cache makes the next read load the value just stored.
            chaliceDataCached = null;
        }

        public static int GetChaliceCap()
        {
            if (HasChaliceData())
            {
                var chaliceCap = GetChaliceData().chaliceCap;
                if (chaliceCap.HasValue)
                {
                    return chaliceCap.Value;
                }
            }
            
            return Globals.CurrencyBaseStorageAmounts[CurrencyID.Energy];
        }
        
        public static int GetChaliceStartingCount()
        {
            if (HasChaliceData())
            {
                var chaliceStartingCount = GetChaliceData().startingChaliceCount;
                if (chaliceStartingCount.HasValue)
                {
                    return chaliceStartingCount.Value;
                }
            }
            
            // Without a test value, the starting count is the base energy storage amount plus 8.
            return Globals.CurrencyBaseStorageAmounts[CurrencyID.Energy] + 8;
        }

        public static int GetChaliceRefreshDurationInSeconds(int defaultDuration)
        {
            if (HasChaliceData())
            {
                var chaliceRefreshDuration = GetChaliceData().chaliceRefreshDurationSeconds;
                if (chaliceRefreshDuration.HasValue)
                {
                    return chaliceRefreshDuration.Value;
                }
            }
            
            return defaultDuration;
        }
        
        /// <summary>
        /// Falls back to defaultCost when there is no data, no cost map, or no entry for levelId.
        /// </summary>
        public static int GetChaliceCostForLevel(string levelId, int defaultCost)
        {
            if (HasChaliceData())
            {
               var chaliceData = GetChaliceData();
               if (chaliceData.chaliceCostByLevelId != null && chaliceData.chaliceCostByLevelId.ContainsKey(levelId))
               {
                  return chaliceData.chaliceCostByLevelId[levelId];
               }
            }

            return defaultCost;
        }
        
        private static ChaliceTestData ParseData(object abTestData)
        {
            return (abTestData as JObject)?.ToObject<ChaliceTestData>();
        }

        private static string Serialize(ChaliceTestData data)
        {
            try
            {
                return JsonConvert.SerializeObject(data);
            }
            catch (Exception e)
            {
                Debug.LogError("[CHALICE] Exception while serializing chalice data: " + e);
                return null;
            }
        }

        private static ChaliceTestData Deserialize(string chaliceDataString)
        {
            try
            {
                return JsonConvert.DeserializeObject<ChaliceTestData>(chaliceDataString);
            }
            catch (Exception e)
            {
                Debug.LogError("[CHALICE] Exception while deserialing chalice data: " + e);
                return null;
            }

        }

        /// <summary>
        /// Goes through GetChaliceData, so it loads and caches the data as a side effect, and the
        /// getter's second call then hits the cache.
        /// </summary>
        private static bool HasChaliceData()
        {
            return GetChaliceData() != null;
        }

       
    }
}
