/*
 * One reward tier's disc in a live-event screen. It passes clicks to whatever clickCallback holds,
 * loads its reward icon asynchronously, and toggles a completion tick and a highlight.
 */
using System;
using UnityEngine;

public class Component_NGUI_LiveEvent_RewardDisc : MonoBehaviour
{
	public int tier;
	public Component_NGUI_DrawnObjectIcon rewardIcon;
	public GameObject tickImage;
	public GameObject highlight;

	public Action<Component_NGUI_LiveEvent_RewardDisc> clickCallback;

	public void OnClick()
	{
		if (clickCallback != null)
		{
			clickCallback(this);
		}
	}

	public void SetRewardIcon(string rewardId)
	{
		PrefabDB.GetPrefabAsync<GameObject>(rewardId, (prefab) =>
		{
			// The icon component may be gone by the time the async load calls back, so both it and
			// the prefab are checked before drawing.
			if (prefab != null && rewardIcon != null)
			{
				var iconObj = DrawnObject.CreateIcon_ForNGUI(rewardId, rewardIcon, false, true, RenderQueueModifierID.BACK, true);
				Globals.RemoveShadows(iconObj);
				rewardIcon.enabled = true;
			}
		});
	}

	public void ShowCompleted()
	{
		tickImage.gameObject.SetActive(true);
	}

	public void ShowUncompleted()
	{
		tickImage.gameObject.SetActive(false);
	}
    public void Highlight()
    {
        highlight.SetActive(true);
    }
    public void RemoveHighlight()
    {
        highlight.SetActive(false);
    }
}
