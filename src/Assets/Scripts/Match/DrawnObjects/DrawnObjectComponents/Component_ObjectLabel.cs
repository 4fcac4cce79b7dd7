/*
 * Shows a floating text label above a drawn object. Create adds this component to the object,
 * spawns a label prefab, finds its text toggler, sets the text and places the label just above the
 * object's bounds. SetLabel keeps the raw key and displays its translation, falling back to the
 * key itself. Save data records that key rather than the shown text, and Destroy removes both the
 * label object and this component.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class Component_ObjectLabel : MonoBehaviour
{
    public const float k_verticalSpacer = 0.05f;
    private Localization_TextObjectToggler m_textObjectToggler;
    private string _localeKey;

    public string Text
    {
        get
        {
            if(m_textObjectToggler == null)
            {
                GuiManager.ErrorMessage("Null Text Object Toggler in Component_ObjectLabel for text");
                return string.Empty;
            }

            return m_textObjectToggler.GetText();
        }

        // Private, so text is only written through SetLabel, which also keeps _localeKey in step.
        private set
        {
            if(m_textObjectToggler == null)
            {
                GuiManager.ErrorMessage("Null Text Object Toggler in Component_ObjectLabel for text: " + value);
                return;
            }

            m_textObjectToggler.SetText(value, string.Empty, string.Empty);
        }
    }

    public DrawnObject m_owner;

    void SetPosition()
    {
        GameObject labelObject = m_textObjectToggler.gameObject;
        // Label sits just above the top of the owner's combined bounds: a top of 1.2 gives a label
        // height of 1.25.
        float yValue = Globals.GetTotalBounds(m_owner.Root).max.y + k_verticalSpacer;
        labelObject.transform.position = new Vector3(m_owner.X, yValue, m_owner.Z);
        // Parenting happens after the world position is set, so the label keeps that position and
        // then follows the owner's animated transform.
        labelObject.transform.parent = m_owner.LocalPositionAnimTarget.transform;
    }

    public static Component_ObjectLabel Create(DrawnObject drawnObject, string newLabel)
    {
        Component_ObjectLabel component = drawnObject.gameObject.AddComponent<Component_ObjectLabel>();
        component.m_owner = drawnObject;

        GameObject labelObject = Globals.CreateFromPrefab("FloatingTextPro_ObjectLabel1");
        component.m_textObjectToggler = labelObject.GetComponentInChildren<Localization_TextObjectToggler>();

        component.SetLabel(newLabel);
        component.SetPosition();
        return component;
    }

    public void SetLabel(string newLabel)
    {
        // The untranslated key is stored so the saved label can be translated again when it is
        // loaded.
        _localeKey = newLabel;
        string labelTranslated = ScriptLocalization.Get(newLabel);
        Text = string.IsNullOrEmpty(labelTranslated) ? newLabel : labelTranslated;
    }

    public void Destroy()
    {
        Destroy(m_textObjectToggler.gameObject);
        Destroy(this);
    }

    public SaveData_ObjectLabelComponent GetSaveDataObject()
    {
        SaveData_ObjectLabelComponent returnData = new SaveData_ObjectLabelComponent();
        returnData.m_labelText = _localeKey;
        return returnData;
    }
}
