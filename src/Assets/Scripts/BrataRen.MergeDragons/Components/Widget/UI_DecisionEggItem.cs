using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// One of a decision egg's choices in Modal_DecisionEgg: shows the egg of its slot (GGDecisionEggManager.GetEgg),
    /// marks itself while selected, and a tap selects its slot.
    /// </summary>
    public class UI_DecisionEggItem : MonoBehaviour
    {
        public EggContentSlot Slot;
        public Component_NGUI_DrawnObjectIcon Icon;
        public GameObject SelectedMarker;

        private void OnEnable()
        {
            GGDecisionEggManager.Updated += OnSelectionUpdated;
            DrawnObject.CreateIcon_ForNGUI(GGDecisionEggManager.GetEgg(Slot), Icon, true);
            OnSelectionUpdated();
        }

        private void OnDisable()
        {
            GGDecisionEggManager.Updated -= OnSelectionUpdated;
        }

        private void OnSelectionUpdated()
        {
            SelectedMarker.SetActive(GGDecisionEggManager.SelectedSlot == Slot);
        }

        public void OnClick()
        {
            GGDecisionEggManager.Select(Slot);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SelectedEgg);
        }
    }
}
