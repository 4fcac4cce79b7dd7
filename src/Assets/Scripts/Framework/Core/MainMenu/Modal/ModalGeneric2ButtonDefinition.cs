public class ModalGeneric2ButtonDefinition : ModalGeneric1ButtonDefinition
{
    public string          DeclineButtonLabel;
    public System.Action   DeclineCallback;

    private ModalGeneric2ButtonDefinition() : base("ModalDialogGeneric2Button") { }

    // helpers
    public static ModalGeneric2ButtonDefinition Create() { return new ModalGeneric2ButtonDefinition(); }

    // setters
    public ModalGeneric2ButtonDefinition SetDeclineLabel(string value) { DeclineButtonLabel = value; return this; }
    public ModalGeneric2ButtonDefinition SetDeclineCallback(System.Action declineCallback) { DeclineCallback = declineCallback; return this; }

    // presets
    public class Presets
    {
        public static ModalDialogDefinition Simple2Button(
                                                string          headerText,
                                                string          bodyText,
                                                string          actionButtonText,
                                                bool            obscureScreen,
                                                System.Action   confirmCallback
                                                )
        {
            return ModalGeneric2ButtonDefinition.Create()
                                               .SetDeclineLabel(I2.Loc.ScriptLocalization.Script.Button_Cancel)
                                               .SetConfirmLabel(actionButtonText)
                                               .SetTexts(headerText, bodyText)
                                               .SetCallbacks(confirmCallback)
                                               .SetObscureScreen(obscureScreen);
        }

        public static ModalDialogDefinition Simple2Button(
                                                string          headerText,
                                                string          bodyText,
                                                string          greenButtonText,
                                                string          redButtonText,
                                                System.Action   greenButtonCallback,
                                                System.Action   redButtonCallback = null,
                                                System.Action   closedCallback = null,
                                                bool            closeWithExternalTap = true,
                                                bool            obscureScreen = true
                                                )
        {
            return ModalGeneric2ButtonDefinition.Create()
                                               .SetDeclineLabel(redButtonText)
                                               .SetDeclineCallback(redButtonCallback)
                                               .SetTexts(headerText, bodyText)
                                               .SetConfirmLabel(greenButtonText)
                                               .SetCallbacks(greenButtonCallback, closedCallback)
                                               .SetObscureScreen(obscureScreen)
                                               .SetExternalTapClose(closeWithExternalTap);
        }

        public static ModalDialogDefinition Simple2Button(
                                                string              headerText,
                                                string              bodyText,
                                                string              greenButtonText,
                                                string              redButtonText,
                                                System.Action       greenButtonCallback,
                                                System.Action       redButtonCallback,
                                                System.Action       closedCallback,
                                                bool                closeWithExternalTap,
                                                bool                obscureScreen,
                                                MatchObjectDefinition   focalObject,
                                                bool                showSpinningRaysForFocalObject = true
                                                )
        {
            return ModalGeneric2ButtonDefinition.Create()
                                                .SetDeclineLabel(redButtonText)
                                                .SetDeclineCallback(redButtonCallback)
                                                .SetTexts(headerText, bodyText)
                                                .SetFocalObject(focalObject, showSpinningRaysForFocalObject)
                                                .SetConfirmLabel(greenButtonText)
                                                .SetCallbacks(greenButtonCallback, closedCallback)
                                                .SetObscureScreen(obscureScreen)
                                                .SetExternalTapClose(closeWithExternalTap);
        }
    }
}
