/*
 * Manages a timed-offer button for one fixed bundle ID. Awake hides the object, and Init starts a
 * coroutine that runs CheckForActiveBundles once a second until one pass shows the button. A pass
 * walks a chain of gates, starts the bundle timer the first time, may open the offer popup, and
 * then shows the button with a countdown that a timer listener keeps current. Update and the
 * listener hide the button again when the saved status leaves ACTIVE or the timer expires.
 */
using System;
using System.Collections;
using  BrataRen.MergeDragons;
using UnityEngine;

public class Component_NGUI_ManualTimedOffer : MonoBehaviour
{
    public UILabel CountdownLabel;

    private BundleData currentBundle;
    private bool _bundleActive;

    public void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Init()
    {
        // Each check deactivates this object, which would stop a coroutine running on it, so an
        // ancestor component hosts the loop when one exists.
        MonoBehaviour host = transform.parent != null ? transform.parent.GetComponentInParent<MonoBehaviour>() : null;
        (host != null ? host : this).StartCoroutine(PeriodicallyCheckForBundles());
    }

    private IEnumerator PeriodicallyCheckForBundles()
    {
        // Nothing in this class resets _bundleActive, so the loop ends after the first pass that
        // shows the button.
        while (!_bundleActive)
        {
            CheckForActiveBundles();
            yield return new WaitForSeconds(1f);
        }
    }

    private void CheckForActiveBundles()
    {
        // Each pass starts hidden; only a pass that clears every gate shows the object again.
        gameObject.SetActive(false);

        string bundleId = "baby_dragons_2";
        int powerNeeded = 13;

        if (DrawnObject.TotalDragonPower < powerNeeded)
        {
            return;
        }

        if (ShopSaveManager.HasPurchasedTimedBundleChest(bundleId))
        {
            return;
        }

        currentBundle = GGServices.GetBundleService().GetBundle(bundleId.ToLower());

        if (currentBundle == null)
        {
            return;
        }
        

        BundleStatus bundleStatus = (BundleStatus) GGServices.GetDB().GetInt(bundleId.ToLower(), (int) BundleStatus.ACTIVE);

        // Before the first presentation the feature flag must be on; once the bundle has been
        // presented, the flag is ignored.
        if (!GGServices.GetDB().GetBool("did_present_baby_dragon_bundle_2", false) &&
            !MergeDragonsAppConfig.BABY_DRAGON_PACK_2_ENABLED)
        {
            gameObject.SetActive(false);
            currentBundle = null;
            return;
        }

        if (bundleStatus != BundleStatus.ACTIVE)
        {
            gameObject.SetActive(false);
            currentBundle = null;
            return;
        }


        var wasNiceMonster = false;

        var timerData = GGServices.GetTimerService().GetTimer(bundleId);

        // No timer means the bundle was never started. If the remote-updated definition data is
        // present, the bundle is set ACTIVE, its timer starts, the popup opens at once and the
        // bundle is marked as presented.
        if (timerData == null)
        {
            var iapBundleData = PremiumCurrencyPackDefinition.GetTimedBundleChestDefinition(bundleId.ToLower());

            if (iapBundleData == null || !iapBundleData.updatedWithRemote)
            {
                return;
            }

            GGServices.GetDB().SetInt(bundleId, (int) BundleStatus.ACTIVE, false);
            GGServices.GetBundleService().StartBundleTimer(bundleId, false);
            wasNiceMonster = true;
            OnButtonClicked();
            GGServices.GetDB().SetBool("did_present_baby_dragon_bundle_2", true, true);
        }
        else if (timerData.Status == EnumTimerStatus.EXPIRED)
        {
            gameObject.SetActive(false);
            currentBundle = null;
            StopTimerForCurrentBundle();
            return;
        }

        if (!GGServices.GetDB().GetBool("did_present_baby_dragon_bundle_2", false))
        {
            wasNiceMonster = true;
        }

        // Covers a running timer whose popup was never shown. The popup is skipped while another
        // popup or a cinematic is on screen.
        if (wasNiceMonster && IsReadyToShowTimedBundlePopup())
        {
            OnButtonClicked();
            GGServices.GetDB().SetBool("did_present_baby_dragon_bundle_2", true, true);
        }

        // Fetched again because the timer may have been started above.
        timerData = GGServices.GetTimerService().GetTimer(bundleId);
        CountdownLabel.text =
            GGEventDefinition.FormatTimeSpanWithUnits(
                TimeSpan.FromSeconds(timerData.RemainingTime));


        GGServices.GetTimerService().AddListener(bundleId, TimerListener);
        gameObject.SetActive(true);
        _bundleActive = true;

        var grid = transform.parent.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
    }
    
    /// <summary>
    /// Returns true only when the unlock level exists and has been won, the bundle is unpurchased,
    /// and UTC now is past the fixed epoch-seconds threshold.
    /// </summary>
    bool IsTimedBundleAvailable(string bundleId, string bundleUnlockLevel)
    {
        if ((LevelDataManager.LevelData[bundleUnlockLevel] == null) || ((LevelDataManager.LevelData[bundleUnlockLevel]).TimesWon == 0))
        {
            return false;
        }

        if (ShopSaveManager.HasPurchasedTimedBundleChest(bundleId))
        {
            return false;
        }

        int time = 1527717600;
        
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        DateTime baseDate = epoch.AddSeconds(time);
        if (DateTime.UtcNow < baseDate)
        {
            return false;
        }

        return true;
    }

    private bool IsReadyToShowTimedBundlePopup()
    {
        if (Component_NGUI_IsModal.AreAnyPopupsShowing() ||  (Singleton<WorldMap_UIEventHandler>.Exists && Singleton<WorldMap_UIEventHandler>.Instance.GGCinematicController.IsInCinematic()) ||  (Singleton<InLevel_UIEventHandler>.Exists && Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.IsInCinematic()))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Hides the button on any frame where the saved status is not ACTIVE, for example after
    /// StopTimerForCurrentBundle writes EXPIRED.
    /// </summary>
    private void Update()
    {
        if (currentBundle != null)
        {
            if (GGServices.GetDB().GetInt(currentBundle.ID.ToLower(), 0) != (int) BundleStatus.ACTIVE)
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Prefers the in-level handler over the world map one; with neither present, nothing opens.
    /// </summary>
    public void OnButtonClicked()
    {
        if (currentBundle != null)
        {
            if (Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.ShowTimedBundle(currentBundle);
            }
            else if (Singleton<WorldMap_UIEventHandler>.Exists)
            {
                Singleton<WorldMap_UIEventHandler>.Instance.ShowTimedBundle(currentBundle);
            }
        }
    }

    private void TimerListener(string i_timerID, double i_duration,
        double i_remaining, EnumTimerStatus i_timerStatus)
    {
        if (i_timerStatus == EnumTimerStatus.EXPIRED)
        {
            StopTimerForCurrentBundle();
        }
        else
        {
            CountdownLabel.text = GGEventDefinition.FormatTimeSpanWithUnits(TimeSpan.FromSeconds(i_remaining));
        }
    }

    /// <summary>
    /// Saves EXPIRED, stops the bundle timer and hides the button. A null currentBundle makes it a
    /// no-op.
    /// </summary>
    private void StopTimerForCurrentBundle()
    {
        if (currentBundle != null)
        {
            GGServices.GetDB().SetInt(currentBundle.ID, (int) BundleStatus.EXPIRED, false);
            GGServices.GetBundleService().StopBundleTimer(currentBundle.ID);

            gameObject.SetActive(false);
        }
    }
}
