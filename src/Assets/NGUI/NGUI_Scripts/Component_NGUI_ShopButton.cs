/*
 * Drives a shop button's badge: a count pip and an optional new-item sash, which starts hidden
 * when the component wakes.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class Component_NGUI_ShopButton : MonoBehaviour 
{
	public GameObject Button_Pip;
	public UILabel Button_PipCount;
	public GameObject NewItemSash;

	void Awake()
	{
		if (NewItemSash != null)
			NewItemSash.SetActive(false);
	}

	public void SetPipStatus(int count)
	{
		// Only zero hides the pip; any other count, negative included, shows it with the number as
		// text.
		if(count == 0) 
		{ 
			Button_Pip.SetActive(false);
			return;
		}
		
		Button_Pip.SetActive(true);
		Button_PipCount.text = count.ToString();
	}

	public void SetNewItemStatus(bool isNewItemAvailable)
	{
		if (NewItemSash != null) NewItemSash.SetActive(isNewItemAvailable);
	}
}
