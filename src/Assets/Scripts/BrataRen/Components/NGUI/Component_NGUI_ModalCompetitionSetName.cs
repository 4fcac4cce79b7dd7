/*
 * Holds references for a competition name dialog, but only logs a deprecation error on Awake; none
 * of its fields is read here.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_ModalCompetitionSetName : MonoBehaviour
    {
        public UILabel PlayerName;
        public UILabel Description;
        public UILabel Header;
        public UIInput Input;

        public Component_NGUI_UITransition m_transitioner;

        void Awake()
        {
            Debug.LogError("Competition events are deprecated!");
        }
    }
}
