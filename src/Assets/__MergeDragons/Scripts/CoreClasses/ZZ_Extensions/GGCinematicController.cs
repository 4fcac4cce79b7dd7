/*
 * Runs letterboxed camera cinematics. Black bars slide in, the HUD hides, zoom input is disabled
 * and the camera tweens or swoops to a target; all of this is reversed when the cinematic ends.
 * The data-driven TryStartCinematic picks a target by name, by level location or by explicit
 * coordinates, then passes it to the Vector3 overload, which owns the _isInCinematicMode flag and
 * the bar and camera tweens. A screen-takeover cinematic instead spawns a resource prefab in front
 * of the camera and stays up until OnOKClicked. The callback stored in _onCinematicComplete is
 * fired by EndCinematic or OnOKClicked, and ZoomToSize records the size that ReturnToInitialZoom
 * later restores.
 */
using System;
using UnityEngine;

public class GGCinematicController : MonoBehaviour
{
    public Camera MainCamera;
    public CameraManager CameraManager;
    public UISprite TopBlackBar;
    public UISprite BottomBlackBar;
    public GameObject[] CinematicTargets;
    public GameObject MapUIRoot;
    public GameObject HUD;
    /// <summary>
    /// Local positions of the bars when shown (y 630 and -630) and when hidden (y 810 and -810);
    /// the bar tweens lerp between each pair, where 0 means hidden and 1 means shown.
    /// </summary>
    Vector3 kTopBarOnPosition = new Vector3(0f, 630f, 0f);
    Vector3 kTopBarOffPosition = new Vector3(0f, 810f, 0f);
    Vector3 kBottomBarOnPosition = new Vector3(0f, -630f, 0f);
    Vector3 kBottomBarOffPosition = new Vector3(0f, -810f, 0f);

    public GameObject ScreenTakeoverUI;
    GameObject _screenTakeoverAnimation;

    /// <summary>
    /// Set only by the Vector3 overload and cleared in the EndCinematic completion; while it is
    /// true, every further start through that overload returns false.
    /// </summary>
    bool _isInCinematicMode = false;
    System.Action _onCinematicComplete;
    /// <summary>
    /// Orthographic size read at the start of the last ZoomToSize and restored by
    /// ReturnToInitialZoom; the default 0 means nothing was recorded.
    /// </summary>
    float _currentZoom;

    public bool IsInCinematic()
    {
        return _isInCinematicMode;
    }

    public bool TryStartCinematic(CinematicsData cinematicsData, System.Action onCinematicComplete)
    {
        _onCinematicComplete = onCinematicComplete;
        ScreenTakeoverUI.SetActive(false);
        InputManager.IsZoomDisabled = true;
        Debug.LogFormat("Showing Cinematic with id {0} and screentakeover: {1} ", cinematicsData.ID, cinematicsData.screenTakeoverId);

        // A takeover cinematic returns here without setting _isInCinematicMode and without moving
        // the camera; it ends only through OnOKClicked, which restores the HUD, zoom input and
        // zoom.
        if(!string.IsNullOrEmpty(cinematicsData.screenTakeoverId))
        {
            if(cinematicsData.screenTakeoverId == "TutorialMerge")
            {
                BrataRen.MergeDragons.GGAnalyticsHelper.SendFirstStepsEvent("Level_Start_1", "first_merge", "1");
            }

            ZoomToSize(cinematicsData.Zoom, cinematicsData.TransitionDuration);
            _screenTakeoverAnimation = (GameObject)Instantiate(Resources.Load(cinematicsData.screenTakeoverId));
            // Vector3.forward is (0,0,1), so the prefab sits one unit along +z from the camera.
            _screenTakeoverAnimation.transform.position = MainCamera.transform.position + Vector3.forward;
            gameObject.SetActive(true);
            ScreenTakeoverUI.SetActive(true);
            HUD.SetActive(false);
            return true;
        }

        // The bars stay up after the move unless CinematicDuration is positive. For example, 2
        // ends the cinematic 2 seconds after the transition, while 0 leaves the EndCinematic call
        // to other code such as ShowFirstDragonPopup.
        System.Action onComplete = () =>
        {
            if(cinematicsData.CinematicDuration > 0)
            {
                EndCinematic(cinematicsData.CinematicDuration);
            }
        };
        // The custom animation starts before the camera move, whichever target is chosen below.
        if (!string.IsNullOrEmpty(cinematicsData.CustomAnimationId))
        {
            StartCustomAnimation(cinematicsData.CustomAnimationId);
        }
        // Target priority is TargetName first, then LevelId, then the ScreenPositionX/Y pair.
        if (!string.IsNullOrEmpty(cinematicsData.TargetName))
        {
            return TryStartCinematic(cinematicsData.TargetName, onComplete, true, cinematicsData.TransitionDuration, cinematicsData.Zoom);
        }
        else if (!string.IsNullOrEmpty(cinematicsData.LevelId))
        {
            Component dragonStatue = Singleton<WorldMapManager>.Instance.GetLocationForLevelID(cinematicsData.LevelId);
            float x = dragonStatue.transform.position.x;
            Vector3 currentPosition = dragonStatue.transform.position;
            // Only x and y are kept, because the Vector3 overload replaces z.
            return TryStartCinematic(new Vector3(x, currentPosition.y), onComplete, true, cinematicsData.TransitionDuration, cinematicsData.Zoom);
        }
        else
        {
            return TryStartCinematic(new Vector3(cinematicsData.ScreenPositionX, cinematicsData.ScreenPositionY), onComplete, true, cinematicsData.TransitionDuration, cinematicsData.Zoom);
        }
    }

