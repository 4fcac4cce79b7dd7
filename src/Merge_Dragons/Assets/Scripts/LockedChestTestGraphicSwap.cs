using UnityEngine;

/// Shows a chest's locked or open graphic according to its object's lock.
public class LockedChestTestGraphicSwap : MonoBehaviour
{
    public GameObject m_lockedGraphic;
    public GameObject m_unlockedGraphic;

    public void Init()
    {
        DrawnObject owner = GetComponentInParent<DrawnObject>();
        bool locked = owner != null && owner.IsLocked;
        if( m_lockedGraphic != null ) m_lockedGraphic.SetActive( locked );
        if( m_unlockedGraphic != null ) m_unlockedGraphic.SetActive( !locked );
    }
}
