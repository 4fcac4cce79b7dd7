using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Runs the named tweens of one GameObject (added by Tween); a tween started under a name that runs already replaces it.
public class TweenRunner : MonoBehaviour
{
    readonly Dictionary<string, Coroutine> m_running = new Dictionary<string, Coroutine>();

    public void Run(string tweenName, IEnumerator routine)
    {
        Stop(tweenName);
        m_running[tweenName ?? string.Empty] = StartCoroutine(Track(tweenName ?? string.Empty, routine));
    }

    IEnumerator Track(string tweenName, IEnumerator routine)
    {
        yield return StartCoroutine(routine);
        m_running.Remove(tweenName);
    }

    public void Stop(string tweenName)
    {
        Coroutine running;
        if (m_running.TryGetValue(tweenName ?? string.Empty, out running))
        {
            if (running != null) StopCoroutine(running);
            m_running.Remove(tweenName ?? string.Empty);
        }
    }

    public void StopAll()
    {
        StopAllCoroutines();
        m_running.Clear();
    }

    public bool IsRunning(string tweenName) { return m_running.ContainsKey(tweenName ?? string.Empty); }
}
