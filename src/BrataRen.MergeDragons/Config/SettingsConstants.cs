namespace BrataRen.MergeDragons
{
  /// <summary>
  /// Legacy settings keys ("sttg/...") under which the A/B test features were persisted before the A/B service.
  /// </summary>
  public static class SettingsConstants
  {
    public const string STARTER_PACK_ENABLED = MDConsts.SETTINGS__KEY__STARTER_PACK_ENABLED;
    public const string PREMIUM_LAND_ENABLED = MDConsts.SETTINGS__KEY__PREMIUM_LAND_ENABLED;
    public const string LOCAL_NOTIFICATION_ENABLED = MDConsts.SETTINGS__KEY__LOCAL_NOTIF_ENABLED;
    public const string REWARD_ENABLED = MDConsts.SETTINGS__KEY__REWARDED_VIDEO_ENABLED;
    public const string CHALICE_DATA = MDConsts.SETTINGS__KEY__CHALICE_DATA;
    public const string ALARM_BONUS_ENABLED = MDConsts.SETTINGS__KEY__ALARM_BONUSES_ENABLED;
    public const string RETENTION_CHESTS_ENABLED = MDConsts.SETTINGS__KEY__RETENTION_CHESTS_ENABLED;
    public const string DRAGON_QUEST_ENABLED = MDConsts.SETTINGS__KEY__QUEST_ENABLED;
    public const string TIMED_BUNDLE_CHESTS_ENABLED = MDConsts.SETTINGS__KEY__TIMED_BUNDLES_ENABLED;
    public const string PREMIUM_TIMED_BUNDLE_CHEST_STATE = MDConsts.SETTINGS__KEY__PREMIUM_TIMED_BUNDLE_CHESTS_STATE;
    public const string CHALLENGE_LEVELS_ENABLED = MDConsts.SETTINGS__KEY__CHALLENGE_LEVELS_ENABLED;
    public const string PREMIUM_LAND_2_STATE = MDConsts.SETTINGS__KEY__PREMIUM_LAND_2_STATE;
    public const string PREMIUM_SHOP_2_STATE = MDConsts.SETTINGS__KEY__PREMIUM_SHOP_2_STATE;
    public const string CHALLENGE_VERSION_2 = MDConsts.SETTINGS__KEY__CHALLENGE_LEVEL_2_VARIANT;
    public const string LOCKED_CHEST_MERGE_VARIANT = MDConsts.SETTINGS__KEY__LOCKED_CHEST_MERGE_VARIANT;
    public const string PURPLE_STAR_DROP_RATE = MDConsts.SETTINGS__KEY__PURPLE_STAR_DROP_RATE;
    public const string INITIAL_GEM_AMOUNT = MDConsts.SETTINGS__KEY__INITIAL_GEM_AMOUNT;
    public const string REMOTE_BUNDLES_ENABLED = MDConsts.SETTINGS__KEY__REMOTE_TIMED_BUNDLES_ENABLED;
    public const string LOCKED_CHEST_APPEARANCE = MDConsts.SETTINGS__KEY___LOCKED_CHEST_APPEARANCE;
    public const string LOCKED_CHEST_FREQUENCY = MDConsts.SETTINGS__KEY___LOCKED_CHEST_FREQUENCY;
    public const string LOCKED_CHEST_TIER = MDConsts.SETTINGS__KEY___LOCKED_CHEST_TIER;
    public const string KALA_REFRESH_TIME = MDConsts.SETTINGS__KEY___KALA_REFRESH_TIME;
    public const string EGG_BANK_ENABLED = MDConsts.SETTINGS__KEY___EGG_BANK_DATA;
    public const string PEPPE_ENABLED = MDConsts.SETTINGS__KEY__PEPPE_ENABLED;
    public const string MANUAL_WAKE_SLEEP_ENABLED = MDConsts.SETTINGS__KEY__MANUAL_WAKE_SLEEP_ENABLED;
    public const string DOWNLOAD_ASSET_BUNDLES = MDConsts.SETTINGS__KEY__DOWNLOAD_ASSET_BUNDLES;
  }
}
