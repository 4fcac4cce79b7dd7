namespace BrataRen.MergeDragons
{
  /// <summary>
  /// The older persistency keys of the A/B tested settings (the same as MDConsts.SETTINGS__KEY__*), still read
  /// for players whose data was saved under them.
  /// </summary>
  public static class SettingsConstants
  {
    public const string STARTER_PACK_ENABLED = "sttg/starterpackenabled";
    public const string PREMIUM_LAND_ENABLED = "sttg/premiumlandenabled";
    public const string LOCAL_NOTIFICATION_ENABLED = "sttg/localnotifenabled";
    public const string REWARD_ENABLED = "sttg/rewardedenabled";
    public const string CHALICE_DATA = "sttg/chalicedata";
    public const string ALARM_BONUS_ENABLED = "sttg/alarmbonusenabled";
    public const string RETENTION_CHESTS_ENABLED = "sttg/retentionchestsenabled";
    public const string DRAGON_QUEST_ENABLED = "sttg/questenabled";
    public const string TIMED_BUNDLE_CHESTS_ENABLED = "sttg/timedchestbundlesenabled";
    public const string PREMIUM_TIMED_BUNDLE_CHEST_STATE = "sttg/premiumtimedbundlecheststate";
    public const string CHALLENGE_LEVELS_ENABLED = "sttg/challengelevelsenabled";
    public const string PREMIUM_LAND_2_STATE = "sttg/premiumland2state";
    public const string PREMIUM_SHOP_2_STATE = "sttg/premiumshop2state";
    public const string CHALLENGE_VERSION_2 = "sttg/challengeversion2";
    public const string LOCKED_CHEST_MERGE_VARIANT = "sttg/lockedchestmerge";
    public const string PURPLE_STAR_DROP_RATE = "sttg/purplestardroprate";
    public const string INITIAL_GEM_AMOUNT = "sttg/initialgemamount";
    public const string REMOTE_BUNDLES_ENABLED = "sttg/remotetimedbundlesenabled";
    public const string LOCKED_CHEST_APPEARANCE = "sttg/lockedchestappearance";
    public const string LOCKED_CHEST_FREQUENCY = "sttg/lockedchestfrequency";
    public const string LOCKED_CHEST_TIER = "sttg/lockedchesttier";
    public const string KALA_REFRESH_TIME = "sttg/kalarefreshtime";
    public const string EGG_BANK_ENABLED = "sttg/eggbankenabled";
    public const string PEPPE_ENABLED = "sttg/peppeenabled";
    public const string MANUAL_WAKE_SLEEP_ENABLED = "sttg/manualwakesleepenabled";
    public const string DOWNLOAD_ASSET_BUNDLES = "sttg/downloadassetbundles";
  }
}
