using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeletedDataDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField]
    private TMPro.TextMeshProUGUI deletedDataTitle;
    [SerializeField]
    private TMPro.TextMeshProUGUI deletedDataBody;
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
            deletedDataTitle.font = customFont;
            deletedDataBody.font = customFont;
        }

        deletedDataTitle.text = Translator.Instance.GetPhrase("DeletedData_Title");
        deletedDataBody.text = Translator.Instance.GetPhrase("DeletedData_Body");
        okButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("DeletedData_Ok");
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
        return GDPRDialogController.DialogType.DeletedData;
    }

    private void OnOk()
    {
        dialogController.HideDialogWithDeletedDataResult();
    }
}
