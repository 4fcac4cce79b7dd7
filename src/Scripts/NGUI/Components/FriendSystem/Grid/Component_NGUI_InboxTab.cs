using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using UnityEngine;

/// <summary>
/// The inbox tab of the friend hub: lists the friend requests and the gifts received from friends; the hub gives it
/// the callback for a collected gift, which closes the hub and follows the gift.
/// </summary>
public class Component_NGUI_InboxTab : MonoBehaviour
{
    public UIGrid Grid;
    public GameObject EmptyInboxLabel;
    public Component_NGUI_FriendScrollItem FriendScrollItemPrefab;

    private Action<DrawnObject> m_onGiftCollected;
    private readonly List<Component_NGUI_FriendScrollItem> m_rows = new List<Component_NGUI_FriendScrollItem>();

    public void SetGiftCollectedCallback(Action<DrawnObject> onGiftCollected)
    {
        m_onGiftCollected = onGiftCollected;
    }

    private void OnEnable()
    {
        // The requests are read as the inbox opens: an invite accepted since turns its player into a friend
        GGServices.GetFriendService().GetRequestsList(OnRequestsLoaded, null);
        LayoutRows();
    }

    private void OnRequestsLoaded(List<GGBaseRequestModel> requests)
    {
        if (Grid == null || FriendScrollItemPrefab == null)
        {
            return;
        }

        foreach (var row in m_rows)
            if (row != null)
                Destroy(row.gameObject);
        m_rows.Clear();

        // One row per request, as the friends tab's; each leaves the list once answered
        ISocialModuleFriendService friends = GGServices.GetFriendService();
        foreach (GGBaseRequestModel request in requests)
        {
            Component_NGUI_FriendScrollItem item = Instantiate(FriendScrollItemPrefab);
            item.gameObject.transform.parent = Grid.transform;
            item.transform.localScale = Vector3.one;
            if (request is GGGiftRequestModel giftRequest)
            {
                item.Init(giftRequest, new GGGiftModel(giftRequest.SenderID, giftRequest.GiftID, giftRequest.RequestKey),
                    OnCollectGiftClicked,
                    (gift, row) => friends.RespondGiftRequest(gift.GiftRequestKey, 1, keys => RemoveRow(row), null),
                    (r, row) => GGFriendUtils.ShowBlockOrReportUserPopup(r.From, GGFriendUtils.GetDefaultBlockAction(r.From)));
            }
            else
            {
                item.Init(request.From, (GGFriendRequestModel) request,
                    (r, row) => friends.RespondFriendRequest(r, 0, key => RemoveRow(row), null),
                    (r, row) => friends.RespondFriendRequest(r, 1, key => RemoveRow(row), null),
                    (r, row) => friends.RespondFriendRequest(r, 1, key => friends.BlockPlayer(r.From, () => RemoveRow(row), null), null),
                    (r, row) => GGFriendUtils.ShowBlockOrReportUserPopup(r.From, GGFriendUtils.GetDefaultBlockAction(r.From)));
            }
            m_rows.Add(item);
        }

        LayoutRows();
    }

    private void LayoutRows()
    {
        if (Grid != null)
        {
            Grid.repositionNow = true;
        }
        if (EmptyInboxLabel != null)
        {
            EmptyInboxLabel.SetActive(m_rows.Count == 0);
        }
    }

    private void RemoveRow(Component_NGUI_FriendScrollItem row)
    {
        m_rows.Remove(row);
        Destroy(row.gameObject);
        LayoutRows();
    }

    private void OnCollectGiftClicked(GGGiftModel gift, Component_NGUI_FriendScrollItem row)
    {
        GGServices.GetFriendService().RespondGiftRequest(gift.GiftRequestKey, 0, keys =>
        {
            RemoveRow(row);
            // A gift's id is its object's name: dropped in a home area, else kept for the next camp visit
            DrawnObject giftObj = null;
            if (Game.InAHomeArea)
            {
                giftObj = GGFriendUtils.DropGiftsInCamp(new List<string> { gift.GiftId });
            }
            else
            {
                SaveLoad.AddItemToSavedBringHomeRewards(gift.GiftId);
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
            m_onGiftCollected?.Invoke(giftObj);
        }, null);
    }
}
