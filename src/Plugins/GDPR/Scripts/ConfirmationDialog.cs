/*
 * Runs a confirmation-code dialog: once its GDPR dialog controller shows it with an email address,
 * it takes the code the user types and passes the email and code back to the controller. It can
 * also ask the controller for a new code or to close. SetGDPRDialogController must be called
 * before RequestShow or any button press, because every handler and the missing-email path call
 * into the controller. Update hides the error message as soon as the typed text changes, so an
 * error shown after an empty submit disappears once the user types.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;

public class ConfirmationDialog : MonoBehaviour, IGDPRControllerAware {

    [SerializeField] private TextMeshProUGUI confirmationTitle;

    [SerializeField] private TextMeshProUGUI confirmationBody;

    [SerializeField] private TextMeshProUGUI codeTitle;
    [SerializeField] private InputField codeInputField;

    [SerializeField] private Button requestNewCodeButton;

    [SerializeField] private Button submitButton;

    [SerializeField] private Button closeButton;
    [SerializeField] private Text errorMessage;

    private GDPRDialogController dialogController;
    private string email;

    /// <summary>
    /// Last input text seen by Update; starts empty to match the cleared field, so no change is
    /// detected until the user types.
    /// </summary>
    private string currentText = string.Empty;

    private void Awake() {
        // Labels are filled before the listeners are attached, so the dialog shows translated text
        // from its first frame.
        Retranslate();

        requestNewCodeButton.onClick.AddListener(OnRequestNewCode);
        submitButton.onClick.AddListener(OnSubmit);
        closeButton.onClick.AddListener(OnClose);
    }

    private void Update() {
        // Attaching an action to the value change event of the InputField doesn't work, 
        // so comparing this way until a better
        // option is found.
        if (currentText != codeInputField.text) {
            currentText = codeInputField.text;
            if (errorMessage.gameObject.activeSelf) {
                errorMessage.gameObject.SetActive(false);
            }
        }
    }

    public void Retranslate() {
        // Only the three TextMeshPro labels get the custom font; the button and error labels are
        // legacy Text components and keep their own font.
        if (Translator.Instance.NeedsCustomFont) {
            TMPro.TextMeshProFont customFont = Translator.Instance.GetCustomFontAsset();
            confirmationTitle.font = customFont;
            confirmationBody.font = customFont;
            codeTitle.font = customFont;
        }

        confirmationTitle.text = Translator.Instance.GetPhrase("Confirmation_Title");
        confirmationBody.text = Translator.Instance.GetPhrase("Confirmation_Body");
        codeTitle.text = Translator.Instance.GetPhrase("Confirmation_Code");
        // GetComponentInChildren returns the first Text found under the button, which is expected
        // to be its caption.
        requestNewCodeButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Confirmation_RequestNewCode");
        submitButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Confirmation_Submit");
        errorMessage.text = Translator.Instance.GetPhrase("Confirmation_CodeMessage");
    }
    
    public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
        dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController() {
        return dialogController;
    }

    public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
        // A null options dictionary, a missing CONFIRMATION_EMAIL key and an empty email all lead
        // to the same result: the ShowMyData dialog is opened with its enter-email error, and this
        // dialog stays inactive.
        if (options == null 
                || !options.ContainsKey(DialogOptions.CONFIRMATION_EMAIL)
                || string.IsNullOrEmpty((string) options[DialogOptions.CONFIRMATION_EMAIL])) 
        {
            dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData, 
                new Dictionary<DialogOptions, object> {
                        { DialogOptions.SHOW_ENTER_EMAIL_ERROR, true }
                    }
                );
            return false;
        }
        // Clearing the field means a code typed in an earlier session is not submitted again.
        codeInputField.text = string.Empty;
        // The email is kept for OnSubmit and OnRequestNewCode, which both send it to the
        // controller.
        email = (string) options[DialogOptions.CONFIRMATION_EMAIL];
        errorMessage.gameObject.SetActive(false);
        gameObject.SetActive(true);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType() {
        return GDPRDialogController.DialogType.Confirmation;
    }

    public bool RequestHide() {
        gameObject.SetActive(false);
        return true;
    }

    private void OnRequestNewCode() {
        dialogController.HideDialogWithNewCodeRequest(email);
    }

    private void OnSubmit() {
        string code = codeInputField.text;

        // An empty code leaves the dialog open and shows the error, which Update hides again on
        // the next edit. A whitespace-only code counts as non-empty and is sent.
        if (string.IsNullOrEmpty(code)) {
            errorMessage.gameObject.SetActive(true);
        } else {
            dialogController.HideDialogWithConfirmationResult(email, code);
        }
    }

    private void OnClose() {
        dialogController.HideDialog(true);
    }
}
