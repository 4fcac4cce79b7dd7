using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

/// <summary>
/// HUD button that opens an external discussion page after a confirmation popup.
/// </summary>
public class Discuss_Button : Singleton<Discuss_Button> 
{
	public GameObject ButtonContainerObj;

	void Start()
	{
		// Hide it until a pip update loop causes it to show.
		ButtonContainerObj.SetActive(false);
	}

	public void Event_Pressed()
	{
		// The analytics event is sent on every press, even if the popup is then cancelled.
		GGAnalyticsHelper.SendUIEvent("HUD", "Discuss");
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(I2.Loc.ScriptLocalization.Script.Dialog_DiscussConfirm_Title,
				I2.Loc.ScriptLocalization.Script.Dialog_DiscussConfirm_Body,
				I2.Loc.ScriptLocalization.Script.Button_Discuss, I2.Loc.ScriptLocalization.Script.Button_Cancel,
				Discuss_Confirmed, null, null, true, 
				true, MatchObjectDefinition.Definitions["Icon_SpeechWithDragon"], false));
	}

	private void Discuss_Confirmed()
	{
		// Simple because we'll let them leave if they don't want to go.
		Application.OpenURL("http://www.forum.example/discuss.html");
	}
	
}
