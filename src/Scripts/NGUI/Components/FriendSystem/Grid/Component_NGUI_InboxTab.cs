using System;
using UnityEngine;

/// <summary>
/// The inbox tab of the friend hub: lists the gifts received from friends; when one is collected it hands the
/// drawn gift to the hub's callback, which closes the hub and follows the gift.
/// </summary>
public class Component_NGUI_InboxTab : MonoBehaviour
{
    public UIGrid Grid;
    public GameObject EmptyInboxLabel;

    private Action<DrawnObject> m_onGiftCollected;

    public void SetGiftCollectedCallback(Action<DrawnObject> onGiftCollected)
    {
        m_onGiftCollected = onGiftCollected;
    }

    /// <summary>Called by an inbox item once its gift was collected and placed in the world.</summary>
    public void OnGiftCollected(DrawnObject giftObj)
    {
        if (m_onGiftCollected != null)
        {
            m_onGiftCollected(giftObj);
        }
    }

    private void OnEnable()
    {
        if (Grid != null)
        {
            Grid.repositionNow = true;
            if (EmptyInboxLabel != null)
            {
                EmptyInboxLabel.SetActive(Grid.transform.childCount == 0);
            }
        }
    }
}
