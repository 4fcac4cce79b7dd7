/*
 * Dialog definition for Modal_BlockUnBlock that carries the friend, the action to run, and a flag
 * telling the dialog whether this is a block or an unblock.
 */
using System;
using BrataRen.MergeDragons.UI;

public class ModalBlockUnBlockDefinition : ModalDialogDefinition {

	public readonly bool isBlockAction;
	public readonly GGUserModel friend;
	public readonly Action onAction;

	public ModalBlockUnBlockDefinition(bool isBlockAction, GGUserModel friend, Action onAction) : base( "Modal_BlockUnBlock" ) {
		this.isBlockAction = isBlockAction;
		this.friend = friend;
		this.onAction = onAction;
	}

}
