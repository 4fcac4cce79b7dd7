/*
 * Dialog definition for Modal_BlockOrReport that holds the friend being acted on and the action to
 * run when blocking.
 */
using System;
using BrataRen.MergeDragons.UI;

public class ModalBlockOrReportDefinition : ModalDialogDefinition {

	public readonly GGUserModel friend;
	public readonly Action onBlockAction;

	public ModalBlockOrReportDefinition(GGUserModel friend, Action onBlockAction ) : base( "Modal_BlockOrReport" ) {
		this.friend = friend;
		this.onBlockAction = onBlockAction;
	}

}
