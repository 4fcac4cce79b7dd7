using System;
using UnityEngine;

// The game's small animations (floating texts rising and scaling, icons punching, camera shakes and the defeat fade),
// handed to iTween as named tweens on the animated object.
public static class Tween
{
    // How dark the screen is (0 clear, 1 black) after FadeCameraOut.
    public static float ScreenFadeAlpha { get; private set; }

    public static void ScaleTo(GameObject go, string tweenName, float seconds, float scaleX, float scaleY, iTween.LoopType loopType)
    {
        if (go == null) return;
        iTween.ScaleTo(go, iTween.Hash("name", tweenName, "x", scaleX, "y", scaleY, "time", seconds, "looptype", loopType, "easetype", iTween.EaseType.linear));
    }

    public static void MoveBy(GameObject go, string tweenName, float seconds, float dx, float dy, iTween.LoopType loopType, iTween.EaseType easeType)
    {
        if (go == null) return;
        iTween.MoveBy(go, iTween.Hash("name", tweenName, "x", dx, "y", dy, "time", seconds, "looptype", loopType, "easetype", easeType));
    }

    // Grows the object to punchScale times its size and back, over seconds.
    public static void PunchScale(GameObject go, string tweenName, float punchScale = 1.25f, float seconds = 0.25f)
    {
        if (go == null) return;
        iTween.PunchScale(go, iTween.Hash("name", tweenName, "amount", go.transform.localScale * (punchScale - 1f), "time", seconds, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
    }

    public static void PunchScale(Component target, string tweenName, float punchScale = 1.25f, float seconds = 0.25f)
    {
        if (target != null) PunchScale(target.gameObject, tweenName, punchScale, seconds);
    }

    public static void StopTweensOn(Component target)
    {
        if (target == null) return;
        iTween.Stop(target.gameObject);
    }

    static void ShakeCameraBy(string tweenName, float seconds, Vector3 amplitude)
    {
        if (CameraManager.Instance == null) return;
        iTween.ShakePosition(CameraManager.Instance.gameObject, iTween.Hash("name", tweenName, "amount", amplitude, "time", seconds, "islocal", true,
            "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
    }

    public static void ShakeCamera(float intensity = 1f)
    {
        ShakeCameraBy("Camera Shake", 0.3f * intensity, new Vector3(0.08f, 0.08f, 0f) * intensity);
    }

    public static void ShakeCamera(float amount, float seconds)
    {
        ShakeCameraBy("Camera Shake", seconds, new Vector3(amount, amount, 0f));
    }

    public static void ShakeCamera_VerticalImpact()
    {
        ShakeCameraBy("Camera Shake", 0.25f, new Vector3(0f, 0.12f, 0f));
    }

    public static void ShakeCamera_Defeated()
    {
        ShakeCameraBy("Camera Shake", 1f, new Vector3(0.15f, 0.15f, 0f));
    }

    public static void FadeCameraOut(float seconds)
    {
        if (CameraManager.Instance == null)
        {
            ScreenFadeAlpha = 1f;
            return;
        }
        iTween.ValueTo(CameraManager.Instance.gameObject, iTween.Hash("name", "Camera Fade", "from", ScreenFadeAlpha, "to", 1f, "time", seconds,
            "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear, "onupdate", (Action<object>)(alpha => ScreenFadeAlpha = (float)alpha)));
    }
}
