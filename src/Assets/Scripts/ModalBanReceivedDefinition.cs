/*
 * Holds the user state data for the dialog created under the Modal_BanReceived key.
 */
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons.UI;

public class ModalBanReceivedDefinition : ModalDialogDefinition{

	public readonly UserStateData userStateData;

	public ModalBanReceivedDefinition(UserStateData userStateData) : base ("Modal_BanReceived"){
		this.userStateData = userStateData;
	}

}
