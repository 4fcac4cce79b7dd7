/*
 * Wake-dragon dialog showing the monster's icon and a localized text with its first name and work
 * capacity. OnConfirm or OnCancel reports the choice through the callback given to Show.
 */
using UnityEngine;

public class Component_WakeDragon : MonoBehaviour
{
    public Component_NGUI_UITransition transition;
    public UILabel dragonDescriptionLabel;
    public Component_NGUI_DrawnObjectIcon dragonIcon;

    System.Action<bool> callback;

    public void Show(Monster monster, System.Action<bool> callback)
    {
        DrawnObject.CreateIcon_ForNGUI(monster.MonsterDef.PrefabName, dragonIcon, true);
        dragonDescriptionLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.RV_Wake_GetDialog_Body_2, monster.FirstName, monster.MonsterDef.WorkCapacity);
        this.callback = callback;
        transition.Show();
    }

    public void Hide()
    {
        transition.Hide();
    }

    public void OnCancel()
    {
        transition.Hide();
        if (callback != null)
        {
            callback(false);
            // Cleared after use so one Show answers at most once, and Hide closes the dialog
            // without calling it.
            callback = null;
        }
    }

    public void OnConfirm()
    {
        transition.Hide();
        if (callback != null)
        {
            callback(true);
            callback = null;
        }
    }
}
