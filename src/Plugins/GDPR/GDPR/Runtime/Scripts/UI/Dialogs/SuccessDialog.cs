using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SuccessDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField]
    private TMPro.TextMeshProUGUI successTitle;
    [SerializeField]
    private TMPro.TextMeshProUGUI successBody;
    [SerializeField]
    private Button okButton;

    private GDPRDialogController dialogController;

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
            successTitle.font = customFont;
            successBody.font = customFont;
        }

        successTitle.text = Translator.Instance.GetPhrase("Success_Title");
        successBody.text = Translator.Instance.GetPhrase("Success_Body");
        okButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("Success_Ok");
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
        return GDPRDialogController.DialogType.Success;
    }

    private void OnOk()
    {
        dialogController.HideDialog(false);
    }
}
