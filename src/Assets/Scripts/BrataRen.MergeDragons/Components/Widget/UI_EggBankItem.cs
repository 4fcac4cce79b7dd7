using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// An egg in the egg bank's list (Modal_EggBank.EggList): a tap splits an unopened jeweled egg open into its
    /// content (the "Unopened" slot of the egg-content sheet), or opens a decision egg's choice (Modal_DecisionEgg).
    /// </summary>
    public class UI_EggBankItem : MonoBehaviour
    {
        public Component_NGUI_DrawnObjectIcon Icon;

        private GGEggBankItemDefinition m_egg;

        public void SetData(object data)
        {
            m_egg = data as GGEggBankItemDefinition;
            Icon.gameObject.SetActive(m_egg != null);
            if (m_egg != null && Icon.PrefabNameOfDrawnObject != m_egg.Name)
            {
                DrawnObject.CreateIcon_ForNGUI(m_egg.Name, Icon, true);
            }
        }

        public void OnClick()
        {
            if (m_egg == null)
            {
                return;
            }

            if (GGEggBankItemDefinition.IsUnopened(m_egg.Name))
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SplitOpenJeweledEggShort);
                GGEggBankManager.Open(m_egg, GGDecisionEggManager.GetEggNameForSlot(EggContentSlot.Unopened));
            }
            else if (GGEggBankItemDefinition.IsDecision(m_egg.Name))
            {
                Singleton<InLevel_UIEventHandler>.Instance.ShowDecisionEggSelection(m_egg);
            }
        }
    }
}
