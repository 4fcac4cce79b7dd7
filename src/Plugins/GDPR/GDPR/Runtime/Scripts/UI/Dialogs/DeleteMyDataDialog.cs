/*
 * Presents a localized panel for requesting deletion of the user's data, and forwards the user's
 * choice to a GDPRDialogController. On Awake it translates its labels and hooks up Yes, Cancel and
 * Close. The controller must be injected through SetGDPRDialogController before the handlers run.
 * Yes and Cancel report true or false through HideDialogWithDeleteMyDataRequestResult, and Close
 * calls HideDialog(true). Show and hide requests just toggle the GameObject.
 */
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeleteMyDataDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField]
    private TMPro.TextMeshProUGUI deleteMyDataTitle;
    [SerializeField]
    private TMPro.TextMeshProUGUI deleteMyDataBody;
    [SerializeField]
    private TMPro.TextMeshProUGUI deleteMyDataConfirmationBody;
    [SerializeField]
    private Button yesButton;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Button closeButton;

    /// <summary>
    /// Set only by SetGDPRDialogController; the button handlers dereference it, so it must be
    /// assigned before the first click.
    /// </summary>
    private GDPRDialogController dialogController;

    void Awake()
    {
        Retranslate();

        yesButton.onClick.AddListener(OnYes);
        cancelButton.onClick.AddListener(OnCancel);
        closeButton.onClick.AddListener(OnClose);
    }

    public void Retranslate()
    {
        // The custom font is applied to the TextMeshPro fields only when required. Otherwise their
        // current font stays unchanged.
        if (Translator.Instance.NeedsCustomFont)
        {
            var customFont = Translator.Instance.GetCustomFontAsset();
            deleteMyDataTitle.font = customFont;
            deleteMyDataBody.font = customFont;
            deleteMyDataConfirmationBody.font = customFont;
        }

        deleteMyDataTitle.text = Translator.Instance.GetPhrase("DeleteMyData_Title");
        deleteMyDataBody.text = Translator.Instance.GetPhrase("DeleteMyData_Body");
        deleteMyDataConfirmationBody.text = Translator.Instance.GetPhrase("DeleteMyData_ConfirmationBody");
        // These labels come from the first legacy Text found on each button or its children, so
        // the custom font is never applied to them.
        yesButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("DeleteMyData_Yes");
        cancelButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("DeleteMyData_Cancel");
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
    /// Any options passed are ignored, and the result is always true.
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
        return GDPRDialogController.DialogType.DeleteMyData;
    }

    private void OnYes()
    {
        // Yes sends true and Cancel sends false to the same request-result call.
        dialogController.HideDialogWithDeleteMyDataRequestResult(true);
    }

    private void OnCancel()
    {
        dialogController.HideDialogWithDeleteMyDataRequestResult(false);
    }

    private void OnClose()
    {
        // Close bypasses the request result and hides through HideDialog.
        dialogController.HideDialog(true);
    }
}
