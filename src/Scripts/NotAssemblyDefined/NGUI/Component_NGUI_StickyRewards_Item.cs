/*
 * One sticky-rewards slot. SetRewardIcon draws the reward's icon into the icon component and
 * enables it, and SetHighlight toggles the highlight, punching the icon when it turns on.
 */
using UnityEngine;

public class Component_NGUI_StickyRewards_Item : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon rewardIcon;
    public GameObject highlight;

    public void SetHighlight(bool isHighlighted)
    {
        highlight.SetActive(isHighlighted);
    
        if (isHighlighted)
        {
            rewardIcon.Punch();
        }
    }

    public void SetRewardIcon(string rewardId)
    {
        DrawnObject.CreateIcon_ForNGUI(rewardId, rewardIcon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        rewardIcon.enabled = true;
    }
}
