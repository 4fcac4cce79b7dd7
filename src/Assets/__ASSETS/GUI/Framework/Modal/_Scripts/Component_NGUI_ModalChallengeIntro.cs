/*
 * Fills the challenge start dialog from the current level's data: the goal and make captions, the
 * target item icon with its required count, and the time limit. Hiding plays the attached
 * transition when there is one, otherwise it deactivates the object, and then it fires the
 * definition's close callback.
 */
using I2.Loc;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalChallengeIntro : MonoBehaviour, IModalDialog
{
    public UILabel Title;
    public UILabel Make;
    public UILabel TimeLimit;
    public Component_NGUI_DrawnObjectIcon ItemTarget;
    public UILabel ItemTargetCount;
    private ModalDialogDefinition _definition;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        _definition = definition;
        // When no level is loaded, the labels keep their previous text and the external-tap
        // component is not wired to Hide.
        var levelData = Game.Instance.CurrentLevel?.Data;
        if (levelData != null)
        {
            Title.text = ScriptLocalization.Script.Challenge_Start_Goal;
            Make.text = ScriptLocalization.Script.Challenge_Start_Make;
            DrawnObject.CreateIcon_ForNGUI(levelData.LevelCompletion_PrefabName, ItemTarget, false, true);
            // Shows the required amount with an x prefix; for example, 12 becomes x12.
            ItemTargetCount.text = $"x{levelData.LevelCompletion_PrefabAmount}";
            TimeLimit.text = Component_NGUI_LevelTimer.FormatTimeSpan(levelData.GetChallengeV2Data().TimeLimit);

            // This assignment replaces any handler already set on the external-tap component
            // rather than adding to it.
            var closeExternal = GetComponent<Component_NGUI_CloseWithExternalTap>();
            if (closeExternal != null)
                closeExternal.Event_ToCallWhenHideIsActivated = Hide;
        }
    }

    public void Hide()
    {
        var uiTransition = GetComponent<Component_NGUI_UITransition>();
        if (uiTransition != null)
            uiTransition.Hide();
        else
            gameObject.SetActive(false);

        NotifyClose();
    }

    private void NotifyClose()
    {
        _definition?.CloseCallback?.Invoke();
    }
}
