namespace BrataRen.MergeDragons
{
  /// <summary>
  /// Feature keys of the A/B test variants (the keys GGABTestUtils stores in the settings context "mdsettingsctx").
  /// </summary>
  public static class ABTestConstants
  {
    public const string KEY_SP_ENABLED = MDConsts.AB_TEST_KEY__STARTER_PACK_ENABLED;
    public const string KEY_PL_ENABLED = MDConsts.AB_TEST_KEY__PREMIUM_LAND_ENABLED;
    public const string KEY_LN_ENABLED = MDConsts.AB_TEST_KEY__LOCAL_NOTIF_ENABLED;
    public const string KEY_RV_ENABLED = MDConsts.AB_TEST_KEY__REWARDED_VIDEO_ENABLED;
    public const string KEY_CHALICE_DATA = MDConsts.AB_TEST_KEY__CHALICE_DATA;
    public const string KEY_ABONUS_ENABLED = MDConsts.AB_TEST_KEY__ALARM_BONUSES_ENABLED;
    public const string KEY_RETENTION_CHESTS_ENABLED = MDConsts.AB_TEST_KEY__RETENTION_CHESTS_ENABLED;
    public const string KEY_QUEST_ENABLED = MDConsts.AB_TEST_KEY__QUEST_ENABLED;
    public const string KEY_TIMED_BUNDLE_CHESTS_ENABLED = MDConsts.AB_TEST_KEY__TIMED_BUNDLES_ENABLED;
    public const string KEY_PREMIUM_TIMED_BUNDLE_CHESTS_STATE = MDConsts.AB_TEST_KEY__PREMIUM_TIMED_BUNDLE_CHESTS_STATE;
    public const string KEY_CHALLENGE_LEVELS_ENABLED = MDConsts.AB_TEST_KEY__CHALLENGE_LEVELS_ENABLED;
    public const string KEY_CHALLENGE_LEVELS_OPTIONAL = MDConsts.AB_TEST_KEY__CHALLENGE_LEVELS_OPTIONAL;
    public const string KEY_PREMIUM_LAND_2_STATE = MDConsts.AB_TEST_KEY__PREMIUM_LAND_2_STATE;
    public const string KEY_PREMIUM_SHOP_2_STATE = MDConsts.AB_TEST_KEY__PREMIUM_SHOP_2_STATE;
    public const string KEY_CHALLENGE_VERSION_2 = MDConsts.AB_TEST_KEY__CHALLENGE_VERSION_2;
    public const string KEY_LOCAL_CHEST_MERGE_VARIANT = MDConsts.AB_TEST_KEY__LOCKED_CHEST_MERGE_VARIANT;
    public const string KEY_PURPLE_STAR_DROP_RATE = MDConsts.AB_TEST_KEY__PURPLE_STAR_DROP_RATE;
    public const string KEY_INITIAL_GEM_AMOUNT = MDConsts.AB_TEST_KEY__INITIAL_GEM_AMOUNT;
    public const string KEY_REMOTE_BUNDLES_ENABLED = MDConsts.AB_TEST_KEY__REMOTE_TIMED_BUNDLES_ENABLED;
    public const string KEY_LOCKED_CHEST_APPEARANCE = MDConsts.AB_TEST_KEY__LOCKED_CHEST_APPEARANCE;
    public const string KEY_LOCKED_CHEST_FREQUENCY = MDConsts.AB_TEST_KEY__LOCKED_CHEST_FREQUENCY;
    public const string KEY_LOCKED_CHEST_TIER = MDConsts.AB_TEST_KEY__LOCKED_CHEST_TIER;
    public const string KEY_KALA_REFRESH_TIME = MDConsts.AB_TEST_KEY__KALA_REFRESH_TIME;
    public const string KEY_EGG_BANK_ENABLED = MDConsts.AB_TEST_KEY__EGG_BANK;
    public const string KEY_PEPPE_ENABLED = MDConsts.AB_TEST_KEY__PEPPE_ENABLED;
    public const string KEY_MANUAL_WAKE_SLEEP_ENABLED = MDConsts.AB_TEST_KEY__DRAGON_SLEEP_MANUAL_CONTROL_ENABLED;
    public const string KEY_DOWNLOAD_ASSET_BUNDLES = MDConsts.AB_TEST_KEY__DOWNLOAD_ASSET_BUNDLES;
  }
}
