using System.Collections.Generic;
using UnityEngine;

public class AudioManager : Singleton<AudioManager> {

#region Cached Data and Non-Instance Methods

    /// <summary>
    /// Constant representing the name of the Prefab used to Create for audio played in-game.
    /// </summary>
    public const string k_prefabName_AudioPlayer3D = "AudioPlayer3D";

    private int m_currentLoopClipGuid = 1;
    public bool IsSoundOff => !IsSoundOn;

#endregion

#region Instance Data and Methods

    // Public Vars ----------------------------------------------------------

    // AUDIO CLIPS: inspector assigned audio clips that you can choose from when calling a play Method
    public bool IsSoundOn = true;

    [Header("--- General Purpose Celebrations ---")]
    [Space(10)]
    [Space(10)]
    public AudioClip SFX_MajorCelebration_1;

    public AudioClip SFX_MediumCelebration_1;
    public AudioClip SFX_MediumCelebration_2;
    public AudioClip SFX_MediumCelebration_3;
    public AudioClip SFX_MediumCelebration_4;
    public AudioClip SFX_MediumCelebration_5;
    public AudioClip SFX_MediumCelebration_6;
    public AudioClip SFX_MediumCelebration_7;
    public AudioClip SFX_MediumCelebration_8;
    public AudioClip SFX_ShortCelebration_1;
    public AudioClip SFX_ShortCelebration_2;
    public AudioClip SFX_ShortCelebration_3;
    public AudioClip SFX_ShortCelebration_4;
    public AudioClip SFX_ShortCelebration_5;
    public AudioClip SFX_SpecialSting_1;
    public AudioClip SFX_SpecialSting_2;

    public AudioClip SFX_MonsterCreated;
    public AudioClip SFX_BurstLifeEssence;
    public AudioClip SFX_BurstLifeOrb;
    public AudioClip SFX_ReviveDeadLand;
    public AudioClip SFX_InvalidPlacement;
    public AudioClip SFX_SelectObject1;
    public AudioClip SFX_OpenChest_LowLevel;
    public AudioClip SFX_OpenChest_HighLevel;
    public AudioClip SFX_OpenLootOrb;
    public AudioClip SFX_EmblemHitsUI;
    public AudioClip SFX_QuestComplete;
    public AudioClip SFX_QuestProgressed;
    public AudioClip SFX_LevelComplete_1;
    public AudioClip SFX_LevelComplete_2;
    public AudioClip SFX_LevelComplete_3;
    public AudioClip SFX_LevelComplete_4;
    public AudioClip SFX_LevelComplete_5;
    public AudioClip SFX_Points_ActivateBonusPoints;
    public AudioClip SFX_Points_BonusPointsObjectAppears;
    public AudioClip SFX_Points_MeterTickUp_Bonus;
    public AudioClip SFX_GaiaStatueAppear_1;
    public AudioClip SFX_GaiaStatueAppear_2;
    public AudioClip SFX_SpendLow;
    public AudioClip SFX_SpendMed;
    public AudioClip SFX_SpendHigh;
    public AudioClip SFX_SpendEpic;
    public AudioClip SFX_WorldLevelUnlock;
    public AudioClip SFX_ButtonClick1;
    public AudioClip SFX_ButtonUnClick1;
    public AudioClip SFX_WinScreenTickUps;
    public AudioClip SFX_WinNewFastTime;
    public AudioClip SFX_WinNewHighScore;
    public AudioClip SFX_Defeated_CameraRumble;
    public AudioClip SFX_Defeated_BannerAppears;
    public AudioClip SFX_TileKilled;
    public AudioClip SFX_SummonDragon;
    public AudioClip SFX_UnSummonDragon;
    public AudioClip SFX_EnemyChannelMagic_LOOP;
    public AudioClip SFX_EnemyDarkMagicShoot;
    public AudioClip SFX_EnemyDarkMagicHit;
    public AudioClip SFX_DragonFireballBurn_LOOP;
    public AudioClip SFX_FogAreaCompleted;
    public AudioClip SFX_FogUnitCleared;
    public AudioClip SFX_RefillEnergy;
    public AudioClip SFX_MonsterUserDirectedActionDrop;
    public AudioClip SFX_TargetEnemy;
    public AudioClip SFX_Appear_HeroObject;
    public AudioClip SFX_Appear_HighLevelObject;
    public AudioClip SFX_Appear_EggChest;
    public AudioClip SFX_Appear_EggVault;
    public AudioClip SFX_Appear_RainCloud;
    public AudioClip SFX_Open_EggChest;
    public AudioClip SFX_Open_EggVault;
    public AudioClip SFX_Tap_DragonGem;
    public AudioClip SFX_FindSecret;
    public AudioClip SFX_SuperTap;
    public AudioClip SFX_Unlock;
    public AudioClip SFX_Tap_Riches;
    public AudioClip SFX_LockInFreeRewards;
    public AudioClip SFX_ActivateNeighborHealer;
    public AudioClip SFX_ActivateNeighborHealerWoosh;
    public AudioClip SFX_MakeWinMatch;
    public AudioClip SFX_OpenTomeTip;
    public AudioClip SFX_StarImpact;
    public AudioClip SFX_SellKaching;
    public AudioClip SFX_CreepySting;
    public AudioClip SFX_AllLandHealed;
    public AudioClip SFX_ScatterBones;
    public AudioClip SFX_PremiumPurchased;
    public AudioClip SFX_BuyFromShop;
    public AudioClip SFX_GotLevelProgressReward;
    public AudioClip SFX_T2DragonAppear;

