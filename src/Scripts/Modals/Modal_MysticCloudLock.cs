/*
 * Shows the popup explaining how to unlock the Mystic Clouds. It finds its transition on its own
 * GameObject the first time Show runs, and on Start it draws the two icons unless they already
 * have one.
 */
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// UIElement which shows the objects required to unlock the Mystic Clouds.
/// </summary>
public class Modal_MysticCloudLock : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon m_drawnIcon_lock;
    public Component_NGUI_DrawnObjectIcon m_drawnIcon_howTo;
    private Component_NGUI_UITransition m_transitioner;

    public void Show()
    {
        if (m_transitioner == null)
        {
            m_transitioner = GetComponent<Component_NGUI_UITransition>();
        }
        m_transitioner.Show();
    }

    public void Hide()
    {
        m_transitioner.Hide();
    }

    private void Start()
    {
        if (!m_drawnIcon_lock.HasDrawnObject)
        {
            DrawnObject.CreateIcon_ForNGUI("MysticCloud_LockAndCloudsImage", m_drawnIcon_lock);
        }
        if (!m_drawnIcon_howTo.HasDrawnObject)
        {
            DrawnObject.CreateIcon_ForNGUI("MysticCloud_HowToUnlock", m_drawnIcon_howTo);
        }
    }

}
