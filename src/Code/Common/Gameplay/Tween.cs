using System;
using System.Collections;
using UnityEngine;

// The game's small animations (floating texts rising and scaling, icons punching, camera shakes and the defeat fade),
// run as named coroutines on the animated object (TweenRunner), frame by frame with Time.deltaTime.
public static class Tween
{
    // How dark the screen is (0 clear, 1 black) after FadeCameraOut.
    public static float ScreenFadeAlpha { get; private set; }

    static TweenRunner RunnerOf(GameObject go)
    {
        if (go == null) return null;
        TweenRunner runner = go.GetComponent<TweenRunner>();
        return runner != null ? runner : go.AddComponent<TweenRunner>();
    }

    static float Ease(float t, string easeType)
    {
        t = Mathf.Clamp01(t);
        switch (easeType)
        {
            case "easeOutQuint": return 1f - Mathf.Pow(1f - t, 5f);
            case "easeInQuint": return Mathf.Pow(t, 5f);
            case "easeOutQuad": return 1f - (1f - t) * (1f - t);
            case "easeInQuad": return t * t;
            case "easeInOutQuad": return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
            case "easeOutCubic": return 1f - Mathf.Pow(1f - t, 3f);
            default: return t;
        }
    }

    // Runs step(eased 0..1) over seconds; with "loop" or "pingPong" (iTween.LoopType names) it repeats until stopped.
    static IEnumerator Animate(float seconds, string loopType, string easeType, Action<float> step)
    {
        bool forward = true;
        do
        {
            for (float elapsed = 0f; elapsed < seconds; elapsed += Time.deltaTime)
            {
                float t = Ease(elapsed / seconds, easeType);
                step(forward ? t : 1f - t);
                yield return null;
            }
            step(forward ? 1f : 0f);
            if (loopType == "pingPong") forward = !forward;
        } while (loopType == "loop" || loopType == "pingPong");
    }

    public static void ScaleTo(GameObject go, string tweenName, float seconds, float scaleX, float scaleY, iTween.LoopType loopType)
    {
        TweenRunner runner = RunnerOf(go);
        if (runner == null) return;
        Vector3 from = go.transform.localScale;
        Vector3 to = new Vector3(scaleX, scaleY, from.z);
        runner.Run(tweenName, Animate(seconds, loopType.ToString(), "linear", t => go.transform.localScale = Vector3.Lerp(from, to, t)));
    }

    public static void MoveBy(GameObject go, string tweenName, float seconds, float dx, float dy, iTween.LoopType loopType, iTween.EaseType easeType)
    {
        TweenRunner runner = RunnerOf(go);
        if (runner == null) return;
        Vector3 from = go.transform.position;
        Vector3 to = from + new Vector3(dx, dy, 0f);
        runner.Run(tweenName, Animate(seconds, loopType.ToString(), easeType.ToString(), t => go.transform.position = Vector3.Lerp(from, to, t)));
    }

    // Grows the object to punchScale times its size and back, over seconds.
    public static void PunchScale(GameObject go, string tweenName, float punchScale = 1.25f, float seconds = 0.25f)
    {
        TweenRunner runner = RunnerOf(go);
        if (runner == null) return;
        Vector3 baseScale = go.transform.localScale;
        runner.Run(tweenName, Animate(seconds, "none", "linear",
            t => go.transform.localScale = baseScale * (1f + (punchScale - 1f) * Mathf.Sin(t * Mathf.PI))));
    }

    public static void PunchScale(Component target, string tweenName, float punchScale = 1.25f, float seconds = 0.25f)
    {
        if (target != null) PunchScale(target.gameObject, tweenName, punchScale, seconds);
    }

    public static void StopTweensOn(Component target)
    {
        if (target == null) return;
        TweenRunner runner = target.GetComponent<TweenRunner>();
        if (runner != null) runner.StopAll();
    }

    static IEnumerator Shake(Transform t, float seconds, Vector3 amplitude)
    {
        Vector3 origin = t.localPosition;
        for (float elapsed = 0f; elapsed < seconds; elapsed += Time.deltaTime)
        {
            float damping = 1f - elapsed / seconds;
            t.localPosition = origin + new Vector3(UnityEngine.Random.Range(-1f, 1f) * amplitude.x,
                                                   UnityEngine.Random.Range(-1f, 1f) * amplitude.y, 0f) * damping;
            yield return null;
        }
        t.localPosition = origin;
    }

    static void ShakeCameraBy(string tweenName, float seconds, Vector3 amplitude)
    {
        if (CameraManager.Instance == null) return;
        GameObject cam = CameraManager.Instance.gameObject;
        RunnerOf(cam).Run(tweenName, Shake(cam.transform, seconds, amplitude));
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
        float from = ScreenFadeAlpha;
        RunnerOf(CameraManager.Instance.gameObject).Run("Camera Fade", Animate(seconds, "none", "linear",
            t => ScreenFadeAlpha = Mathf.Lerp(from, 1f, t)));
    }

    public static void FadeCameraIn()
    {
        ScreenFadeAlpha = 0f;
    }
}