    public AudioClip SFX_CoinAppear1;
    public AudioClip SFX_CoinAppear2;
    public AudioClip SFX_CoinAppear3;
    public AudioClip SFX_CoinAppear4;
    public AudioClip SFX_StoneAppear1;
    public AudioClip SFX_StoneAppear2;
    public AudioClip SFX_StoneAppear3;
    public AudioClip SFX_GemAppear;

    public AudioClip SFX_SpecialMatch1;
    public AudioClip SFX_SpecialMatch2;
    public AudioClip SFX_SpecialMatch3;
    public AudioClip SFX_CaptureFloatingThing;
    public AudioClip SFX_TapPurpleStar1;
    public AudioClip SFX_TapPurpleStar2;
    public AudioClip SFX_TapPurpleStar3;
    public AudioClip SFX_SpeedUpBuild;
    public AudioClip SFX_WakeDragons;
    public AudioClip SFX_ShowNeedChalices;
    public AudioClip SFX_ItemTrashed;
    public AudioClip SFX_JustDiscoveredItem;
    public AudioClip SFX_BuildingFinished;
    public AudioClip SFX_CollectDailyGems;
    public AudioClip SFX_MonsterEnterHome;
    public AudioClip SFX_MonsterExitHome;
    public AudioClip SFX_GotAllStarsOnWinScreen;
    public AudioClip SFX_StarAppearsOnWinScreen_Star1;
    public AudioClip SFX_StarAppearsOnWinScreen_Star2;
    public AudioClip SFX_StarAppearsOnWinScreen_Star3;
    public AudioClip SFX_StarAppearsOnWinScreen_SupplementImpact;
    public AudioClip SFX_EmptyStarAppearsOnWinScreen;
    public AudioClip SFX_DiscoverNewObjectReveal;
    public AudioClip SFX_DiscoverNewDragonReveal;
    public AudioClip SFX_ObjectGrowsOrMiscAppears;
    public AudioClip SFX_OptionToggleOn;
    public AudioClip SFX_OptionToggleOff;
    public AudioClip SFX_OtherSettingTriggered;
    public AudioClip SFX_PopHighLevelLootOrb;
    public AudioClip SFX_SelectSecretLevel;
    public AudioClip SFX_OpenSpecialMenu;
    public AudioClip SFX_DestroyDemonGate;
    public AudioClip SFX_SpawnHeal1;
    public AudioClip SFX_SpawnHeal2;
    public AudioClip SFX_SpawnHeal3;
    public AudioClip SFX_SpawnHeal4;
    public AudioClip SFX_SpawnHeal5;
    public AudioClip SFX_HomeStarCountIncreased;
    public AudioClip SFX_GotWatchAdReward;
    public AudioClip SFX_Moon_MatchFruit_1;
    public AudioClip SFX_Moon_MatchFruit_2;
    public AudioClip SFX_Moon_MatchFruit_3;
    public AudioClip SFX_Moon_MatchFruit_4;

