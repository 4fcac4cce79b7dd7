using System;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// The inbox tab of the friend hub: lists the gifts received from friends; the hub gives it the callback for a
/// collected gift, which closes the hub and follows the gift.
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

    private void OnEnable()
    {
        // The requests are read as the inbox opens: an invite accepted since turns its player into a friend
        GGServices.GetFriendService().GetRequestsList(null, null);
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
