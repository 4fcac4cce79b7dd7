/*
 * Runs the countdown for a timed challenge level. Init sets the limit and starts the timer, and
 * Update subtracts frame time while Running, starts the shop tutorial once 30% or less of the
 * limit is left, and shows the time-up banner when time runs out. Buying extra time charges
 * premium currency at a cost that doubles per paid purchase, adds time and restarts the timer. The
 * free-boost flag is static and persisted through OnLoad and OnSave, while time left and the
 * purchase count come per level through SetSavedData; called before Init, the saved time is kept
 * because Init fills time left only when it is negative.
 */
using System.Collections;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class GGChallengeLevelController : Singleton<GGChallengeLevelController>
{
    public enum TutorialState
    {
        ShowingGameTip,
        ShowShopButton,
        ShopIsOpen,
        Disabled,
    }

    /// <summary>
    /// Advances from Disabled to ShowingGameTip when the tip is shown, then to ShowShopButton when
    /// the shop modal opens. Update returns ShopIsOpen to Disabled once no shop is showing.
    /// </summary>
    public TutorialState ShopTutorialState = TutorialState.Disabled;

    private LevelState levelState = LevelState.Intro;
    /// <summary>
    /// -1 means no saved time, so Init fills it with the full limit.
    /// </summary>
    private float timeLeftInSeconds = -1;
    private float totalTimeInSeconds;
    private int numPurchasesMade;

    /// <summary>
    /// Static, so it is shared across levels; only the first purchase ever made is free.
    /// </summary>
    private static bool hasReceivedFreeTimeBoost;

    public float TimeLeftInSeconds
    {
        get { return timeLeftInSeconds; }
    }

    public int NumPurchasesMade
    {
        get { return numPurchasesMade; }
    }

    /// <summary>
    /// With a 300 s limit and 120 s left this is 180; after bought time pushes time left above the
    /// limit, the result is negative.
    /// </summary>
    public float TotalTimeTaken
    {
        get { return totalTimeInSeconds - timeLeftInSeconds; }
    }

    private enum LevelState
    {
        Intro,
        Running,
        Paused,
        Finished,
        Disabled
    }

    public static void OnLoad(SaveData_PlayerData data)
    {
        hasReceivedFreeTimeBoost = data.HasReceivedFreeTimeBoost;
    }

    public static void OnSave(SaveData_PlayerData data)
    {
        data.HasReceivedFreeTimeBoost = hasReceivedFreeTimeBoost;
    }

    public void Init(float totalTimeInSeconds)
    {
        this.totalTimeInSeconds = totalTimeInSeconds;
        if (timeLeftInSeconds < 0) timeLeftInSeconds = totalTimeInSeconds;

        InLevel_UIEventHandler.Instance.LevelTimer.gameObject.SetActive(true);

        levelState = LevelState.Intro;
        StartTimer();
    }

    /// <summary>
    /// Affordability is checked first. The first purchase sets the free flag without counting as a
    /// purchase, so paid purchases start at the base cost. The level's TimesExitedWithoutEnd is
    /// also incremented and the level saved.
    /// </summary>
    public void OnExtraTimePurchased()
    {
        int cost = GetTimeBoostCost();
        float increment = GetTimeAwarded();

        if (!Currencies.CanAfford(CurrencyID.Premium, cost))
        {
            Currencies.ShowNotEnoughPremiumCurrency(false, false);
            return;
        }

        if (!hasReceivedFreeTimeBoost)
        {
            SetFreeTimeBoostUsed();
        }
        else
        {
            numPurchasesMade++;
        }

        Currencies.Charge(CurrencyID.Premium, cost);
        AwardMoreTime(increment);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Challenge_TimeAdded);
        MusicManager.AudioPlayer.FadeIn(1f);

        Level level = Game.Instance.CurrentLevel;
        level.Data.TimesExitedWithoutEnd++;
        GGSaveLoad.SaveLevelData(level.GetSaveDataObject(), level.ID);

        GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.BUY_TIME, Game.Instance.CurrentLevel.ID, null, -1, cost);
    }

    /// <summary>
    /// Costs 0 until the free boost is used, then 50 * 2^min(purchases, 2): 0 purchases gives 50, 1
    /// gives 100, 2 or more give 200.
    /// </summary>
    public int GetTimeBoostCost()
    {
        if (!hasReceivedFreeTimeBoost)
        {
            return 0;
        }

        int cappedNumPurchases = Mathf.Min(numPurchasesMade, 2);
        return 50 * (int) Mathf.Pow(2, cappedNumPurchases);
    }

    /// <summary>
    /// Player data is saved right away, so the flag is persisted without waiting for a later save.
    /// </summary>
    private void SetFreeTimeBoostUsed()
    {
        hasReceivedFreeTimeBoost = true;
        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
    }

    public float GetTimeAwarded()
    {
        return Game.Instance.CurrentLevel.Data.ChallengeTimeLimitSecondsPurchase;
    }

    /// <summary>
    /// The level resets only when time is up, so cancelling while time remains leaves it running.
    /// </summary>
    public void OnExtraTimeCancelled()
    {
        if (IsTimeUp())
        {
            Game.Instance.CurrentLevel.SetState(LevelStateID.Resetting);
        }
    }

    public void SetAsDisabled()
    {
        levelState = LevelState.Disabled;
    }

    public void SetSavedData(float timeLeftInSeconds, int numPurchases)
    {
        this.timeLeftInSeconds = timeLeftInSeconds;
        this.numPurchasesMade = numPurchases;
    }

    public void StartTimer()
    {
        levelState = LevelState.Running;
    }

    /// <summary>
    /// Disabled and Finished ignore pausing, so a finished timer can only be restarted through
    /// AwardMoreTime.
    /// </summary>
    public void SetPaused(bool isPaused)
    {
        if (levelState == LevelState.Disabled || levelState == LevelState.Finished) return;

        if (isPaused)
            levelState = LevelState.Paused;
        else
            levelState = LevelState.Running;
    }

    /// <summary>
    /// Sets Running from any state, including Finished and Disabled, which is how buying time after
    /// time-up restarts the countdown.
    /// </summary>
    public void AwardMoreTime(float additionalTimeInSeconds)
    {
        timeLeftInSeconds += additionalTimeInSeconds;
        levelState = LevelState.Running;
    }

    public void Deactivate()
    {
        InLevel_UIEventHandler.Instance.LevelTimer.gameObject.SetActive(false);
        levelState = LevelState.Disabled;
    }

    private void Update()
    {
        if (levelState == LevelState.Disabled) return;

        if (levelState == LevelState.Running)
        {
            timeLeftInSeconds -= Time.deltaTime;

            // With a 300 s limit this starts at 90 s left. It is checked every frame, but
            // ShowShopTutorial's checks stop it from repeating.
            if (timeLeftInSeconds <= 0.3 * totalTimeInSeconds)
            {
                ShowShopTutorial();
            }

            if (timeLeftInSeconds < 0)
            {
                StartCoroutine(ShowTimeUpBanner());
                // Moving to Finished stops this branch, so the banner coroutine starts only once.
                levelState = LevelState.Finished;
            }

            // Clamped after the checks above, so time left never goes below 0 and a finished timer
            // shows 0.
            timeLeftInSeconds = Mathf.Max(0, timeLeftInSeconds);
        }
        else if (levelState == LevelState.Paused && ShopTutorialState == TutorialState.ShowingGameTip)
        {
            UpdateShopTutorial();
        }

        // The timer display is refreshed every frame unless Disabled, including while Paused or
        // Finished.
        InLevel_UIEventHandler.Instance.LevelTimer.SetTimerValue(timeLeftInSeconds, totalTimeInSeconds, levelState == LevelState.Paused);

        if (ShopTutorialState == TutorialState.ShopIsOpen && !InLevel_UIEventHandler.Instance.IsAnyShopShowing)
        {
            ShopTutorialState = TutorialState.Disabled;
            Component_NGUI_ShopMenu.ClearGrid();
        }
    }

    /// <summary>
    /// Uses a 0.2 s margin; a finished timer is clamped to 0, so it always counts as up.
    /// </summary>
    public bool IsTimeUp()
    {
        return timeLeftInSeconds < 0.2f;
    }

    /// <summary>
    /// Runs while paused on the game tip; once the tip is recorded as shown, nothing is pausing and
    /// the level is playing, it opens the shop modal with outside-tap closing turned off, stacked
    /// on other popups.
    /// </summary>
    private void UpdateShopTutorial()
    {
        if (TomeTip.TipsShownBefore.Contains(GameTipTypeID.Tip_Challenge_Levels_Shop.ToString())
            && Game.Instance.CurrentLevel.ActivePausers.Count == 0 && Game.Instance.CurrentLevel.State == LevelStateID.Playing)
        {
            ShopTutorialState = TutorialState.ShowShopButton;
            PopupManager.Show(ModalDialogDefinition.Create("ModalChallengeLevelsShopTutorial").SetExternalTapClose(false), PopupAdditionMode.STACK);
        }
    }

    /// <summary>
    /// Shows the tip only if it was never shown before, the tutorial is Disabled, nothing is
    /// pausing and the level is playing.
    /// </summary>
    private void ShowShopTutorial()
    {
        if (!TomeTip.TipsShownBefore.Contains(GameTipTypeID.Tip_Challenge_Levels_Shop.ToString())
            && ShopTutorialState == TutorialState.Disabled
            && Game.Instance.CurrentLevel.ActivePausers.Count == 0 && Game.Instance.CurrentLevel.State == LevelStateID.Playing)
        {
            TomeTip.ShowGameTip(GameTipTypeID.Tip_Challenge_Levels_Shop);
            ShopTutorialState = TutorialState.ShowingGameTip;
        }
    }

    private IEnumerator ShowTimeUpBanner()
    {
        Debug.Log("Showing time up banner");
        
        InLevel_UIEventHandler.Instance.TimeUpBanner.SetActive(true);
        InLevel_UIEventHandler.Instance.TimeUpBanner.GetComponent<Component_NGUI_UITransition>().Show();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Challenge_OutOfTime);
        MusicManager.AudioPlayer.FadeOut(1f, 0f);

        // After one second, the buy-time popup opens only if the player is still in a challenge
        // area and the level is still playing; otherwise the banner is just deactivated.
        yield return new WaitForSeconds(1f);

        if (Game.InAChallengeArea)
        {
            if (Game.Instance.CurrentLevel.State == LevelStateID.Playing)
            {
                InLevel_UIEventHandler.Instance.TimeUpBanner.GetComponent<Component_NGUI_UITransition>().Hide();
                InLevel_UIEventHandler.Instance.ShowBuyTimePopup();
            }
            else
            {
                InLevel_UIEventHandler.Instance.TimeUpBanner.SetActive(false);
            }
        }
    }
}