    public AudioClip SFX_Moon_MatchObject_1;
    public AudioClip SFX_Moon_MatchObject_2;
    public AudioClip SFX_Moon_MatchObject_3;
    public AudioClip SFX_Moon_MatchObject_4;

    public AudioClip SFX_Moon_GachaHit;
    public AudioClip SFX_Moon_GachaOpen;
    public AudioClip SFX_Moon_GaugeUp;
    public AudioClip SFX_Moon_HarvestFruit;
    public AudioClip SFX_Moon_RewardObtained;

    public AudioClip SFX_TempleUpgrade;

    public AudioClip SFX_Kala_TapGiveButton;
    public AudioClip SFX_Kala_ItemHitsShip;
    public AudioClip SFX_Kala_TapCollectReward;
    public AudioClip SFX_Kala_QuestConditionComplete;

    public AudioClip SFX_VictoryChestHitsHUD;
    public AudioClip SFX_VictoryChest_TapUnlock;
    public AudioClip SFX_VictoryChest_TapCollect;
    public AudioClip SFX_VictoryChest_UnlockNow;

    public AudioClip SFX_VictoryChest_TimerHitsZero;

    public AudioClip SFX_Challenge_OutOfTime;
    public AudioClip SFX_Challenge_TimeAdded;
    public AudioClip SFX_Challenge_ExitFail;
    public AudioClip SFX_Challenge_DoubleReward;
    public AudioClip SFX_ShowChallengeRewards;

    public AudioClip SFX_DupeAppears;
    public AudioClip SFX_DupeGlassCracks_1;
    public AudioClip SFX_DupeGlassCracks_2;
    public AudioClip SFX_DupeGlassShatters;

    public AudioClip SFX_TapGenerator;
    public AudioClip SFX_CreateHighLevelMatch;

    public AudioClip SFX_StartPuzzleLevel;
    public AudioClip SFX_PuzzleLevelNoMovesLeft;
    public AudioClip SFX_BuyLives;
    public AudioClip SFX_TapABoostButton;
    public AudioClip SFX_BuyBoost;
    public AudioClip SFX_UseBomb;
    public AudioClip SFX_UseShovel;
    public AudioClip SFX_UseSwapper;
    public AudioClip SFX_PuzzleLevelComplete;
    public AudioClip SFX_MovedUpInLeaderboard;

    public AudioClip SFX_PressSpinButton;
    public AudioClip SFX_WheelTick;
    public AudioClip SFX_WheelStop;
    public AudioClip SFX_WheelPremiumStopped;
    public AudioClip SFX_WheelGotPremiumWheel;
    public AudioClip SFX_WheelCollectNormalReward;
    public AudioClip SFX_WheelCollectPremiumReward;
    public AudioClip SFX_EventOverCollectReward;

    public AudioClip SFX_PointsEarned_Short_1;
    public AudioClip SFX_PointsEarned_Short_2;
    public AudioClip SFX_PointsEarned_Medium;
    public AudioClip SFX_PointsEarned_Long_1;
    public AudioClip SFX_PointsEarned_Long_2;
    public AudioClip SFX_MasteryLevelUp;

