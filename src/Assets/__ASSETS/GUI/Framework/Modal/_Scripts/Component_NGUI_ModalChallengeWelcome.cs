/*
 * Holds inspector references for a welcome dialog and only logs an error when it wakes.
 */
using UnityEngine;

public class Component_NGUI_ModalChallengeWelcome : MonoBehaviour {
    public UILabel Description;
    public Component_NGUI_CompetitionWelcomeRewardItem[] rewardItems;

    private void Awake()
    {
        Debug.LogError("Competition events are deprecated!");
    }
}
