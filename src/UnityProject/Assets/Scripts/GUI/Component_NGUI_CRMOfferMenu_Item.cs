using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// Each item in the CRM Offer menu holds info about itself, including it's icon,
/// the name, description and the cost to which this item can be purchased.
/// </summary>
public class Component_NGUI_CRMOfferMenu_Item : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon itemIcon;
    public UILabel m_itemName;
    public UILabel m_itemLevel;
    public UILabel m_itemDesc;
    public UILabel m_cost;
    DrawnObject m_itemDrawnObject;

    public void SetInfo(string itemId, int count)
    {
        // An id with no definition entry shows the raw id instead of a name.
        string name = MatchObjectDefinition.Definitions[itemId] == null ? itemId : MatchObjectDefinition.Definitions[itemId].Name;
        m_itemDesc.text = name + " x" + count;
        m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(itemId, itemIcon, true);
        // Enabling the icon lets its Update fit and show the drawn object created above.
        itemIcon.enabled = true;
    }
}