    public AudioClip SFX_Friend_Profile_SelectPortrait;
    public AudioClip SFX_Friend_Profile_Save;
    public AudioClip SFX_Friend_Profile_ProfanityFound;
    public AudioClip SFX_Friend_TextEntryCharacter;
    public AudioClip SFX_Friend_SendGift;
    public AudioClip SFX_Friend_CollectGift;
    public AudioClip SFX_Friend_TapInvite;
    public AudioClip SFX_Friend_List_EditOn;
    public AudioClip SFX_Friend_List_EditOff;
    public AudioClip SFX_Friend_ShowHideFriend;
    public AudioClip SFX_Friend_ListEditSave;
    public AudioClip SFX_Friend_SocialDragonProgress;
    public AudioClip SFX_Friend_SocialDragonGet;
    public AudioClip SFX_Friend_Search_X;
    public AudioClip SFX_Friend_SearchTriggered;
    public AudioClip SFX_Friend_AddFriend;
    public AudioClip SFX_Friend_AcceptFriend;
    public AudioClip SFX_Friend_MapToggleGroupExpand;

    public AudioClip SFX_ZomblinTowerHitByEnergyFull;
    public AudioClip SFX_ZomblinTowerHitByEnergy;
    public AudioClip SFX_ZomblinTowerDestroyed;
    public AudioClip SFX_ZomblinTowerTappedByPlayer_Overlay1;

    public AudioClip SFX_CampNodeHeal;

    public AudioClip SFX_EzraAppearFirstLevel;

    public AudioClip SFX_Celebrate_CampUnlocked;
    public AudioClip SFX_Celebrate_FirstDragon_AnimationAudio;
    public AudioClip SFX_Celebrate_FirstDragon;
    public AudioClip SFX_Celebrate_FirstDragon_NameComplete;
    public AudioClip SFX_Celebrate_KalaSaved_AnimationAudio;
    public AudioClip SFX_Celebrate_KalaSaved_PostAnimation;
    public AudioClip SFX_Celebrate_LevelRewardsUnlocked;
    public AudioClip SFX_Celebrate_QuestsUnlocked;

    public UberDictionary<CurrencyID, AudioClip> CurrencyHitUI_SFX;

    [Space(10)]
    [Space(10)]
    [Header("--- Audio Bundles ---")]

    // AUDIO BUNDLE: inspector assigned audio bundles that you can choose from depending on the BundlePlayTypeID you provide
    public AudioClip[] SFX_Bundle_Match3_Object;
    public AudioClip[] SFX_Bundle_LifeParticleHit;
    public AudioClip[] SFX_Bundle_WinQualityStamps;
    public AudioClip[] SFX_Bundle_EnemyChamberDarkMagic;
    public AudioClip[] SFX_Bundle_EnemyDies;
    public AudioClip[] SFX_Bundle_DragonFireballChambered;
    public AudioClip[] SFX_Bundle_DragonFireballShoot;
    public AudioClip[] SFX_Bundle_DragonFireballHit;
    public AudioClip[] SFX_Bundle_PageFlipSound;
    public AudioClip[] SFX_Bundle_SpecialMatchMade;
    public AudioClip[] SFX_Bundle_EnemyLaugh;
    public AudioClip[] SFX_Bundle_EnemyAppear;
    public AudioClip[] SFX_Bundle_BuildSwoop;
    public AudioClip[] SFX_Bundle_HarvestSwoop;
    public AudioClip[] SFX_Bundle_DropFromCarryHitGround;
    public AudioClip[] SFX_Bundle_ZomblinTowerDamaged;
    public AudioClip[] SFX_Bundle_EzraAppear_Fireworks;
    public AudioClip[] SFX_Bundle_ModularPointsBanked;

    [Space(10)]
    [Header("--- Royal Egg Bank SFX ---")]
    [Space(10)]

    public AudioClip BuyingEggBankContents;

    public AudioClip ConfirmEggDecision;

    public AudioClip DecisionEggOpened;

    public AudioClip JeweledEggAppears;

    public AudioClip JeweledEggBounce;

