using System;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.Services.DataPolicy.UI
{
    /// <summary>
    /// An on/off switch on a button (the consent dialog's status switch): a click flips it and tells onToggle;
    /// setting IsChecked from code moves the switch without telling.
    /// </summary>
    public class SwitchButton : MonoBehaviour
    {
        public GameObject onState;
        public GameObject offState;

        public event Action<bool> onToggle;

        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                if (onState != null) onState.SetActive(isChecked);
                if (offState != null) offState.SetActive(!isChecked);
            }
        }

        private void Awake()
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(Toggle);
            }
        }

        private void Toggle()
        {
            IsChecked = !IsChecked;
            if (onToggle != null) onToggle(IsChecked);
        }
    }
}
