using System;
using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The A/B test features (GGABTestUtils) as the game's config flags (MergeDragonsAppConfig) read them.</summary>
    public class ABTestFeatureConfigTests : IDisposable
    {
        readonly IPersistencyService m_DB = TestGame.DB;
        // The booted game's saved A/B test, put back afterwards with its features, as GGServices persists them on
        // register success.
        readonly string m_BootConfig;
        readonly string m_EggBank = TestGame.DB.GetString(ABTestConstants.KEY_EGG_BANK_ENABLED, null);

        public ABTestFeatureConfigTests()
        {
            m_BootConfig = m_DB.GetString("sttg/abservice/abconfig", null);
            GGABTestUtils.DeleteAllABTestData();
        }

        public void Dispose()
        {
            GGABTestUtils.DeleteAllABTestData();
            m_DB.Remove("sttg/abservice/abconfig");
            // The served egg bank variant again, also for a player no longer in the test (AbTestClientTests' exit).
            if (m_EggBank != null) m_DB.SetString(ABTestConstants.KEY_EGG_BANK_ENABLED, m_EggBank);
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            if (string.IsNullOrEmpty(m_BootConfig)) return;
            m_DB.SetString("sttg/abservice/abconfig", m_BootConfig, true);
            if (GGServices.GetABTestService().IsInABTest()) GGABTestUtils.PersistAndLoadToContextABTestConfigOnRegisterSuccess();
        }

        [Fact]
        public void RegisteredTestVariantBecomesTheConfigFlagsAndLeavingTheTestResetsThem()
        {
            // The A/B service holds the test it registered the player in (here: read back from its saved state);
            // on register success GGServices calls PersistAndLoadToContextABTestConfigOnRegisterSuccess.
            var variant = JObject.Parse("{\"abonus_enabled\": true, \"kala_refresh_time\": 12, \"locked_chest_tier\": 3.5,"
                + " \"purple_star_drop_rate\": \"7\", \"egg_bank\": {\"isEnabled\": true, \"pricing\": {\"isFlat\": true, \"value\": 40}},"
                + " \"not_a_feature\": true}");
            var instance = new ABTestInstanceData("test_1", "variant_b", variant, "PUBLISHED", null, null, null, null,
                "ASSIGNED", "1.0", "1", "slug");
            m_DB.SetString("sttg/abservice/abconfig", Newtonsoft.Json.JsonConvert.SerializeObject(instance), true);
            using (TestGame.Use(typeof(IABTestService), new ABTestService(i => { }, (c, m) => { }, (k, p) => { }, () => { })))
            {
                Assert.Equal("variant_b", GGServices.GetABTestService().GetRegisteredTest().VariantKey);
                GGABTestUtils.PersistAndLoadToContextABTestConfigOnRegisterSuccess();
            }

            Assert.True(MergeDragonsAppConfig.ALARM_BONUSES_ENABLED);
            Assert.Equal(12, MergeDragonsAppConfig.KALA_REFRESH_TIME);
            Assert.Equal(3.5f, MergeDragonsAppConfig.LOCKED_CHEST_TIER_CONST);
            Assert.Equal(7, MergeDragonsAppConfig.PURPLE_STARS_AB_TEST);
            Assert.True(MergeDragonsAppConfig.EGG_BANK_DATA.isEnabled);
            Assert.Equal(40, MergeDragonsAppConfig.EGG_BANK_DATA.pricing.value);
            Assert.True(m_DB.GetBool("abonus_enabled", false));
            Assert.Equal(12, m_DB.GetInt("kala_refresh_time", 0));
            Assert.False(m_DB.HasKey("not_a_feature"));

            // On exit or register failure GGServices deletes every feature: the flags fall back to their defaults.
            GGABTestUtils.DeleteAllABTestData();
            Assert.False(MergeDragonsAppConfig.ALARM_BONUSES_ENABLED);
            Assert.Equal(24, MergeDragonsAppConfig.KALA_REFRESH_TIME);
            Assert.Equal(2f, MergeDragonsAppConfig.LOCKED_CHEST_TIER_CONST);
            Assert.False(MergeDragonsAppConfig.EGG_BANK_DATA.isEnabled);
            Assert.False(m_DB.HasKey("abonus_enabled"));
        }

        [Fact]
        public void BootReadsPersistedFeaturesIntoContextPreferringTheNewKeyOverTheLegacyOne()
        {
            m_DB.SetBool(SettingsConstants.ALARM_BONUS_ENABLED, true);          // legacy key only
            m_DB.SetInt(SettingsConstants.KALA_REFRESH_TIME, 6);               // legacy and new key: new wins
            m_DB.SetInt(ABTestConstants.KEY_KALA_REFRESH_TIME, 9);
            m_DB.SetString(ABTestConstants.KEY_EGG_BANK_ENABLED, "{\"isEnabled\":true}");
            m_DB.SetBool(ABTestConstants.KEY_MANUAL_WAKE_SLEEP_ENABLED, true);

            GGABTestUtils.ReadPersistedABTestConfigToContext();

            Assert.True(MergeDragonsAppConfig.ALARM_BONUSES_ENABLED);
            Assert.Equal(9, MergeDragonsAppConfig.KALA_REFRESH_TIME);
            Assert.True(MergeDragonsAppConfig.EGG_BANK_DATA.isEnabled);
            Assert.True(MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED);
            Assert.False(Context.GetInstance().ContainsData("mdsettingsctx", ABTestConstants.KEY_INITIAL_GEM_AMOUNT));

            // Deleting removes both the legacy and the new key.
            GGABTestUtils.DeleteAllABTestData();
            Assert.False(m_DB.HasKey(SettingsConstants.ALARM_BONUS_ENABLED));
            Assert.False(m_DB.HasKey(SettingsConstants.KALA_REFRESH_TIME));
            Assert.False(m_DB.HasKey(ABTestConstants.KEY_KALA_REFRESH_TIME));
        }

        [Fact]
        public void ConfigFlagsFromTheDatabaseFallBackToTheirDefaults()
        {
            foreach (string key in new[] { "use_eos_for_events", "autoSaveInterval", "friends_invite_url", "rv_chalice_daily_limit" })
                m_DB.Remove(key);
            Assert.True(MergeDragonsAppConfig.USE_EOS_FOR_EVENTS);
            Assert.Equal(300, MergeDragonsAppConfig.AUTO_SAVE_INTERVAL);
            Assert.Equal("http://game.example/invite", MergeDragonsAppConfig.FRIENDS_INVITE_URL);
            Assert.Equal(2, MergeDragonsAppConfig.RV_CHALICE_DAILY_THRESHOLD);

            m_DB.SetBool("use_eos_for_events", false);
            m_DB.SetInt("autoSaveInterval", 60);
            Assert.False(MergeDragonsAppConfig.USE_EOS_FOR_EVENTS);
            Assert.Equal(60, MergeDragonsAppConfig.AUTO_SAVE_INTERVAL);
            m_DB.Remove("use_eos_for_events");
            m_DB.Remove("autoSaveInterval");
        }
    }
}