    public AudioClip JeweledEggCollectedFinal;

    public AudioClip JeweledEggCollected;

    public AudioClip OpenedEggBank;

    public AudioClip SelectedEgg;

    public AudioClip SplitOpenJeweledEggShort;

    [Space(10)]
    [Header("--- Manual Dragon Sleep Control UI ---")]
    [Space(10)]

    public AudioClip SFX_ForceDragonsWakeUp;
    public AudioClip SFX_ForceDragonsGoToSleep;

    void Awake() {
        CurrencyHitUI_SFX = new UberDictionary<CurrencyID, AudioClip>(
            "s_currencyHitUI_SFX", "AudioManager") {
            {
                CurrencyID.Emblems, SFX_EmblemHitsUI
            },
            {
                CurrencyID.Stone, SFX_EmblemHitsUI
            },
            {
                CurrencyID.Premium, SFX_EmblemHitsUI
            }, {
                CurrencyID.Energy, SFX_EmblemHitsUI
            }
        };
    }

    /// <summary>
    /// Private member variable containing guids to represent current looped sounds and their ID.
    /// </summary>
    private UberDictionary<int, Component_PlayingAudio> m_loopedSounds = new UberDictionary<int, Component_PlayingAudio>("LoopedSounds", "AudioManager.cs");

    /// <summary>
    /// List of Components of audio clips currently playing.
    /// </summary>
    private List<Component_PlayingAudio> m_playingAudio = new List<Component_PlayingAudio>();

    public void SoundToggled(bool isOn) {
        IsSoundOn = isOn;
    }

    /// <summary>
    /// Play the specified audio clip at a location in front of current in-scene Camera.
    /// </summary>
    /// <param name="clip">Clip.</param>
    public void Play(AudioClip clip, float percentOfBaselineVolume = 1.0f) {
        var mcX = CameraManager.Camera.transform.position.x;
        var mcY = CameraManager.Camera.transform.position.y;

        PlayAt(clip, new Vector3(mcX, mcY, 0), percentOfBaselineVolume);
    }

    /// <summary>
    /// Play the specified audio bundle at location in front of current in-scene Camera.
    /// </summary>
    /// <param name="bundle">Bundle.</param>
    /// <param name="bundlePlayType">Bundle play type.</param>
    public void Play(AudioClip[] bundle, BundlePlayTypeID bundlePlayType) {
        var mcX = CameraManager.Camera.transform.position.x;
        var mcY = CameraManager.Camera.transform.position.y;

        PlayAt(bundle, bundlePlayType, new Vector3(mcX, mcY, 0), 1.0f);
    }

    /// <summary>
    /// Play the specified audio clip at the source location where an in-game object is located.
    /// </summary>
    public void PlayAt(AudioClip clip, GameObject sourceObject) {
        PlayAt(clip, sourceObject, Vector3.zero);
    }

    /// <summary>
    /// Play an audio clip at the location of a GUI element using WorldPosition.
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="guiObject"></param>
    public void PlayAtGui(AudioClip clip, GameObject guiObject) {
        Vector3 worldPos = GuiManager.GetWorldPositionOfGUI(guiObject);
        PlayAt(clip, worldPos);
    }

    /// <summary>
    /// Play the specified audio clip at the specified location.
    /// </summary>
    public void PlayAt(AudioClip clip, Vector3 location, float percentOfBaselineVolume = 1.0f) {
        PlayAt(clip, null, location, percentOfBaselineVolume);
    }

    /// <summary>
    /// Play the specified audio clip bundle at the source location where an in-game object is located.
    /// </summary>
    public void PlayAt(AudioClip[] bundle, BundlePlayTypeID bundlePlayType, GameObject sourceObject, float percentOfBaselineVolume = 1.0f) {
        var audioClip = AudioBundle.GetClip(bundle, bundlePlayType);
        PlayAt(audioClip, sourceObject, Vector3.zero, percentOfBaselineVolume);
    }

