using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoticeDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField]
    private TMPro.TextMeshProUGUI noticeTitle;
    [SerializeField]
    private TMPro.TextMeshProUGUI noticeBody;
    [SerializeField]
    private Button acceptButton;

    private GDPRDialogController dialogController;
    private bool existingPlayer;

    void Awake()
    {
        Retranslate();

        acceptButton.onClick.AddListener(OnAccept);
    }

    public void Retranslate()
    {
        if (Translator.Instance.NeedsCustomFont)
        {
            var customFont = Translator.Instance.GetCustomFontAsset();
            noticeTitle.font = customFont;
            noticeBody.font = customFont;
        }

        noticeTitle.text = Translator.Instance.GetPhrase("Notice_Title");
        setBodyText();
        acceptButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("Notice_Accept");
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
        existingPlayer = options != null
                && options.ContainsKey(DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO)
                && (bool)options[DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO];
        setBodyText();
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
        return GDPRDialogController.DialogType.Notice;
    }

    private void setBodyText()
    {
        noticeBody.text = existingPlayer
            ? Translator.Instance.GetPhrase("Notice_BodyForExistingPlayers", Application.productName, "Wellezo")
            : Translator.Instance.GetPhrase("Notice_BodyForNewPlayers", "Wellezo");
    }

    private void OnAccept()
    {
        dialogController.HideDialogWithTermsOfServiceResult(true);
    }
}
