using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the optional HUD buttons (the daily pass button, offers, ...) in the HUD's button spots: each visible
/// button takes the next free spot, so hidden ones leave no gap. The daily pass button shows while the pass has
/// gems to collect today.
/// </summary>
public class HUDButtonSpotManager : Singleton<HUDButtonSpotManager>
{
    [SerializeField]
    List<Transform> m_spots = new List<Transform>();

    [SerializeField]
    List<GameObject> m_buttons = new List<GameObject>();

    void Start()
    {
        UpdateButtonVisibility();
    }

    public void UpdateButtonVisibility()
    {
        GameObject dailyPassButton = Component_NGUI_DailyPassHudButton.DailyPassButtonObj;
        if (dailyPassButton != null)
        {
            dailyPassButton.SetActive(DailyPass.Instance != null && DailyPass.Instance.CanCollectToday);
            if (!m_buttons.Contains(dailyPassButton))
            {
                m_buttons.Add(dailyPassButton);
            }
        }

        int spot = 0;
        foreach (GameObject button in m_buttons)
        {
            if (button == null || !button.activeSelf)
            {
                continue;
            }
            if (spot < m_spots.Count && m_spots[spot] != null)
            {
                button.transform.position = m_spots[spot].position;
            }
            spot++;
        }
    }
}
