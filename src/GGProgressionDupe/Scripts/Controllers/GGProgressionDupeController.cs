/*
 * Runs the "progression dupe" cases. A case holds one prefab in its loot bundle and shows it as an
 * icon inside the case, under a countdown. If the countdown expires before purchase, the case is
 * destroyed; once purchased, tapping it breaks it open and replaces it with that prefab. Every
 * step keys off the same id from GetDupeId. That id is shared by the timer service, the GGServices
 * DB, the listener registry and the shop purchase check. On creation,
 * OnProgressionDupeCaseCreation either starts, resumes or ends the timer, and the dialog, purchase
 * and tap handlers follow.
 */
using BrataRen.MergeDragons;
using System.Collections;
using UnityEngine;

public class GGProgressionDupeController : Singleton<GGProgressionDupeController>
{
    /// <summary>
    /// Concatenates the prefab name and GUID string with no separator, so "Foo" and "1a2b" give
    /// "Foo1a2b". Each case gets its own timer id this way.
    /// </summary>
    public string GetDupeId(DrawnObject drawnObject)
    {
        return drawnObject.Definition.PrefabName + drawnObject.GUID_String;
    }

    public void StartTimer(DrawnObject drawnObject)
    {
        string dupeId = GetDupeId(drawnObject);

        // Writes 1 under the dupe id; DestroyDupeCase later writes 3 under the same key.
        GGServices.GetDB().SetInt(dupeId, 1);

        // The duration comes from the app config and depends on whether the game is in a home
        // area.
        long timeSeconds = Game.InAHomeArea ? MergeDragonsAppConfig.PROGRESSION_HOME_DUPE_DURATION : MergeDragonsAppConfig.PROGRESSION_EVENT_DUPE_DURATION;
        TimerData timerData = new TimerData(dupeId, System.DateTime.UtcNow, timeSeconds);
        GGServices.GetTimerService().AddTimer(timerData);

        // Hooks the object to the new timer so its bar updates and expiry destroys it.
        AddListener(drawnObject);
    }

    public void StopTimer(string timerId)
    {
        // A null or empty id is ignored rather than passed to the timer service.
        if(!string.IsNullOrEmpty(timerId))
        {
            GGServices.GetTimerService().StopTimer(timerId);
        }
    }

    public void AddListener(DrawnObject obj)
    {
        string timerId = GetDupeId(obj);

        // Pushes the current timer state to the bar straight away, so it is filled before the
        // first callback arrives.
        UpdateObjectTimerBar(obj, GGServices.GetTimerService().GetTimer(timerId));

        // The callback ignores the duration and remaining values it receives. It refetches the
        // timer by id and uses that for both the bar and the expiry check.
        GGServices.GetTimerService().AddListener(timerId, (i_timerID, i_duration, i_remaining, i_timerStatus) => 
        {
            TimerData td = GGServices.GetTimerService().GetTimer(timerId);
            UpdateObjectTimerBar(obj, td);

            // The object may already have been destroyed by the time the timer fires, so expiry
            // only destroys a case that still exists.
            if (td.Status == EnumTimerStatus.EXPIRED && obj != null && obj.gameObject != null)
            {
                DestroyDupeCase(obj, i_timerID, td);
            }
        });
    }

    private void UpdateObjectTimerBar(DrawnObject obj, TimerData timerData)
    {
        if (obj.GetProgressBar() == null) return;
        if (obj.GetProgressBar().ProgressBarSlider == null) return;

        ProgressMeter_TimeDown pmt = obj.GetProgressBar().ProgressBarSlider.GetComponent<ProgressMeter_TimeDown>();
        if (pmt == null) return;
        // A missing timer zeroes both duration and seconds left instead of throwing.
        pmt.m_duration = timerData == null ? 0 : (float)timerData.Duration;
        pmt.m_secondsLeft = timerData == null ? 0 : (float)timerData.RemainingTime;
    }

    private void DestroyDupeCase(DrawnObject obj, string id, TimerData timerData)
    {
        if (obj == null || obj.gameObject == null) return;

        // Sends the "expire" event before the object is destroyed, while its loot bundle can still
        // be read.
        GGAnalyticsHelper.SendProgressionDupeEvent("expire", MatchObjectDefinition.Definitions[GetLoot(obj)], 0L, timerData.RemainingTime);

        float posX = obj.transform.position.x;
        Vector3 pos = obj.transform.position;
        // The impact particles spawn at the case's x and y, offset 0.5 from its proper z depth.
        Globals.CreateFromPrefabAt("ParticleRoot_EarthImpact", new Vector3(posX, pos.y, obj.GetProperZDepth() - 0.5f));

        obj.DestroyDrawnObject();
        // Records 3 under the id before stopping the timer.
        GGServices.GetDB().SetInt(id, 3);

        StopTimer(id);
    }

