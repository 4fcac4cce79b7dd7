using UnityEngine;

/// <summary>
/// Holds the NGUI panels of the screen UI; popups are added under the modal panel. Where the scene gives
/// none, the modal panel is made as a child of this object.
/// </summary>
public class UIPanelManager : Singleton<UIPanelManager>
{
    public UIPanel ModalPanel;

    private void Awake()
    {
        if (ModalPanel == null)
        {
            GameObject panel = NGUITools.AddChild(gameObject);
            panel.name = "ModalPanel";
            ModalPanel = panel.AddComponent<UIPanel>();
        }
    }
}
