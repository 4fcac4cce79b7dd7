namespace BrataRen.MergeDragons
{
  /// <summary>
  /// The feature keys of an A/B test variant's data, also the keys of the "mdsettingsctx" context that
  /// MergeDragonsAppConfig reads.
  /// </summary>
  public static class ABTestConstants
  {
    public const string KEY_SP_ENABLED = "starter_pack_enabled";
    public const string KEY_PL_ENABLED = "premium_land_enabled";
    public const string KEY_LN_ENABLED = "local_notifications_enabled";
    public const string KEY_RV_ENABLED = "rewarded_video_enabled";
    public const string KEY_CHALICE_DATA = "chalice_data";
    public const string KEY_ABONUS_ENABLED = "abonus_enabled";
    public const string KEY_RETENTION_CHESTS_ENABLED = "retention_chests_enabled";
    public const string KEY_QUEST_ENABLED = "daily_quest_enabled";
    public const string KEY_TIMED_BUNDLE_CHESTS_ENABLED = "timed_bundle_chests_enabled";
    public const string KEY_PREMIUM_TIMED_BUNDLE_CHESTS_STATE = "premium_timed_bundle_chests_state";
    public const string KEY_CHALLENGE_LEVELS_ENABLED = "challenge_levels_enabled";
    public const string KEY_CHALLENGE_LEVELS_OPTIONAL = "challenge_levels_optional";
    public const string KEY_PREMIUM_LAND_2_STATE = "premium_land_2_state";
    public const string KEY_PREMIUM_SHOP_2_STATE = "premium_shop_2_state";
    public const string KEY_CHALLENGE_VERSION_2 = "challenge_version_2";
    public const string KEY_LOCAL_CHEST_MERGE_VARIANT = "locked_chest_merge_variant";
    public const string KEY_PURPLE_STAR_DROP_RATE = "purple_star_drop_rate";
    // Currencies reads the initial gem amount under its settings key.
    public const string KEY_INITIAL_GEM_AMOUNT = SettingsConstants.INITIAL_GEM_AMOUNT;
    public const string KEY_REMOTE_BUNDLES_ENABLED = "remote_bundles_enabled";
    public const string KEY_LOCKED_CHEST_APPEARANCE = "locked_chest_appearance";
    public const string KEY_LOCKED_CHEST_FREQUENCY = "locked_chest_frequency";
    public const string KEY_LOCKED_CHEST_TIER = "locked_chest_tier";
    public const string KEY_KALA_REFRESH_TIME = "kala_refresh_time";
    public const string KEY_EGG_BANK_ENABLED = "egg_bank";
    public const string KEY_PEPPE_ENABLED = "peppe_enabled";
    public const string KEY_MANUAL_WAKE_SLEEP_ENABLED = "dragon_sleep_manual_control_enabled";
    public const string KEY_DOWNLOAD_ASSET_BUNDLES = "download_asset_bundles";
  }
}
