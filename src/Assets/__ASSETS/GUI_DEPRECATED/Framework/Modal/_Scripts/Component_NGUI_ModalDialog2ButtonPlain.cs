/*
 * Two-button variant of the plain dialog. The inherited button shows the decline label, and a
 * second label shows the confirm label. The base setup runs first so these assignments override
 * it. The red button hides before running the decline callback once.
 */
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalDialog2ButtonPlain : Component_NGUI_ModalDialog1ButtonPlain {
    public UILabel ButtonActionLabel;

    System.Action _buttonRedPressedCallback;

    public UILabel BodyBottom;

    public override void InitFromDefinition(ModalDialogDefinition def) {
        var def2 = def as ModalGeneric2ButtonDefinition;
        base.InitFromDefinition(def2);
        Button.text = def2.DeclineButtonLabel;
        _buttonRedPressedCallback = def2.DeclineCallback;

        ButtonActionLabel.text = def2.ConfirmButtonLabel;
        ButtonPressed = def2.ConfirmCallback;

        if(def2.FocalObjectDefinition != null) {
            // With a focal object, the body moves to the bottom label, which also drops the color
            // prefix the base setup added.
            Body.text = string.Empty;
            BodyBottom.text = def2.BodyText;
        } else {
            BodyBottom.text = string.Empty;
        }
    }

    public void RedButtonPressed() {
        Hide();
        if(_buttonRedPressedCallback != null) {
            _buttonRedPressedCallback();
            _buttonRedPressedCallback = null;
        }
    }
}
