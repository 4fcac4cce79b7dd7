/*
 * Fills the goal bubble with an icon drawn for NGUI from the current level's completion prefab,
 * plus the count as text.
 */
using UnityEngine;

public class GGGoalSpeechBubble : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon icon;
    public UILabel countLabel;

    public void SetInfo(string objPrefabName, int count)
    {
        DrawnObject.CreateIcon_ForNGUI(Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName, icon,
                false, true,
                RenderQueueModifierID.FRONT,
                true,
                SortOrderTransferTypeID.CollapseToZ);

        countLabel.text = count.ToString();
    }
}
