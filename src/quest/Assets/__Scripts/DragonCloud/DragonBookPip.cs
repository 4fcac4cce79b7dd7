using UnityEngine;

public class DragonBookPip : MonoBehaviour 
{
	/// <summary>
	/// Both conditions are needed: the home camp area and a total dragon power of at least 5.
	/// </summary>
	public static bool ShouldDragonBookButtonBeVisible
	{
		get
		{
			return Game.InHomeCampArea && DrawnObject.TotalDragonPower >= 5;
		}
	}

	// Don't call this every frame or Update, call it when you know things have changed.
	public static void TryUpdateDragonBookPIP(DrawnObject thingCreatedOrDestroyed)
	{
		if (!DrawnObject.IsTypeMergeableFromDragonBook(thingCreatedOrDestroyed.Definition))
			return; // There's nothing different about this item that would require an update to the PIP.
		
		// This only ever turns the button on. It is never hidden here, even when visibility drops.
		if (!InLevel_UIEventHandler.Instance.Obj_DragonBookButton.activeSelf)
		{
			// Then it's not turned on yet, but it may need to be turned on...
			if (!ShouldDragonBookButtonBeVisible)
				return;
			
			InLevel_UIEventHandler.Instance.Obj_DragonBookButton.SetActive(true);
		}

		ForceUpdatePIPCount();
	}

	/// <summary>
	/// The label is always updated. The pip itself shows only when the count is above zero.
	/// </summary>
	public static void ForceUpdatePIPCount()
	{
		int count = DrawnObject.CountMergesForDragonBookPIP();

		InLevel_UIEventHandler.Instance.Label_DragonBook_PipCount.text = count.ToString();
		InLevel_UIEventHandler.Instance.DragonBook_Pip.SetActive(count > 0);
	}
}
