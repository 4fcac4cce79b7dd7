/*
 * Drives the popup for picking a decision egg. Show draws the header icon the first time, hides
 * the OK button until ItemSelected reports a choice, and plays the transition and a sound.
 * OnConfirmClick hands the choice to GGDecisionEggManager and closes the selection only when
 * Submit returns true.
 */
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_DecisionEgg : Singleton<Modal_DecisionEgg>
    {
        public GameObject OkayButton;

        public Component_NGUI_UITransition Transition;

        public Component_NGUI_DrawnObjectIcon HeaderIcon;

        public void Show()
        {            
            // The icon is created only once, so repeated Show calls reuse the drawn header.
            if (HeaderIcon.HasDrawnObject == false)
            {
                DrawnObject.CreateIcon_ForNGUI("JeweledEggDecision", HeaderIcon, true);
            }

            // OK stays hidden until ItemSelected runs, so the player can't confirm before
            // choosing.
            OkayButton.SetActive(false);
            Transition.Show();

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_MediumCelebration_4);
        }

        public void OnConfirmClick()
        {
            // On a false result nothing happens and the popup stays open for another try.
            if (GGDecisionEggManager.Submit())
            {
                Singleton<InLevel_UIEventHandler>.Instance.HideDecisionEggSelection();
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.ConfirmEggDecision);
            }
        }

        public void ItemSelected()
        {
            OkayButton.SetActive(true);
        }

        public void Hide()
        {
            Transition.Hide();
        }
    }
}
