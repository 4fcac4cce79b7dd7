/*
 * Copies the registered A/B test's variant fields into the persistent database and into the
 * "mdsettingsctx" context, and at start-up reads them back from the database into that context.
 * Incoming keys must appear in REGISTERED_AB_TEST_FEATURES. Each value is parsed to its expected
 * type (bool, int, float or JSON object) and written through the typed SetData overloads, which
 * update both stores under the same key. Reads go through ValidateKey, which prefers the A/B key
 * in the database and otherwise uses the legacy settings key from
 * GetLegacySettingsKeyForABTestKey. Deletion clears both the legacy key and the A/B key.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BrataRen.MergeDragons
{
  public static class GGABTestUtils
  {
    /// <summary>
    /// One shared log writer for all the static helpers in this class.
    /// </summary>
    private static LogWriter logger = GGLogger.GetLogWriter(typeof(GGABTestUtils), false);

    /// <summary>
    /// This list acts as a whitelist for incoming variant fields, and DeleteAllABTestData also
    /// walks it to clear stored data. A new feature needs an entry here and a case in the switch
    /// below to be persisted at all.
    /// </summary>
    public static List<string> REGISTERED_AB_TEST_FEATURES = new()
    {
      // Regular features
      ABTestConstants.KEY_SP_ENABLED,
      ABTestConstants.KEY_PL_ENABLED,
      ABTestConstants.KEY_LN_ENABLED,
      ABTestConstants.KEY_RV_ENABLED,
      ABTestConstants.KEY_CHALICE_DATA,
      ABTestConstants.KEY_ABONUS_ENABLED,
      ABTestConstants.KEY_RETENTION_CHESTS_ENABLED,
      ABTestConstants.KEY_QUEST_ENABLED,
      ABTestConstants.KEY_TIMED_BUNDLE_CHESTS_ENABLED,
      ABTestConstants.KEY_PREMIUM_TIMED_BUNDLE_CHESTS_STATE,
      ABTestConstants.KEY_CHALLENGE_LEVELS_ENABLED,
      ABTestConstants.KEY_CHALLENGE_LEVELS_OPTIONAL,
      ABTestConstants.KEY_PREMIUM_LAND_2_STATE,
      ABTestConstants.KEY_PREMIUM_SHOP_2_STATE,
      ABTestConstants.KEY_CHALLENGE_VERSION_2,
      ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT,
      ABTestConstants.KEY_PURPLE_STAR_DROP_RATE,
      ABTestConstants.KEY_INITIAL_GEM_AMOUNT,
      ABTestConstants.KEY_REMOTE_BUNDLES_ENABLED,
      ABTestConstants.KEY_LOCKED_CHEST_APPEARANCE,
      ABTestConstants.KEY_LOCKED_CHEST_FREQUENCY,
      ABTestConstants.KEY_LOCKED_CHEST_TIER,
      ABTestConstants.KEY_KALA_REFRESH_TIME,
      ABTestConstants.KEY_EGG_BANK_ENABLED,
      ABTestConstants.KEY_PEPPE_ENABLED,
      ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED,
      ABTestConstants.KEY_DOWNLOAD_ASSET_BUNDLES
    };

    /// <summary>
    /// Copy A/B test configuration to G Database
    /// </summary>
    public static void PersistAndLoadToContextABTestConfigOnRegisterSuccess()
    {
      logger.Info("Persisting ABTest configuration on Register success and loading it to Context.");

      // With no registered test, the null-conditional makes variantData null, so nothing is
      // written and only the two log lines appear.
      var registeredTest = GGServices.GetABTestService().GetRegisteredTest();
      var variantData = registeredTest?.VariandDataAsDict;

      if (variantData != null && variantData.Count > 0)
      {
        // Loop
        foreach (KeyValuePair<string, object> variantField in variantData)
        {
          // Fields with an empty or null key are skipped without being reported.
          if (!string.IsNullOrEmpty(variantField.Key))
          {
            string testFeatureKey = variantField.Key;
            // An unknown key is reported as an exception and logged as an error, then skipped, so
            // none of its data reaches the database or the context.
            if (!REGISTERED_AB_TEST_FEATURES.Contains(testFeatureKey))
            {
              Globals.RecordException(
                "Unknown AB test feature",
                $"Unregistered feature {testFeatureKey} coming from test {registeredTest.TestSlug}",
                null);
              Debug.LogError($"Unregistered feature {testFeatureKey} coming from test {registeredTest.TestSlug}");
              continue;
            }

            // Most cases parse Value.ToString() with TryParse. When parsing fails nothing is
            // written, so whatever the database already held for that key stays unchanged.
            switch (variantField.Key)
            {
              case ABTestConstants.KEY_SP_ENABLED:
                // A boxed true gives "True" and a JSON string gives "true"; both parse, because
                // bool.TryParse ignores case. A value such as "1" or "yes" fails and is dropped.
                if (bool.TryParse(variantField.Value.ToString(), out bool spEnabled))
                {
                  SetData(testFeatureKey, spEnabled);
                }
                break;
              case ABTestConstants.KEY_PL_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool plEnabled))
                {
                  SetData(testFeatureKey, plEnabled);
                }
                break;
              case ABTestConstants.KEY_LN_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool lnEnabled))
                {
                  SetData(testFeatureKey, lnEnabled);
                }
                break;
              case ABTestConstants.KEY_RV_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool rvEnabled))
                {
                  SetData(testFeatureKey, rvEnabled);
                }
                break;
              // The chalice data is handed to ChaliceTestManager. The context then gets the
              // manager's result under SettingsConstants.CHALICE_DATA rather than under the A/B
              // key, and SetData is not called here.
              case ABTestConstants.KEY_CHALICE_DATA:
                ChaliceTestManager.SetChaliceData(variantField.Value);
                Context.GetInstance().PutData("mdsettingsctx", SettingsConstants.CHALICE_DATA, ChaliceTestManager.GetChaliceData(), true);
                break;
              case ABTestConstants.KEY_ABONUS_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool abonusEnabled))
                {
                  SetData(testFeatureKey, abonusEnabled);
                }
                break;
              case ABTestConstants.KEY_RETENTION_CHESTS_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool retentionChestsEnabled))
                {
                  SetData(testFeatureKey, retentionChestsEnabled);
                }
                break;
              case ABTestConstants.KEY_QUEST_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool dqEnabled))
                {
                  SetData(testFeatureKey, dqEnabled);
                }
                break;
              case ABTestConstants.KEY_TIMED_BUNDLE_CHESTS_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool timedBundleChestsEnabled))
                {
                  SetData(testFeatureKey, timedBundleChestsEnabled);
                }
                break;
              case ABTestConstants.KEY_PREMIUM_TIMED_BUNDLE_CHESTS_STATE:
                // An integer string such as "2" is stored as 2. "2.5" or "" fails int.TryParse and
                // is ignored.
                if (int.TryParse(variantField.Value.ToString(), out int premiumTimedBundleChestsState))
                {
                  SetData(testFeatureKey, premiumTimedBundleChestsState);
                }
                break;
              case ABTestConstants.KEY_CHALLENGE_LEVELS_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool challengeLevelsEnabled))
                {
                  SetData(testFeatureKey, challengeLevelsEnabled);
                }
                break;
              case ABTestConstants.KEY_CHALLENGE_LEVELS_OPTIONAL:
                if (bool.TryParse(variantField.Value.ToString(), out bool challengeLevelsOptional))
                {
                  SetData(testFeatureKey, challengeLevelsOptional);
                }
                break;
              case ABTestConstants.KEY_PREMIUM_LAND_2_STATE:
                if (int.TryParse(variantField.Value.ToString(), out int premiumLand2State))
                {
                  SetData(testFeatureKey, premiumLand2State);
                }
                break;
              case ABTestConstants.KEY_PREMIUM_SHOP_2_STATE:
                if (int.TryParse(variantField.Value.ToString(), out int premiumShop2State))
                {
                  SetData(testFeatureKey, premiumShop2State);
                }
                break;
              case ABTestConstants.KEY_CHALLENGE_VERSION_2:
                if (int.TryParse(variantField.Value.ToString(), out int challengeVersion2))
                {
                  SetData(testFeatureKey, challengeVersion2);
                }
                break;
              case ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT:
                if (int.TryParse(variantField.Value.ToString(), out int localChestMergeVariant))
                {
                  SetData(testFeatureKey, localChestMergeVariant);
                }
                break;
              case ABTestConstants.KEY_PURPLE_STAR_DROP_RATE:
                if (int.TryParse(variantField.Value.ToString(), out int purpleStarDropRate))
                {
                  SetData(testFeatureKey, purpleStarDropRate);
                }
                break;
              case ABTestConstants.KEY_INITIAL_GEM_AMOUNT:
                if (int.TryParse(variantField.Value.ToString(), out int initialGemAmount))
                {
                  SetData(testFeatureKey, initialGemAmount);
                }
                break;
              case ABTestConstants.KEY_REMOTE_BUNDLES_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool remoteBundlesEnabled))
                {
                  SetData(testFeatureKey, remoteBundlesEnabled);
                }
                break;
              case ABTestConstants.KEY_LOCKED_CHEST_APPEARANCE:
                // float.TryParse without a culture argument reads the string using the current
                // culture's number format.
                if (float.TryParse(variantField.Value.ToString(), out float lockedChestAppearance))
                {
                  SetData(testFeatureKey, lockedChestAppearance);
                }
                break;
              case ABTestConstants.KEY_LOCKED_CHEST_FREQUENCY:
                if (float.TryParse(variantField.Value.ToString(), out float lockedChestFrequency))
                {
                  SetData(testFeatureKey, lockedChestFrequency);
                }
                break;
              case ABTestConstants.KEY_LOCKED_CHEST_TIER:
                if (float.TryParse(variantField.Value.ToString(), out float lockedChestTier))
                {
                  SetData(testFeatureKey, lockedChestTier);
                }
                break;
              case ABTestConstants.KEY_KALA_REFRESH_TIME:
                if (int.TryParse(variantField.Value.ToString(), out int kalaRefreshTime))
                {
                  SetData(testFeatureKey, kalaRefreshTime);
                }
                break;
              case ABTestConstants.KEY_EGG_BANK_ENABLED:
                // The egg bank variant must arrive as a JSON object. Any other value type leaves
                // the loop iteration through continue, which writes nothing for this key.
                if (!(variantField.Value is JObject eggBankJson))
                {
                  continue;
                }

                try
                {
                  // Conversion errors are caught and logged, so a malformed egg bank object stores
                  // nothing but does not stop the remaining fields.
                  var eggBankVariant = eggBankJson.ToObject<GGEggBankVariant>();
                  // The cast to object picks the SetData overload that stores JSON text in the
                  // database and the object itself in the context.
                  SetData(testFeatureKey, (object)eggBankVariant);
                }
                catch (Exception e)
                {
                  Debug.LogException(e);
                }

                break;
              case ABTestConstants.KEY_PEPPE_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool peppeOfferEnabled))
                {
                  SetData(testFeatureKey, peppeOfferEnabled);
                }
                break;
              case ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED:
                if (bool.TryParse(variantField.Value.ToString(), out bool dragonSleepManualControlEnabled))
                {
                  SetData(testFeatureKey, dragonSleepManualControlEnabled);
                }
                break;
              case ABTestConstants.KEY_DOWNLOAD_ASSET_BUNDLES:
                if (bool.TryParse(variantField.Value.ToString(), out bool downloadAssetBundlesEnabled))
                {
                  SetData(testFeatureKey, downloadAssetBundlesEnabled);
                }
                break;
            }
          }
        }
      }

      logger.Info("Persisting ABTest configuration on Register success and loading it to Context completed.");
    }

    /// <summary>
    /// Each SetData overload writes the value to the database with the matching typed setter and
    /// puts the same value into the "mdsettingsctx" context under the same key.
    /// </summary>
    public static void SetData(string key, float value)
    {
      GGServices.GetDB().SetFloat(key, value, true);
      Context.GetInstance().PutData("mdsettingsctx", key, value, true);
    }

    public static void SetData(string key, int value)
    {
      GGServices.GetDB().SetInt(key, value, true);
      Context.GetInstance().PutData("mdsettingsctx", key, value, true);
    }

    /// <summary>
    /// The database gets the JSON text, while the context gets the original object.
    /// ReadPersistedABTestConfigToContext turns the text back into an object through GetDataFromDb.
    /// </summary>
    public static void SetData(string key, object value)
    {
      GGServices.GetDB().SetString(key, JsonConvert.SerializeObject(value), true);
      Context.GetInstance().PutData("mdsettingsctx", key, value, true);
    }

    public static void SetData(string key, bool value)
    {
      GGServices.GetDB().SetBool(key, value, true);
      Context.GetInstance().PutData("mdsettingsctx", key, value, true);
    }

    /// <summary>
    /// Only keys listed in REGISTERED_AB_TEST_FEATURES are cleared.
    /// </summary>
    public static void DeleteAllABTestData()
    {
      REGISTERED_AB_TEST_FEATURES.ForEach(key => DeleteData(key));
    }

    public static void DeleteData(string key)
    {
      // Mapped keys are removed under both names. For example, KEY_SP_ENABLED clears
      // STARTER_PACK_ENABLED and then KEY_SP_ENABLED itself, from both the database and the
      // context.
      string legacySettingsKey = GetLegacySettingsKeyForABTestKey(key);

      GGServices.GetDB().Remove(legacySettingsKey);

      Context.GetInstance().RemoveData("mdsettingsctx", legacySettingsKey);

      // An unmapped key maps to itself, so it is removed only once.
      if (legacySettingsKey != key)
      {
        GGServices.GetDB().Remove(key);

        Context.GetInstance().RemoveData("mdsettingsctx", key);
      }
    }

    /// <summary>
    /// Each feature is read with a typed default for when neither key exists in the database. The
    /// value is put into the context under the A/B key, whichever database key actually held it.
    /// </summary>
    public static void ReadPersistedABTestConfigToContext()
    {
      logger.Info("Reading persisted ABTest configuration to Context.");

      // The same service instance serves every read below, while ValidateKey looks it up again for
      // each key.
      IPersistencyService dBService = GGServices.GetDB();

      // Regular features
      bool spEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_SP_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_SP_ENABLED, spEnabled, true);
      bool plEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_PL_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_PL_ENABLED, plEnabled, true);
      bool lnEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_LN_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_LN_ENABLED, lnEnabled, true);
      bool rvEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_RV_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_RV_ENABLED, rvEnabled, true);
      bool abonusEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_ABONUS_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_ABONUS_ENABLED, abonusEnabled, true);
      bool retentionChestsEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_RETENTION_CHESTS_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_RETENTION_CHESTS_ENABLED, retentionChestsEnabled, true);
      bool dqEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_QUEST_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_QUEST_ENABLED, dqEnabled, true);

      // A2a/a3 features
      bool remoteBundlesEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_REMOTE_BUNDLES_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_REMOTE_BUNDLES_ENABLED, remoteBundlesEnabled, true);

      // A2b features
      int premiumTimedBundleChestsState = dBService.GetInt(ValidateKey(ABTestConstants.KEY_PREMIUM_TIMED_BUNDLE_CHESTS_STATE), 0);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_PREMIUM_TIMED_BUNDLE_CHESTS_STATE, premiumTimedBundleChestsState, true);
      bool challengeLevelsEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_CHALLENGE_LEVELS_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_CHALLENGE_LEVELS_ENABLED, challengeLevelsEnabled, true);
      bool challengeLevelsOptional = dBService.GetBool(ValidateKey(ABTestConstants.KEY_CHALLENGE_LEVELS_OPTIONAL), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_CHALLENGE_LEVELS_OPTIONAL, challengeLevelsOptional, true);
      int premiumLand2State = dBService.GetInt(ValidateKey(ABTestConstants.KEY_PREMIUM_LAND_2_STATE), 0);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_PREMIUM_LAND_2_STATE, premiumLand2State, true);
      int premiumShop2State = dBService.GetInt(ValidateKey(ABTestConstants.KEY_PREMIUM_SHOP_2_STATE), 0);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_PREMIUM_SHOP_2_STATE, premiumShop2State, true);
      int challengeVersion2 = dBService.GetInt(ValidateKey(ABTestConstants.KEY_CHALLENGE_VERSION_2), 0);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_CHALLENGE_VERSION_2, challengeVersion2, true);
      int localChestMergeVariant = dBService.GetInt(ValidateKey(ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT), 0);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT, localChestMergeVariant, true);
      int purpleStarDropRate = dBService.GetInt(ValidateKey(ABTestConstants.KEY_PURPLE_STAR_DROP_RATE), 0);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_PURPLE_STAR_DROP_RATE, purpleStarDropRate, true);
      // The locked chest values default to 1, 1 and 2, and the kala refresh time below defaults to
      // 24, when nothing is stored.
      float lockedChestAppearance = dBService.GetFloat(ValidateKey(ABTestConstants.KEY_LOCKED_CHEST_APPEARANCE), 1f);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_LOCKED_CHEST_APPEARANCE, lockedChestAppearance, true);
      float lockedChestFrequency = dBService.GetFloat(ValidateKey(ABTestConstants.KEY_LOCKED_CHEST_FREQUENCY), 1f);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_LOCKED_CHEST_FREQUENCY, lockedChestFrequency, true);
      float lockedChestTier = dBService.GetFloat(ValidateKey(ABTestConstants.KEY_LOCKED_CHEST_TIER), 2f);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_LOCKED_CHEST_TIER, lockedChestTier, true);
      int kalaRefreshTime = dBService.GetInt(ValidateKey(ABTestConstants.KEY_KALA_REFRESH_TIME), 24);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_KALA_REFRESH_TIME, kalaRefreshTime, true);
      // The egg bank entry becomes null when nothing is stored or when the stored JSON fails to
      // deserialize.
      var eggVariant = GetDataFromDb<GGEggBankVariant>(ValidateKey(ABTestConstants.KEY_EGG_BANK_ENABLED));
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_EGG_BANK_ENABLED, eggVariant, true);
      bool peppeOfferEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_PEPPE_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_PEPPE_ENABLED, peppeOfferEnabled, true);
      bool dragonSleepManualControlEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED, dragonSleepManualControlEnabled, true);
      bool downloadAssetBundlesEnabled = dBService.GetBool(ValidateKey(ABTestConstants.KEY_DOWNLOAD_ASSET_BUNDLES), false);
      Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_DOWNLOAD_ASSET_BUNDLES, downloadAssetBundlesEnabled, true);

      // Chalice
      if (dBService.HasKey(ValidateKey(ABTestConstants.KEY_CHALICE_DATA)))
      {
        Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_CHALICE_DATA, ChaliceTestManager.GetChaliceData(), true);
      }

      // Initial gem amount
      int initialGemAmountFromAB = dBService.GetInt(ValidateKey(ABTestConstants.KEY_INITIAL_GEM_AMOUNT), -1);
      if (initialGemAmountFromAB != -1)
      {
        Context.GetInstance().PutData("mdsettingsctx", ABTestConstants.KEY_INITIAL_GEM_AMOUNT, initialGemAmountFromAB, true);
      }

      // IAP verification policy read by Billing.ProcessPurchase: 0 none, 1 verify then award, 2 award then verify
      int iapVerificationPolicy = dBService.GetInt(MDConsts.SETTINGS__KEY__IAP_VERIFICATION_POLICY, 2);
      Context.GetInstance().PutData("mdsettingsctx", MDConsts.SETTINGS__KEY__IAP_VERIFICATION_POLICY, iapVerificationPolicy, true);


      logger.Info("Reading persisted ABTest configuration to Context completed.");
    }

    /// <summary>
    /// Returns default(T), which is null for reference types, when the string is missing or empty.
    /// Invalid JSON is logged and also gives default(T).
    /// </summary>
    private static T GetDataFromDb<T>(string key)
    {
      var data = GGServices.GetDB().GetString(key, null);
      if (string.IsNullOrEmpty(data))
      {
        return default;
      }

      try
      {
        return JsonConvert.DeserializeObject<T>(data);
      }
      catch (Exception e)
      {
        Debug.LogException(e);
        return default;
      }
    }

    /// <summary>
    /// Returns the A/B key when the database holds it, and otherwise the legacy key, even if that
    /// key is missing too. The typed Get then falls back to its default. For example, with only
    /// STARTER_PACK_ENABLED stored, KEY_SP_ENABLED reads that legacy entry.
    /// </summary>
    private static string ValidateKey(string key)
    {
      if (GGServices.GetDB().HasKey(key))
      {
        return key;
      }

      return GetLegacySettingsKeyForABTestKey(key);
    }

    /// <summary>
    /// This util converts used ab keys to their legacy settings keys for backward compatibility
    /// </summary>
    /// <param name="abKey">AB test feature key</param>
    /// <returns>Legacy pref key</returns>
    private static string GetLegacySettingsKeyForABTestKey(string abKey)
    {
      // Any key without a mapping comes back unchanged. ValidateKey then retries the same key, and
      // DeleteData removes it once.
      switch (abKey)
      {
        case ABTestConstants.KEY_SP_ENABLED:
          return SettingsConstants.STARTER_PACK_ENABLED;
        case ABTestConstants.KEY_PL_ENABLED:
          return SettingsConstants.PREMIUM_LAND_ENABLED;
        case ABTestConstants.KEY_LN_ENABLED:
          return SettingsConstants.LOCAL_NOTIFICATION_ENABLED;
        case ABTestConstants.KEY_RV_ENABLED:
          return SettingsConstants.REWARD_ENABLED;
        case ABTestConstants.KEY_CHALICE_DATA:
          return SettingsConstants.CHALICE_DATA;
        case ABTestConstants.KEY_ABONUS_ENABLED:
          return SettingsConstants.ALARM_BONUS_ENABLED;
        case ABTestConstants.KEY_RETENTION_CHESTS_ENABLED:
          return SettingsConstants.RETENTION_CHESTS_ENABLED;
        case ABTestConstants.KEY_QUEST_ENABLED:
          return SettingsConstants.DRAGON_QUEST_ENABLED;
        case ABTestConstants.KEY_TIMED_BUNDLE_CHESTS_ENABLED:
          return SettingsConstants.TIMED_BUNDLE_CHESTS_ENABLED;
        case ABTestConstants.KEY_PREMIUM_TIMED_BUNDLE_CHESTS_STATE:
          return SettingsConstants.PREMIUM_TIMED_BUNDLE_CHEST_STATE;
        case ABTestConstants.KEY_CHALLENGE_LEVELS_ENABLED:
          return SettingsConstants.CHALLENGE_LEVELS_ENABLED;
        case ABTestConstants.KEY_PREMIUM_LAND_2_STATE:
          return SettingsConstants.PREMIUM_LAND_2_STATE;
        case ABTestConstants.KEY_PREMIUM_SHOP_2_STATE:
          return SettingsConstants.PREMIUM_SHOP_2_STATE;
        case ABTestConstants.KEY_CHALLENGE_VERSION_2:
          return SettingsConstants.CHALLENGE_VERSION_2;
        case ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT:
          return SettingsConstants.LOCKED_CHEST_MERGE_VARIANT;
        case ABTestConstants.KEY_PURPLE_STAR_DROP_RATE:
          return SettingsConstants.PURPLE_STAR_DROP_RATE;
        case ABTestConstants.KEY_INITIAL_GEM_AMOUNT:
          return SettingsConstants.INITIAL_GEM_AMOUNT;
        case ABTestConstants.KEY_REMOTE_BUNDLES_ENABLED:
          return SettingsConstants.REMOTE_BUNDLES_ENABLED;
        case ABTestConstants.KEY_LOCKED_CHEST_APPEARANCE:
          return SettingsConstants.LOCKED_CHEST_APPEARANCE;
        case ABTestConstants.KEY_LOCKED_CHEST_FREQUENCY:
          return SettingsConstants.LOCKED_CHEST_FREQUENCY;
        case ABTestConstants.KEY_LOCKED_CHEST_TIER:
          return SettingsConstants.LOCKED_CHEST_TIER;
        case ABTestConstants.KEY_KALA_REFRESH_TIME:
          return SettingsConstants.KALA_REFRESH_TIME;
        case ABTestConstants.KEY_EGG_BANK_ENABLED:
          return SettingsConstants.EGG_BANK_ENABLED;
        case ABTestConstants.KEY_PEPPE_ENABLED:
          return SettingsConstants.PEPPE_ENABLED;
        case ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED:
          return SettingsConstants.MANUAL_WAKE_SLEEP_ENABLED;
        case ABTestConstants.KEY_DOWNLOAD_ASSET_BUNDLES:
          return SettingsConstants.DOWNLOAD_ASSET_BUNDLES;
        default:
          return abKey;
      }
    }
  }
}