    public bool TryStartCinematic(string targetName, System.Action onTransitionComplete, bool shouldMoveCamera, float transitionTime, float zoom = 0f)
    {
        // Matches on the exact GameObject name and the first match wins; if nothing matches, it
        // logs an error and returns false without entering cinematic mode.
        foreach (var o in CinematicTargets)
        {
            if (o.name == targetName)
            {
                return TryStartCinematic(o.transform.position, onTransitionComplete, shouldMoveCamera, transitionTime, zoom);
            }
        }
        Debug.LogErrorFormat("Cannot start cinematic to target: {0}, target not found", targetName);
        return false;
    }

    public bool TryStartCinematic(GameObject target, System.Action onTransitionComplete, bool shouldMoveCamera = true, float transitionTime = 1f, float zoom = 0f)
    {
        ScreenTakeoverUI.SetActive(false);
        InputManager.IsZoomDisabled = true;
        return TryStartCinematic(target.transform.position, onTransitionComplete, shouldMoveCamera, transitionTime, zoom);
    }

    /// <summary>
    /// Enters cinematic mode with bars and a hidden HUD but no camera move or zoom. Vector3.one is
    /// never used because shouldMoveCamera is false, so onTransitionComplete is never invoked on
    /// this path.
    /// </summary>
    public bool TryStartCinematic(System.Action onTransitionComplete)
    {
        return TryStartCinematic(Vector3.one, onTransitionComplete, false, 1f, 0f);
    }

    public bool TryStartCinematic(Vector3 position, System.Action onTransitionComplete = null, bool shouldMoveCamera = true, float transitionTime = 1f, float zoom = 0f)
    {
        if (_isInCinematicMode)
            return false;

        // The camera destination always gets z = -10, whatever z the target had.
        position = new Vector3(position.x, position.y, -10f);

        _isInCinematicMode = true;
        gameObject.SetActive(true);
        HUD.SetActive(false);

        // The bars slide in over a fixed 0.3 s, independent of transitionTime.
        LeanTween.value(gameObject, (value) =>
        {
            TopBlackBar.transform.localPosition = Vector3.Lerp(kTopBarOffPosition, kTopBarOnPosition, value);
            BottomBlackBar.transform.localPosition = Vector3.Lerp(kBottomBarOffPosition, kBottomBarOnPosition, value);
        }, 0f, 1f, .3f);

        // The default zoom of 0 keeps the current camera size.
        if(MainCamera != null && zoom > 0)
        {
            ZoomToSize(zoom, transitionTime);
        }

        if (shouldMoveCamera)
        {
            if (MainCamera != null)
            {
                LeanTween.move(MainCamera.gameObject, position, transitionTime)
                    .setEase(LeanTweenType.easeInOutQuad)
                    .setDelay(0.1f)
                    .setOnComplete(() =>
                    {
                        if (onTransitionComplete != null)
                            onTransitionComplete();
                    }
                );
            }

            // When both MainCamera and CameraManager are assigned, both moves run and
            // onTransitionComplete is called once by each. The last argument shrinks as the
            // transition lengthens: transitionTime 1 gives 0.075, and 0.5 gives 0.15.
            if (CameraManager != null)
            {
                CameraManager.SwoopTo(position.x, position.y, () =>
                {
                    if (onTransitionComplete != null)
                        onTransitionComplete();
                }, .075f / transitionTime);
            }
        }

        return true;
    }