    /// <summary>
    /// Play the specified audio clip bundle at the specified location.
    /// </summary>
    public void PlayAt(AudioClip[] bundle, BundlePlayTypeID bundlePlayType, Vector3 location, float percentOfBaselineVolume = 1.0f) {
        var audioClip = AudioBundle.GetClip(bundle, bundlePlayType);
        PlayAt(audioClip, null, location, percentOfBaselineVolume);
    }

    /// <summary>
    /// Play the specified audio clip bundle at the source location where an in-game object is located. This modifies
    /// play behavior by where it is in an object chain, see calls to this Method to see example.
    /// </summary>
    /// <param name="bundle"></param>
    /// <param name="bundlePlayType"></param>
    /// <param name="sourceObject"></param>
    /// <param name="itemLevel"></param>
    public void PlayAt_ItemLevelBased(AudioClip[] bundle, BundlePlayTypeID bundlePlayType, GameObject sourceObject, int itemLevel, float percentOfBaselineVolume = 1.0f) {
        var audioClip = AudioBundle.GetClip(bundle, bundlePlayType, itemLevel);
        PlayAt(audioClip, sourceObject, Vector3.zero, percentOfBaselineVolume);
    }

    /// <summary>
    /// Play the specified audio clip bundle at the specified location. This modifies
    /// play behavior by where it is in an object chain, see calls to this Method to see example.
    /// </summary>
    /// <param name="bundle"></param>
    /// <param name="bundlePlayType"></param>
    /// <param name="location"></param>
    /// <param name="itemLevel"></param>
    public void PlayAt_ItemLevelBased(AudioClip[] bundle, BundlePlayTypeID bundlePlayType, Vector3 location, int itemLevel, float percentOfBaselineVolume = 1.0f) {
        var audioClip = AudioBundle.GetClip(bundle, bundlePlayType, itemLevel);
        PlayAt(audioClip, null, location, percentOfBaselineVolume);
    }

    private void PlayAt(AudioClip clip, GameObject sourceObject, Vector3 location, float percentOfBaselineVolume = 1.0f) {
        if (IsSoundOff) {
            return;
        }

        Component_PlayingAudio newAudioPlayer = Globals.CreateFromPrefab(k_prefabName_AudioPlayer3D)
                                                          .GetComponent<Component_PlayingAudio>();

        if (sourceObject != null) {
            newAudioPlayer.Init(clip, sourceObject, percentOfBaselineVolume);
        }
        else {
            newAudioPlayer.Init(clip, new Vector3(location.x, location.y, 0), percentOfBaselineVolume);
        }

        m_playingAudio.Add(newAudioPlayer);
    }

    /// <summary>
    /// Play the specified audio clip repeatedly at the source location where an in-game object is located.
    /// </summary>
    public int LoopAt(AudioClip clip, GameObject sourceObject, bool killSoundWhenSourceDies) {
        return LoopAt(clip, sourceObject, killSoundWhenSourceDies, Vector3.zero);
    }

    /// <summary>
    /// Play the specified audio bundle repeatedly at the source location where an in-game object is located.
    /// </summary>
    public int LoopAt(AudioClip[] bundle, GameObject sourceObject, bool killSoundWhenSourceDies) {
        var audioClip = AudioBundle.GetClip(bundle, BundlePlayTypeID.Random);
        return LoopAt(audioClip, sourceObject, killSoundWhenSourceDies, Vector3.zero);
    }

    /// <summary>
    /// Play the specified audio clip repeatedly at the specified location.
    /// </summary>
    public int LoopAt(AudioClip clip, Vector3 location, bool killSoundWhenSourceDies) {
        return LoopAt(clip, null, killSoundWhenSourceDies, location);
    }

    /// <summary>
    /// Play the specified audio bundle repeatedly at the specified location.
    /// </summary>
    public int LoopAt(AudioClip[] bundle, Vector3 location, bool killSoundWhenSourceDies) {
        var audioClip = AudioBundle.GetClip(bundle, BundlePlayTypeID.Random);
        return LoopAt(audioClip, null, killSoundWhenSourceDies, location);
    }

