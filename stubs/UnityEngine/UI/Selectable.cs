// Stand-in for the Unity engine's UnityEngine.UI controls: Button keeps its onClick listeners (a run
// clicks it with onClick.Invoke()), InputField keeps its text.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : EventSystems.UIBehaviour { }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A blank button gets a child label, as Unity's default button has.</summary>
        internal override void OnBlankCreated()
        {
            var label = new GameObject("Text");
            label.transform.SetParent(transform, false);
            if (gameObject.m_IsAsset) label.MarkAsset();
            label.AddComponent<Text>();
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
