using UnityEngine;

/// <summary>
/// The drop shadow drawn under an object. Icons (the dragon book, UI copies of board objects) have no ground to cast
/// on, so they turn their shadows off.
/// </summary>
public class ShadowCompanion : MonoBehaviour
{
    [SerializeField]
    GameObject m_shadow;

    public bool IsShadowOn { get; private set; } = true;

    public void TurnOffShadow()
    {
        IsShadowOn = false;
        if (m_shadow != null)
        {
            m_shadow.SetActive(false);
            return;
        }
        foreach (Renderer shadowRenderer in GetComponentsInChildren<Renderer>(true))
        {
            shadowRenderer.enabled = false;
        }
    }
}