    private int LoopAt(AudioClip clip, GameObject sourceObject, bool killSoundWhenSourceDies, Vector3 location) {
        if (IsSoundOff) {
            return -1;
        }

        Component_PlayingAudio newAudioPlayer = Globals.CreateFromPrefab(k_prefabName_AudioPlayer3D)
                                                          .GetComponent<Component_PlayingAudio>();

        ++m_currentLoopClipGuid;

        // If there was a source object, init all base values.
        if (sourceObject != null) {
            newAudioPlayer.InitLoop(clip, sourceObject, Vector3.zero, m_currentLoopClipGuid, true);
        }
        // Otherwise simply map location components.
        else {
            newAudioPlayer.InitLoop(clip, null, new Vector3(location.x, location.y, 0), m_currentLoopClipGuid, true);
        }

        // Keep track of incredibly important looped sound data.
        m_loopedSounds.Add(m_currentLoopClipGuid, newAudioPlayer);

        return m_currentLoopClipGuid;
    }

    /// <summary>
    /// Provide a looped sound guid to stop its play.
    /// </summary>
    public void StopLoop(int loopedClipID) {
        if (m_loopedSounds.ContainsKey(loopedClipID)) {
            m_loopedSounds[loopedClipID].KillAudioManually();
        }
    }

    /// <summary>
    /// Called from within Audio Players when the Audio Players stop playing their clips.
    /// </summary>
    /// <param name="playingAudioComponent"></param>
    public void AudioStopped(Component_PlayingAudio playingAudioComponent) {
        // Do different cleanup for looped sounds.
        if (playingAudioComponent.IsLooped) {
            if (m_loopedSounds.ContainsKey(playingAudioComponent.m_clipLoopID)) {
                m_loopedSounds.Remove(playingAudioComponent.m_clipLoopID);
            }
        }
        // Otherwise do the standard list management.
        else {
            m_playingAudio.Remove(playingAudioComponent);
        }
    }

    /// <summary>
    /// Pass in a string representing the name of the variable to get an Audio Clip.
    /// Yes, this does use reflection.
    /// </summary>
    /// <param name="variableName"></param>
    public AudioClip GetClipByVariableName(string variableName) {
        AudioClip clip = null;
        try {
            clip = (AudioClip)typeof(AudioManager).GetField(variableName).GetValue(this);
            return clip;
        }
        catch (System.Exception exception) {
            GuiManager.ErrorMessage(exception, "Could not get audio clip variable via variable name with reflection in AudioManager. " +
                                               "Trying to find variable: " + variableName);
            return clip;
        }
    }

    /// <summary>
    /// Pass in a string representing the name of the variable to get an Audio Clip bundle.
    /// Yes, this does use reflection.
    /// </summary>
    /// <param name="variableName"></param>
    public AudioClip[] GetBundleByVariableName(string variableName) {
        AudioClip[] bundle = null;
        try {
            bundle = (AudioClip[])typeof(AudioManager).GetField(variableName).GetValue(this);
            return bundle;
        }
        catch (System.Exception exception) {
            GuiManager.ErrorMessage(exception, "Could not get audio clip bundle variable via variable name with reflection in AudioManager. " +
                                               "Trying to find variable: " + variableName);
            return bundle;
        }
    }

    #region Merged from OTAudioManager to consolidate audio management

/// <summary>
/// Audio play call for the "page flip" sound, which is actually NOT a page flip, but is a meh, plasti-papery nondescript
/// sound, for when OT dialogs close. Of course the "open" SFX (well, technically used for ALL overlays opening/being created) 
/// is a similar sound, so we need an inidividualized close.
/// </summary>
public static void PlayDialogClosedSound() {
    Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound[2]);

}
#endregion

#endregion
}