    void ZoomToSize(float zoom, float transitionTime)
    {
        _currentZoom = MainCamera.orthographicSize;
        // A zoom below 1 counts as no zoom; for example, 0.5 tweens from the current size to
        // itself, yet _currentZoom is still overwritten.
        float zoomTo = zoom >= 1 ? zoom : _currentZoom;
        LeanTween.value(_currentZoom, zoomTo, transitionTime)
            .setOnUpdate((value) =>
            {
                MainCamera.orthographicSize = value;
            })
            .setEase(LeanTweenType.easeInOutQuad);
    }

    void ReturnToInitialZoom()
    {
        // Skips when no zoom was ever recorded; the stored value is not cleared afterwards, so
        // later calls return to the same size.
        if (_currentZoom <= 0) return;

        LeanTween.value(MainCamera.orthographicSize, _currentZoom, 1f)
            .setOnUpdate((value) =>
            {
                MainCamera.orthographicSize = value;
            })
            .setEase(LeanTweenType.easeInOutQuad);
    }

    public void EndCinematic(float delay = 0f)
    {
        // Plays the bar tween backwards from 1 to 0. State is reset only in the completion, 0.3 s
        // plus delay later, so IsInCinematic stays true until then.
        LeanTween.value(gameObject, value =>
        {
            TopBlackBar.transform.localPosition = Vector3.Lerp(kTopBarOffPosition, kTopBarOnPosition, value);
            BottomBlackBar.transform.localPosition = Vector3.Lerp(kBottomBarOffPosition, kBottomBarOnPosition, value);
        }, 1f, 0f, .3f).setDelay(delay).setOnComplete (() =>
        {
            _isInCinematicMode = false;
            gameObject.SetActive(false);
            HUD.SetActive(true);
            InputManager.IsZoomDisabled = false;

            // Zoom is restored only while in a level or home.
            if (Game.InLevelOrHome)
            {
                ReturnToInitialZoom();
            }

            // The stored callback fires at most once per start and is then cleared.
            if (_onCinematicComplete != null)
            {
                _onCinematicComplete();
                _onCinematicComplete = null;
            }
        });
    }

    public void OnOKClicked()
    {
        // Closes a takeover cinematic; _isInCinematicMode is left alone because the takeover path
        // never sets it.
        Destroy(_screenTakeoverAnimation);
        gameObject.SetActive(false);
        ScreenTakeoverUI.SetActive(false);
        HUD.SetActive(true);
        InputManager.IsZoomDisabled = false;
        ReturnToInitialZoom();

        if (_onCinematicComplete != null)
        {
            // The callback is copied and cleared before it runs, so a callback that starts another
            // cinematic keeps its newly stored callback.
            System.Action onComplete = _onCinematicComplete;
            _onCinematicComplete = null;
            onComplete();
        }

    }

    public void StartCustomAnimation(string id)
    {
        // Unrecognised ids do nothing; each tower id passes its suffix to ShootZomblinTowerPulse.
        switch (id)
        {
            case "tower_unlock_camp":
                Singleton<WorldMapManager>.Instance.ShootZomblinTowerPulse("camp");
                break;
            case "tower_unlock_levelrewards":
                Singleton<WorldMapManager>.Instance.ShootZomblinTowerPulse("levelrewards");
                break;
            case "tower_unlock_star":
                Singleton<WorldMapManager>.Instance.ShootZomblinTowerPulse("star");
                break;
            case "tower_unlock_kala":
                Singleton<WorldMapManager>.Instance.ShootZomblinTowerPulse("kala");
                break;
            case "ezra_return_to_life":
                Singleton<InLevel_UIEventHandler>.Instance.PlayEzraFireworks();
                break;
            case "gaias_garden_animation":
                BrataRen.MergeDragons.GGAnalyticsHelper.SendFirstStepsEvent("Level_Start_4", "meet_zomblins", "4");
                Instantiate(Resources.Load("Gaias Garden Intro"));
                break;
            case "first_dragon_merge":
                StartCoroutine(ShowFirstDragonPopup());
                break;
        }
    }

    /// <summary>
    /// Plays the celebration sound and waits 1.5 s. It then starts closing the cinematic, plays the
    /// first-dragon animation and swoops the camera back to the level's start camera position.
    /// </summary>
    System.Collections.IEnumerator ShowFirstDragonPopup()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Celebrate_FirstDragon_AnimationAudio);
        yield return new WaitForSeconds(1.5f);
        EndCinematic();
        Singleton<InLevel_UIEventHandler>.Instance.PlayFirstDragonAnimation();
        global::CameraManager.Instance.SwoopTo(Game.Instance.CurrentLevel.Data.StartCameraVars.x, Game.Instance.CurrentLevel.Data.StartCameraVars.y);
        BrataRen.MergeDragons.GGAnalyticsHelper.SendFirstStepsEvent("Level_Home", "first_dragon", "9");
    }

}