    public void OnProgressionDupeCaseCreation(DrawnObject obj)
    {
        string timerId = GetDupeId(obj);
        TimerData timerData = GGServices.GetTimerService().GetTimer(timerId);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeAppears);

        // A running timer resumes the case. The listener is added only if none is registered for
        // this id, which avoids a second callback.
        if (timerData != null && timerData.Status == EnumTimerStatus.STARTED)
        {
            if (!GGServices.GetTimerService().HasListener(timerId))
            {
                AddListener(obj);
            }

            CreateDupeIcon(obj);
            AttachProgressMeterTimer(obj, timerData);
        }
        else if (timerData != null && timerData.Status == EnumTimerStatus.EXPIRED && !ShopSaveManager.HasPurchasedProgressionDupe(timerId))
        {
            DestroyDupeCase(obj, timerId, timerData);
        }
        else if (timerData == null)
        {
            StartTimer(obj);
            CreateDupeIcon(obj);

            // The timer is read again because StartTimer has just created it.
            timerData = GGServices.GetTimerService().GetTimer(timerId);
            AttachProgressMeterTimer(obj, timerData);

            //Analytics event
			GGAnalyticsHelper.SendProgressionDupeEvent("visible", MatchObjectDefinition.Definitions[GetLoot(obj)], 0L, timerData.RemainingTime);
        }
    }

    /// <summary>
    /// Builds a draw-only copy of the loot, parents it to the case and fits it inside. For example,
    /// a case 2 units tall caps the icon's largest side at 1.7. Colliders are disabled so the icon
    /// gets no 2D physics or raycast hits.
    /// </summary>
    private void CreateDupeIcon(DrawnObject jar)
    {
        DrawnObject obj = DrawnObject.Create((GetLoot(jar)));
        obj.InitAsDrawOnly();

        obj.SetRootPosition(jar.DrawnCenter.x, jar.DrawnCenter.y);

        Renderer jarRenderer = jar.GetComponent<Renderer>();
        Renderer objRenderer = obj.GetComponent<Renderer>();

        float jarHeight = jarRenderer.bounds.size.y * 0.85f;;
        
        if (objRenderer.bounds.size.y > jarHeight)
        {
            // Scales the icon down only when it is taller than the cap; smaller icons keep their
            // size.
            Globals.SetLocalScaleToXOnLargestSide(obj.gameObject, jarHeight);
        }

        obj.Root.transform.parent = jar.transform;

        if(obj.Definition.PrefabName == "Hero_DragonSkull")
        {
            // This one prefab gets a 0.35 local x offset; every other icon is centred.
            obj.SetLocalRootPosition(0.35f, 0f, 0.01f);
        }
        else
        {
            obj.SetLocalRootPosition(0, 0, 0.01f);
        }
        
        // If the icon's bottom sits 0.4 above the case's bottom, it moves down 0.3, which is 75%
        // of the gap.
        float yObjDifWithJar = objRenderer.bounds.min.y - jarRenderer.bounds.min.y;
        obj.SetRootPosition(obj.X, obj.Y - yObjDifWithJar * 0.75f, obj.Z);

        var components = obj.GetComponents<Collider2D>();
        foreach(Collider2D c in components)
        {
            c.enabled = false;
        }
    }

    public void OnProgressionDupeCasePurchasedCreation(DrawnObject obj)
    {
        //Crack shenanigans
        Transform cracksT = obj.GetComponent<ProgressionDupe>().cracks.transform;
        // Only z is zeroed; the crack sprite keeps its local x and y.
        cracksT.localPosition = new Vector3(obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition.x, obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition.y, 0);

        // A purchased case no longer counts down, so its timer bar is removed.
        obj.DetachProgressBar();
        CreateDupeIcon(obj);
        obj.ShowConfirmationPopup();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassCracks_1);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassCracks_2);
    }
    
    private static void AttachProgressMeterTimer(DrawnObject obj, TimerData timerData)
    {
        obj.AttachProgressBar("NGUI_InWorld_TimedownMeter_Dupe");
    }

    /// <summary>
    /// A 2x3 definition gives "ProgressionDupe_Case_2x3", or "ProgressionDupe_Case_Purchased_2x3"
    /// when purchased.
    /// </summary>
    public string GetPrefabForWidthAndHeight(MatchObjectDefinition definition, bool purchased = false)
    {
        return "ProgressionDupe_Case_" + (purchased ? "Purchased_" : string.Empty) + definition.WidthInTiles + "x" + definition.HeightInTiles;
    }

    //Creation of one of the progression dupe boxes
    public void CreateCase(DrawnObject mainNewObject)
    {
        // The console test flag forces a case. Otherwise a random roll decides, and a case is
        // skipped when the board is too full.
        if (ConsoleCommands.TEST_ALWAYS_PROGRESSION_DUPE || ShouldDupe(mainNewObject))
        {
            if (!Singleton<Board>.Instance.BoardTooFullFor(mainNewObject.Definition.PrefabName))
            {
                // The case prefab matches the new object's tile footprint and spawns at its
                // centre. The object's own prefab name becomes the case's loot.
                DrawnObject.CreateAndSwoopAndSetCustomLootBundle(GetPrefabForWidthAndHeight(mainNewObject.Definition), mainNewObject.DrawnCenter, mainNewObject.Definition.PrefabName, null, false, -0.5f);
            }
        }
    }

    private static bool ShouldDupe(DrawnObject mainNewObject)
    {
        // Short-circuits, so the chance is rolled only when the definition has a dupe chance for
        // the current area type.
        return mainNewObject.Definition.HasDupeChance(Game.InAnEventArea) && Globals.Chance(mainNewObject.Definition.GetDupeChance(Game.InAnEventArea));
    }

    private static string GetLoot(DrawnObject obj)
    {
        // Reports an error and returns null when the bundle is missing or holds no prefab loot;
        // otherwise the first prefab is returned.
        if (obj.CustomLootBundle == null || !obj.CustomLootBundle.HasPrefabLoot)
        {
            GuiManager.ErrorMessage("Tried to obtain prefab from loot bundle but it was empty.");
            return null;
        }

        return obj.CustomLootBundle.PrefabLoot[0];
    }

    public void CustomCall_ProgressionDupeDialogOpen(DrawnObject drawnObject)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> CustomCall_ProgressionDupeDialogOpen : " + drawnObject.Definition.PrefabName + " -- " + drawnObject.CustomLootBundle.HasLoot);

        string timerId = GetDupeId(drawnObject);

        // Purchased cases open no offer, and neither do cases whose timer is missing or expired.
        if (!ShopSaveManager.HasPurchasedProgressionDupe(timerId))
        {
            TimerData timerData = GGServices.GetTimerService().GetTimer(timerId);
            if (timerData == null || timerData.Status == EnumTimerStatus.EXPIRED) return;

            string loot = GetLoot(drawnObject);
            Singleton<InLevel_UIEventHandler>.Instance.ShowProgressionDupeOffer(drawnObject, loot);

            //Analytics event
            GGAnalyticsHelper.SendProgressionDupeEvent("click", MatchObjectDefinition.Definitions[loot], 0L, timerData.RemainingTime);
        }
    }

    public void CustomCall_ProgressionDupePurchasedTap(DrawnObject obj)
    {
        // The award runs as a coroutine on this singleton, so its timed steps spread over several
        // frames.
        StartCoroutine(AwardDupe(obj));
    }

    IEnumerator AwardDupe(DrawnObject obj)
    {
        //If something happens, kill everything!
        Level curLevel = Game.Instance.CurrentLevel;

        //Start particles
        ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
        foreach(var p in particles)
        {
            p.transform.localScale = Vector3.one;
            p.Play();
        }
        obj.GetComponent<ProgressionDupe>().explosionParent.transform.localScale = Vector3.one;

        //We need to wait until the character pops up and looks
        yield return new WaitForSeconds(0.8f);

        if (curLevel != Game.Instance.CurrentLevel || obj == null) yield break;

        //Break box
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassShatters);
        // Shatter sound, then 0.2 s. The sequence runs about 1.75 s in all (0.8 + 0.2 + 0.75).
        yield return new WaitForSeconds(0.2f);
        

        if (curLevel != Game.Instance.CurrentLevel || obj == null) yield break;

        //Cleanup particles and disable things
        particles = obj.GetComponentsInChildren<ParticleSystem>();
        foreach (var p in particles)
        {
            Component c = p as Component;
            // Unparenting lets the particles outlive the case. Each gets an auto-kill component
            // initialised with 3.
            c.transform.parent = null;
            c.gameObject.AddComponent<Component_AutoKillTimer>().Init(3);
            c.transform.localScale = Vector3.one;
        }

        obj.GetComponent<ProgressionDupe>().glass.enabled = false;
        obj.GetComponent<ProgressionDupe>().cracks.enabled = false;

        yield return new WaitForSeconds(0.75f);


        if (curLevel != Game.Instance.CurrentLevel || obj == null) yield break;

        //Replace with the base object
        string loot = GetLoot(obj);
        // The case is swapped for a real object built from its loot prefab, which then flashes
        // white.
        DrawnObject newDrawnObject = obj.DestroyAndReplaceWith(MatchObjectDefinition.Definitions[loot]);
        Flasher.FlashWhite(newDrawnObject);
    }
}
