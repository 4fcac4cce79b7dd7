/*
 * Shows the data-consent text with one of two footers, and reports the user's choice to the GDPR
 * dialog controller. RequestShow reads its options to pick the footer and the starting status. An
 * accept/deny footer reports true or false directly. With the OK footer, a switch records a
 * pending status in wipConsentStatus without changing consentStatus. OnOk then compares the two to
 * decide what to report. SetGDPRDialogController must be called before any button is pressed.
 */
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConsentDialog : MonoBehaviour, IGDPRControllerAware {

    [SerializeField] private TextMeshProUGUI consentTitle;

    [SerializeField] private TextMeshProUGUI consentBody;

    [SerializeField] private GameObject footerAllowDeny;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button denyButton;

    [SerializeField] private GameObject footerOk;
    [SerializeField] private Button okButton;

    [SerializeField] private Button consentChangeStatusButton;
    [SerializeField] private Text consentStatusTitle;

    private GDPRDialogController dialogController;
    
    /// <summary>
    /// Status passed in by the last RequestShow; the switch never changes it.
    /// </summary>
    private ConsentStatus consentStatus;
    /// <summary>
    /// Pending status from the switch; null means the switch has not been moved since the dialog
    /// was shown.
    /// </summary>
    private ConsentStatus? wipConsentStatus;

    private void Awake() {
        Retranslate();
        acceptButton.onClick.AddListener(OnAccept);
        denyButton.onClick.AddListener(OnDeny);
        consentChangeStatusButton.GetComponent<SwitchButton>().onToggle += OnConsentStatusChange;
        okButton.onClick.AddListener(OnOk);
        // An existing ContentSizeFitter is left as it is. If none exists, one is added that sizes
        // the body to its preferred height. The anchors and pivot are set to the top edge, so
        // longer text grows the body downward.
        if (!consentBody.GetComponent<ContentSizeFitter>()) {
            ContentSizeFitter csf = consentBody.gameObject.AddComponent<ContentSizeFitter>();
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            RectTransform rt = csf.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(rt.anchorMin.x, 1f);
            rt.anchorMax = new Vector2(rt.anchorMax.x, 1f);
            rt.pivot = new Vector2(rt.pivot.x, 1f);
        }
    }

    public void Retranslate() {
        if (Translator.Instance.NeedsCustomFont) {
            TMPro.TextMeshProFont customFont = Translator.Instance.GetCustomFontAsset();
            consentTitle.font = customFont;
            consentBody.font = customFont;
        }

        consentTitle.text = Translator.Instance.GetPhrase("Consent_Title");
        // Both link tags end up as legalAds: privacyPolicyLink is first rewritten to
        // gramPrivacyPolicyLink, and the second Replace then turns every gramPrivacyPolicyLink
        // into legalAds.
        consentBody.text = Translator.Instance.GetPhrase("Consent_Body", "Wellezo").Replace("<link=\"privacyPolicyLink\">", "<link=\"gramPrivacyPolicyLink\">").Replace("<link=\"gramPrivacyPolicyLink\">", "<link=\"legalAds\">");
        acceptButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Accept");
        denyButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Deny");
        okButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Ok");
    }


    public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
        dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController() {
        return dialogController;
    }

    public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
        // A missing key or null options gives false, which selects the OK footer with the status
        // switch.
        bool showWithAllowDenyFooter = options != null 
                && options.ContainsKey(DialogOptions.SHOW_WITH_ALLOW_DENY) 
                && (bool) options[DialogOptions.SHOW_WITH_ALLOW_DENY];
        // A missing status falls back to the enum's default (zero) value.
        consentStatus = options != null && options.ContainsKey(DialogOptions.CONSENT_STATUS) ? (ConsentStatus) options[DialogOptions.CONSENT_STATUS] : default(ConsentStatus);
        setConsentStatusText(consentStatus);
        consentChangeStatusButton.GetComponent<SwitchButton>().IsChecked = consentStatus == ConsentStatus.ACCEPT;
        // Clearing the pending status keeps a switch change from an earlier showing from leaking
        // into this one.
        wipConsentStatus = null;
        footerAllowDeny.SetActive(showWithAllowDenyFooter);
        footerOk.SetActive(!showWithAllowDenyFooter);
        gameObject.SetActive(true);
        return true;
    }

    public bool RequestHide() {
        gameObject.SetActive(false);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType() {
        return GDPRDialogController.DialogType.Consent;
    }

    private void OnAccept() {
        dialogController.HideDialogWithConsentResult(true);
    }

    private void OnDeny() {
        dialogController.HideDialogWithConsentResult(false);
    }

    private void OnOk() {
        // A change is reported only if the final switch position differs from the saved status.
        // For example, with saved ACCEPT, toggling off and back on leaves wipConsentStatus at
        // ACCEPT, so false and ACCEPT are reported.
        if(wipConsentStatus != null && wipConsentStatus.Value != consentStatus) {
            dialogController.HideDialogWithConsentResultWithImmediateSync(true, wipConsentStatus.Value);
            wipConsentStatus = null;
        } else {
            dialogController.HideDialogWithConsentResultWithImmediateSync(false, consentStatus);
        }
    }

    private void setConsentStatusText(ConsentStatus consentStatus) {
        // The parameter shadows the field, so the label follows the value passed in, which is the
        // pending status after a toggle. Inactive children are searched too.
        consentStatusTitle.GetComponentInChildren<Text>(true).text = consentStatus == ConsentStatus.ACCEPT ? Translator.Instance.GetPhrase("Consent_On") : Translator.Instance.GetPhrase("Consent_Off");
    }

    private void OnConsentStatusChange(bool isChecked) {
        // Only the pending status and its label change here; nothing is reported until OK is
        // pressed.
        wipConsentStatus = isChecked ? ConsentStatus.ACCEPT : ConsentStatus.REJECT;
        setConsentStatusText(wipConsentStatus.Value);
    }
}
