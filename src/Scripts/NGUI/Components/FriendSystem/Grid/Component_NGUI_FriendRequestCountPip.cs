/*
 * Keeps a friend-request badge in step with the friend service by polling it every 5 seconds while
 * enabled. The badge container is shown only when the count is above zero, and the label shows the
 * count.
 */
using BrataRen.MergeDragons;
using System.Collections;
using UnityEngine;

public class Component_NGUI_FriendRequestCountPip : MonoBehaviour
{
    public GameObject FriendMessagePipContainer;
    public UILabel FriendMessagePipValueLabel;

    private void OnEnable()
    {
        // The polling loop starts on every enable and OnDisable stops it, so only one loop runs at
        // a time.
        StartCoroutine(UpdateStatus());
    }

    IEnumerator UpdateStatus()
    {
        while (true)
        {
            // The first update happens at once on enable; later ones follow every 5 seconds.
            UpdateUI();

            yield return new WaitForSeconds(5);
        }
    }

    public
   void UpdateUI()
    {
        int count = GGServices.GetFriendService().GetRequestCount();
        if (FriendMessagePipContainer != null)
        {
            FriendMessagePipContainer.SetActive(count > 0);
        }
        if (FriendMessagePipValueLabel != null)
        {
            FriendMessagePipValueLabel.text = count.ToString();
        }
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
