using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrivacySettingsDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField]
    private Button termsOfServiceButton;
    [SerializeField]
    private Button privacyPolicyButton;
    [SerializeField]
    private Button changeConsentStatusButton;
    [SerializeField]
    private Button showMyDataButton;
    [SerializeField]
    private Button deleteMyDataButton;
    [SerializeField]
    private Button closeButton;

    private GDPRDialogController dialogController;
    private ConsentStatus consentStatus;

    void Awake()
    {
        Retranslate();

        termsOfServiceButton.onClick.AddListener(OnTermsOfService);
        privacyPolicyButton.onClick.AddListener(OnPrivacyPolicy);
        changeConsentStatusButton.onClick.AddListener(OnChangeConsentStatus);
        showMyDataButton.onClick.AddListener(OnShowMyData);
        deleteMyDataButton.onClick.AddListener(OnDeleteMyData);
        closeButton.onClick.AddListener(OnClose);
    }

    public void Retranslate()
    {
        termsOfServiceButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text = Translator.Instance.GetPhrase("PrivacySettings_TermsOfService");
        privacyPolicyButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text = Translator.Instance.GetPhrase("PrivacySettings_PrivacySettings");
        changeConsentStatusButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text = Translator.Instance.GetPhrase("PrivacySettings_ChangeConsentStatus");
        showMyDataButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text = Translator.Instance.GetPhrase("PrivacySettings_ShowMyData");
        deleteMyDataButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text = Translator.Instance.GetPhrase("PrivacySettings_DeleteMyData");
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
        bool skipConsent = options != null
                && options.ContainsKey(DialogOptions.SKIP_CONSENT)
                && (bool)options[DialogOptions.SKIP_CONSENT];
        consentStatus = options != null && options.ContainsKey(DialogOptions.CONSENT_STATUS) ? (ConsentStatus)options[DialogOptions.CONSENT_STATUS] : default(ConsentStatus);
        changeConsentStatusButton.gameObject.SetActive(!skipConsent);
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
        return GDPRDialogController.DialogType.PrivacySettings;
    }

    private void OnTermsOfService()
    {
        dialogController.HandleTermsOfServiceOpenRequest(GetDialogType());
    }

    private void OnPrivacyPolicy()
    {
        dialogController.HandlePrivacyPolicyOpenRequest(GetDialogType());
    }

    private void OnChangeConsentStatus()
    {
        dialogController.ShowDialog(GDPRDialogController.DialogType.Consent, new Dictionary<DialogOptions, object>
        {
            { DialogOptions.CONSENT_STATUS, consentStatus }
        });
    }

    private void OnShowMyData()
    {
        dialogController.HideDialogWithShowMyDataRequest();
    }

    private void OnDeleteMyData()
    {
        dialogController.ShowDialog(GDPRDialogController.DialogType.DeleteMyData);
    }

    private void OnClose()
    {
        dialogController.HideDialog(true);
    }
}
