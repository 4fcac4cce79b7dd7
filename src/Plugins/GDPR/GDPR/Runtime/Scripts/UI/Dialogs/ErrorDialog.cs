using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ErrorDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField]
    private TMPro.TextMeshProUGUI errorTitle;
    [SerializeField]
    private TMPro.TextMeshProUGUI errorBody;
    [SerializeField]
    private Button okButton;

    private GDPRDialogController dialogController;
    // The connection error ("Connection_Error_*" texts) or any other failed request ("Error_*").
    private bool connectionError;

    void Awake()
    {
        Retranslate();

        okButton.onClick.AddListener(OnOk);
    }

    public void Retranslate()
    {
        if (Translator.Instance.NeedsCustomFont)
        {
            var customFont = Translator.Instance.GetCustomFontAsset();
            errorTitle.font = customFont;
            errorBody.font = customFont;
        }

        setTexts();
        okButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text = Translator.Instance.GetPhrase(connectionError ? "Connection_Error_Ok" : "Error_Ok");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController)
    {
        this.dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController()
    {
        return dialogController;
    }

    public bool RequestShow(Dictionary<DialogOptions, object> options = null)
    {
        connectionError = options != null
                && options.ContainsKey(DialogOptions.CONNECTION_ERROR)
                && (bool)options[DialogOptions.CONNECTION_ERROR];
        setTexts();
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
        return GDPRDialogController.DialogType.Error;
    }

    private void setTexts()
    {
        errorTitle.text = Translator.Instance.GetPhrase(connectionError ? "Connection_Error_Title" : "Error_Title");
        errorBody.text = Translator.Instance.GetPhrase(connectionError ? "Connection_Error_Body" : "Error_Body");
    }

    private void OnOk()
    {
        dialogController.HideDialog(true);
    }
}
