using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Tools
{
    /// <summary>
    /// An on/off button: shows its on or off look, flips when clicked and then runs its onToggle delegates.
    /// Turn sets the state without running them.
    /// </summary>
    public class ToggleButton : MonoBehaviour
    {
        public GameObject OnObject;
        public GameObject OffObject;
        public List<EventDelegate> onToggle = new List<EventDelegate>();

        [SerializeField] private bool m_isOn;

        public bool isOn { get { return m_isOn; } }

        public void Turn(bool on)
        {
            m_isOn = on;
            if (OnObject != null)
            {
                OnObject.SetActive(on);
            }
            if (OffObject != null)
            {
                OffObject.SetActive(!on);
            }
        }

        public void TurnOn() { Turn(true); }
        public void TurnOff() { Turn(false); }

        // NGUI click
        private void OnClick()
        {
            Turn(!m_isOn);
            EventDelegate.Execute(onToggle);
        }
    }
}
