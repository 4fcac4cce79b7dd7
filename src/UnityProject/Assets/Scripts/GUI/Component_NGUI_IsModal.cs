using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a shown popup as modal: while it is active it pauses the current level (Level.ActivePausers)
/// and counts as a popup on screen.
/// </summary>
public class Component_NGUI_IsModal : MonoBehaviour
{
    private static readonly List<Component_NGUI_IsModal> s_showing = new List<Component_NGUI_IsModal>();
    private Level m_pausedLevel;

    public static bool AreAnyPopupsShowing()
    {
        s_showing.RemoveAll(modal => modal == null);
        return s_showing.Count > 0;
    }

    private void OnEnable()
    {
        if (!s_showing.Contains(this))
        {
            s_showing.Add(this);
        }

        m_pausedLevel = Game.Instance != null ? Game.Instance.CurrentLevel : null;
        if (m_pausedLevel != null && !m_pausedLevel.ActivePausers.Contains(this))
        {
            m_pausedLevel.ActivePausers.Add(this);
        }
    }

    private void OnDisable()
    {
        s_showing.Remove(this);
        if (m_pausedLevel != null)
        {
            m_pausedLevel.ActivePausers.Remove(this);
            m_pausedLevel = null;
        }
    }

    private void OnDestroy()
    {
        OnDisable();
    }
}
