using System;
using UnityEngine;

public class ModalGeneric1ButtonDefinition : ModalDialogDefinition
{
    public string                   HeaderText;
    public string                   BodyText;
    public string                   ConfirmButtonLabel;
    public MatchObjectDefinition    FocalObjectDefinition;
    public bool                     ShowRaysForFocalObject;
    public MatchObjectDefinition    ObjectToUndim;

    protected ModalGeneric1ButtonDefinition(string prefabName) : base(prefabName) { }
    private ModalGeneric1ButtonDefinition() : this("ModalDialogGeneric1Button") { }

    // helpers
    public static ModalGeneric1ButtonDefinition Create() { return new ModalGeneric1ButtonDefinition(); }

    // setters
    public ModalGeneric1ButtonDefinition SetTexts(string headerText, string bodyText) { HeaderText = headerText; BodyText = bodyText; return this; }
    public ModalGeneric1ButtonDefinition SetConfirmLabel(string value) { ConfirmButtonLabel = value; return this; }
    public ModalGeneric1ButtonDefinition SetFocalObject(MatchObjectDefinition focalObject, bool showSpinningRays = true) { FocalObjectDefinition = focalObject; ShowRaysForFocalObject = showSpinningRays; return this; }
    public ModalGeneric1ButtonDefinition SetObjectToUndim(MatchObjectDefinition value) { ObjectToUndim = value; return this; }

    // presets
    public new class Presets
    {
        public static ModalGeneric1ButtonDefinition Simple1Button(
                                                string                  headerText,
                                                string                  bodyText,
                                                string                  buttonText = null,
                                                bool                    obscureScreen = true,
                                                MatchObjectDefinition   focalObject = null,
                                                bool                    showSpinningRaysForFocalObject = true,
                                                System.Action           closedCallback = null,
                                                System.Action           confirmCallback = null,
                                                MatchObjectDefinition   objectToUndim = null
                                                )
        {
            return (ModalGeneric1ButtonDefinition)ModalGeneric1ButtonDefinition.Create()
                                               .SetTexts(headerText, bodyText)
                                               .SetConfirmLabel(buttonText ?? I2.Loc.ScriptLocalization.Script.Button_Okay)
                                               .SetFocalObject(focalObject, showSpinningRaysForFocalObject)
                                               .SetObjectToUndim(objectToUndim)
                                               .SetCallbacks(confirmCallback, closedCallback)
                                               .SetObscureScreen(obscureScreen);
        }

        public static ModalDialogDefinition Simple1Button(
                                                string          headerText,
                                                string          bodyText,
                                                string          buttonText,
                                                bool            obscureScreen,
                                                System.Action   closedCallback
                                                )
        {
            return Simple1Button(headerText, bodyText, buttonText, obscureScreen, null, true, closedCallback);
        }

        public static ModalDialogDefinition Simple1Button(
                                                string                  headerText,
                                                string                  bodyText,
                                                string                  buttonText,
                                                bool                    obscureScreen,
                                                System.Action           closedCallback,
                                                MatchObjectDefinition   objectToUndim
                                                )
        {
            return Simple1Button(headerText, bodyText, buttonText, obscureScreen, null, true, closedCallback, null, objectToUndim);
        }

        // for a body too long for the plain dialog: the same dialog with its body in a scroll view
        public static ModalDialogDefinition Scrollable1Button(string headerText, string bodyText)
        {
            return new ModalGeneric1ButtonDefinition("ModalDialogGeneric1ButtonScrollable")
                                               .SetTexts(headerText, bodyText)
                                               .SetConfirmLabel(I2.Loc.ScriptLocalization.Script.Button_Okay);
        }
    }
}
