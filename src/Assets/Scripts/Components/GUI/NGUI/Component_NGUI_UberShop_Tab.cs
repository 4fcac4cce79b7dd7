/*
 * Switches one shop tab's visuals. Selection swaps the highlight, arrow and new-item sash
 * variants, and disabling swaps the icon for the lock container. Both sash objects and the lock
 * container are optional.
 */
using UnityEngine;

public class Component_NGUI_UberShop_Tab : MonoBehaviour
{
    public UISprite SelectedSprite;
    public GameObject NewItemSashSelected;
    public GameObject NewItemSashDeselected;
    public UISprite Arrow;
    public GameObject LockedContainer;
	public GameObject Icon;

    public void SetSelected(bool isSelected)
    {
        SelectedSprite.gameObject.SetActive(isSelected);

        if (NewItemSashSelected != null)
            NewItemSashSelected.SetActive(isSelected);

        if (NewItemSashDeselected != null)
            NewItemSashDeselected.SetActive(!isSelected);

        Arrow.gameObject.SetActive(isSelected);
    }

    public void SetIsDisabled(bool isDisabled)
    {
        if (LockedContainer != null)
            LockedContainer.SetActive(isDisabled);

        Icon.SetActive(!isDisabled);
    }
}
