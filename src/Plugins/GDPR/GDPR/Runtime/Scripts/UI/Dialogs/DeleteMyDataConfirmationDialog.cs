/*
 * Shows a localized panel asking whether to delete the user's data, and reports the answer to a
 * GDPRDialogController. Awake fills the texts through Retranslate and wires the three buttons. The
 * controller is passed in separately through SetGDPRDialogController. Yes and Cancel pass true or
 * false to HideDialogWithDeleteMyDataResult, while Close calls HideDialog(true). Showing and
 * hiding only switch the GameObject on or off.
 */
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeleteMyDataConfirmationDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField]
    private TMPro.TextMeshProUGUI deleteMyDataConfirmationTitle;
    [SerializeField]
    private TMPro.TextMeshProUGUI deleteMyDataConfirmationBody;
    [SerializeField]
    private TMPro.TextMeshProUGUI deleteMyDataConfirmationConfirmationBody;
    [SerializeField]
    private Button yesButton;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Button closeButton;

    /// <summary>
    /// Assigned only through SetGDPRDialogController, and every button handler calls through it, so
    /// it must be set before any button can be clicked.
    /// </summary>
    private GDPRDialogController dialogController;

    void Awake()
    {
        // Texts are translated before the listeners are attached, so the first display is already
        // localized; call Retranslate again after a language change.
        Retranslate();

        yesButton.onClick.AddListener(OnYes);
        cancelButton.onClick.AddListener(OnCancel);
        closeButton.onClick.AddListener(OnClose);
    }

    public void Retranslate()
    {
        // Only the three TextMeshPro fields receive the custom font. When none is needed, they
        // keep whatever font they already have.
        if (Translator.Instance.NeedsCustomFont)
        {
            var customFont = Translator.Instance.GetCustomFontAsset();
            deleteMyDataConfirmationTitle.font = customFont;
            deleteMyDataConfirmationBody.font = customFont;
            deleteMyDataConfirmationConfirmationBody.font = customFont;
        }

        deleteMyDataConfirmationTitle.text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Title");
        deleteMyDataConfirmationBody.text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Body");
        deleteMyDataConfirmationConfirmationBody.text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_ConfirmationBody");
        // Button labels are legacy UI Text, taken from the first Text on the button or its
        // children. They are therefore not affected by the custom font.
        yesButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Yes");
        cancelButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Cancel");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController)
    {
        this.dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController()
    {
        return dialogController;
    }

    /// <summary>
    /// The options are ignored and the call always reports success.
    /// </summary>
    public bool RequestShow(Dictionary<DialogOptions, object> options = null)
    {
        gameObject.SetActive(true);
        return true;
    }

    public bool RequestHide()
    {
        gameObject.SetActive(false);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType()
    {
        return GDPRDialogController.DialogType.DeleteMyDataConfirmation;
    }

    private void OnYes()
    {
        // Yes and Cancel use the same controller call and differ only in the boolean result
        // passed.
        dialogController.HideDialogWithDeleteMyDataResult(true);
    }

    private void OnCancel()
    {
        dialogController.HideDialogWithDeleteMyDataResult(false);
    }

    private void OnClose()
    {
        // Close hides through the plain HideDialog path and reports no delete result.
        dialogController.HideDialog(true);
    }
}
