/*
 * Drives a set of modal dialog objects under one root object, keeping at most one dialog current
 * and turning each dialog's outcome into a C# event for listeners. ShowDialog looks up the dialog
 * object through GetGameObject, asks its IGDPRControllerAware component whether it may show, and
 * activates the root. HideDialog asks the same component to hide, raises OnHide, then calls
 * Dequeue so the next queued entry appears. The nested DialogQueue holds pending entries, each
 * either a dialog with options or a callback run against the controller, and BuildQueue creates it
 * on first use. The loading indicator shares the root object, so the root is deactivated only when
 * neither a dialog nor the indicator is showing.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;

public class GDPRDialogController : MonoBehaviour
{
    /// <summary>
    /// None means no dialog is current; every other value maps to one serialized dialog object in
    /// GetGameObject.
    /// </summary>
    public enum DialogType
    {
        None,
        Notice,
        Consent,
        PrivacySettings,
        ShowMyData,
        Confirmation,
        Success,
        DeleteMyData,
        DeleteMyDataConfirmation,
        DeletedData,
        Error
    }

    /// <summary>
    /// Assigned through SetClientService, which rejects null; the internal setter also lets code in
    /// the same assembly assign it directly.
    /// </summary>
    public GDPRClientService ClientService { get; internal set; }
    public DialogType CurrentDialogType => currentDialogType;

    [SerializeField] private GameObject overlay;
    [SerializeField] private GameObject loadingIndicator;
    [SerializeField] private GameObject noticeDialog;
    [SerializeField] private GameObject consentDialog;
    [SerializeField] private GameObject privacySettingsDialog;
    [SerializeField] private GameObject showMyDataDialog;
    [SerializeField] private GameObject confirmationDialog;
    [SerializeField] private GameObject successDialog;
    [SerializeField] private GameObject deleteMyDataDialog;
    [SerializeField] private GameObject deleteMyDataConfirmationDialog;
    [SerializeField] private GameObject deletedDataDialog;
    [SerializeField] private GameObject errorDialog;

    /// <summary>
    /// currentDialog and currentDialogType are set and cleared together, so a type of None means no
    /// dialog object is held.
    /// </summary>
    private GameObject currentDialog = null;
    private DialogType currentDialogType = DialogType.None;
    /// <summary>
    /// Stays null until BuildQueue runs, and Dequeue treats null as an empty queue.
    /// </summary>
    private DialogQueue queue = null;

    /// <summary>
    /// The current dialog's options and onLoad are kept so PutCurrentIntoQueue and
    /// PromoteCurrentIntoQueue can queue it again with the same arguments; hiding does not clear
    /// them.
    /// </summary>
    private Dictionary<DialogOptions, object> currentDialogOptions;
    private Action currentDialogOnLoad;

    public event Action OnQueueCompleted;
    public event Action<bool> OnTermOfServiceResult;
    public event Action<bool> OnConsentResult;
    public event Action<bool, ConsentStatus> OnConsentResultWithImmediateSync;
    public event Action<string> OnShowMyData;
    public event Action<string, string> OnConfirmation;
    public event Action<string> OnRequestCode;
    public event Action<string> OnRequestNewCode;
    public event Action OnShowMyDataRequest;
    public event Action<bool> OnDeleteDataConfirmedRequest;
    public event Action<bool> OnDeleteDataRequest;
    public event Action OnDeletedDataResult;
    public event Action<DialogType> OnShow;
    public event Action<DialogType, bool> OnHide;
    public event Action<DialogType> OnTermsOfServiceOpenRequest;
    public event Action<DialogType> OnPrivacyPolicyOpenRequest;
    public event Action<DialogType> OnGramPrivacyPolicyOpenRequest;
    public event Action<DialogType> OnLegalAdsOpenRequest;

    /// <summary>
    /// Gives each dialog's IGDPRControllerAware component a reference to this controller before any
    /// dialog is shown. None is skipped because GetGameObject returns null for it, and every
    /// serialized dialog field has to be assigned or GetComponent fails on the missing object.
    /// </summary>
    void Awake()
    {
        foreach(DialogType dialogType in Enum.GetValues(typeof(DialogType)))
        {
            if(dialogType == DialogType.None)
                continue;

            GameObject obj = GetGameObject(dialogType);
            obj.GetComponent<IGDPRControllerAware>()?.SetGDPRDialogController(this);
        }
    }

    public void SetClientService(GDPRClientService clientService)
    {
        if(clientService == null)
            throw new ArgumentNullException("clientService");

        this.ClientService = clientService;
    }

    /// <summary>
    /// The root is activated too, so the indicator is visible even when no dialog is open.
    /// </summary>
    public void ShowLoading()
    {
        gameObject.SetActive(true);
        loadingIndicator.SetActive(true);
    }

    /// <summary>
    /// The root stays active while a dialog is current, so hiding the indicator never hides an open
    /// dialog.
    /// </summary>
    public void HideLoading()
    {
        loadingIndicator.SetActive(false);
        if(currentDialog == null)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Asking again for the dialog that is already current does nothing, and the new options and
    /// onLoad are dropped. Any other open dialog is only deactivated here, without RequestHide,
    /// OnHide or Dequeue.
    /// </summary>
    public void ShowDialog(DialogType dialogType, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
    {
        if(currentDialogType == dialogType)
            return;

        if(currentDialog != null)
        {
            currentDialog.SetActive(false);
            currentDialog = null;
            currentDialogType = DialogType.None;
        }

        currentDialog = GetGameObject(dialogType);
        currentDialogType = dialogType;
        currentDialogOptions = options;
        currentDialogOnLoad = onLoad;

        // If RequestShow returns false, the dialog is still recorded as current, but the root is
        // not activated and neither onLoad nor OnShow runs.
        if(currentDialog != null)
        {
            IGDPRControllerAware controllerAware = currentDialog.GetComponent<IGDPRControllerAware>();
            if(controllerAware.RequestShow(options))
            {
                gameObject.SetActive(true);
                onLoad?.Invoke();
                if(OnShow != null)
                    OnShow(controllerAware.GetDialogType());
            }
        }

        // Terms of service acceptance received
        if(dialogType == DialogType.Notice && OnTermOfServiceResult != null)
            OnTermOfServiceResult(true);
    }

    /// <summary>
    /// closeAction is passed to OnHide listeners as is. If RequestHide returns false, nothing
    /// changes and the queue does not advance.
    /// </summary>
    public void HideDialog(bool closeAction = false)
    {
        if(currentDialogType == DialogType.None)
            return;

        IGDPRControllerAware controllerAware = currentDialog.GetComponent<IGDPRControllerAware>();
        if(controllerAware.RequestHide())
        {
            if(OnHide != null)
                OnHide(controllerAware.GetDialogType(), closeAction);

            // The root stays active while the loading indicator is up.
            if(!loadingIndicator.activeSelf)
                gameObject.SetActive(false);

            currentDialog = null;
            currentDialogType = DialogType.None;

            // Runs last, after the current fields are cleared, so ShowDialog for the next entry
            // does not see the hidden dialog as current and OnHide listeners run before it
            // appears.
            Dequeue();
        }
    }

    /// <summary>
    /// Appends the current dialog to the end of the queue with its stored options and onLoad;
    /// PromoteCurrentIntoQueue below puts it at the front instead.
    /// </summary>
    public void PutCurrentIntoQueue()
    {
        BuildQueue().Add(currentDialogType, currentDialogOptions, currentDialogOnLoad);
    }

    public void PromoteCurrentIntoQueue()
    {
        BuildQueue().Promote(currentDialogType, currentDialogOptions, currentDialogOnLoad);
    }

    /// <summary>
    /// Each HideDialogWith method raises its result event before hiding, so handlers run while the
    /// dialog is still current and before the next queued dialog shows. A handler that calls
    /// ShowDialog with another type makes that new dialog the one HideDialog then hides.
    /// </summary>
    public void HideDialogWithTermsOfServiceResult(bool accepted)
    {
        OnTermOfServiceResult?.Invoke(accepted);

        HideDialog(false);
    }

    public void HideDialogWithConsentResult(bool allowed)
    {
        OnConsentResult?.Invoke(allowed);

        HideDialog(false);
    }

    public void HideDialogWithConsentResultWithImmediateSync(bool changed, ConsentStatus status)
    {
        OnConsentResultWithImmediateSync?.Invoke(changed, status);

        HideDialog(false);
    }

    public void HideDialogWithShowMyDataResult(string email)
    {
        OnShowMyData?.Invoke(email);

        HideDialog(false);
    }

    public void HideDialogWithConfirmationResult(string email, string code)
    {
        OnConfirmation?.Invoke(email, code);

        HideDialog(false);
    }

    public void HideDialogWithNewCodeRequest(string email)
    {
        OnRequestNewCode?.Invoke(email);

        HideDialog(false);
    }

    public void HideDialogWithEnterCodeRequest(string email)
    {
        OnRequestCode?.Invoke(email);

        HideDialog(false);
    }

    public void HideDialogWithShowMyDataRequest()
    {
        OnShowMyDataRequest?.Invoke();

        HideDialog(false);
    }

    public void HideDialogWithDeleteMyDataResult(bool confirmed)
    {
        OnDeleteDataConfirmedRequest?.Invoke(confirmed);

        HideDialog(false);
    }

    public void HideDialogWithDeleteMyDataRequestResult(bool confirmed)
    {
        OnDeleteDataRequest?.Invoke(confirmed);

        HideDialog(false);
    }

    public void HideDialogWithDeletedDataResult()
    {
        OnDeletedDataResult?.Invoke();

        HideDialog(false);
    }

    /// <summary>
    /// Returns the same queue on every call, so entries added through the chained Add and Promote
    /// calls stay until Dequeue takes them.
    /// </summary>
    public DialogQueue BuildQueue()
    {
        if(queue == null)
            queue = new DialogQueue(this);

        return queue;
    }

    /// <summary>
    /// Returns None without raising OnQueueCompleted when no queue was ever built. OnQueueCompleted
    /// is raised only when DequeueAndShow finds nothing left.
    /// </summary>
    public DialogType Dequeue()
    {
        if(queue == null)
            return DialogType.None;

        DialogType res = queue.DequeueAndShow();
        if(res == DialogType.None && OnQueueCompleted != null)
            OnQueueCompleted();

        return res;
    }

    /// <summary>
    /// Each Handle method forwards the requesting dialog's type so listeners know which dialog
    /// asked for the document.
    /// </summary>
    public void HandleTermsOfServiceOpenRequest(DialogType dialogType)
    {
        if(OnTermsOfServiceOpenRequest != null)
            OnTermsOfServiceOpenRequest(dialogType);
    }

    public void HandlePrivacyPolicyOpenRequest(DialogType dialogType)
    {
        if(OnPrivacyPolicyOpenRequest != null)
            OnPrivacyPolicyOpenRequest(dialogType);
    }

    public void HandleGramPrivacyPolicyOpenRequest(DialogType dialogType)
    {
        if(OnGramPrivacyPolicyOpenRequest != null)
            OnGramPrivacyPolicyOpenRequest(dialogType);
    }

    public void HandleLegalAdsOpenRequest(DialogType dialogType)
    {
        if(OnLegalAdsOpenRequest != null)
            OnLegalAdsOpenRequest(dialogType);
    }

    /// <summary>
    /// Returns null for None or any value with no case below.
    /// </summary>
    public GameObject GetGameObject(DialogType dialogType)
    {
        GameObject dialogObject = null;
        switch(dialogType)
        {
            case DialogType.Notice:
                dialogObject = noticeDialog;
                break;

            case DialogType.Consent:
                dialogObject = consentDialog;
                break;

            case DialogType.PrivacySettings:
                dialogObject = privacySettingsDialog;
                break;

            case DialogType.ShowMyData:
                dialogObject = showMyDataDialog;
                break;

            case DialogType.Confirmation:
                dialogObject = confirmationDialog;
                break;

            case DialogType.Success:
                dialogObject = successDialog;
                break;

            case DialogType.DeleteMyData:
                dialogObject = deleteMyDataDialog;
                break;

            case DialogType.DeleteMyDataConfirmation:
                dialogObject = deleteMyDataConfirmationDialog;
                break;

            case DialogType.DeletedData:
                dialogObject = deletedDataDialog;
                break;

            case DialogType.Error:
                dialogObject = errorDialog;
                break;
        }

        return dialogObject;
    }

    /// <summary>
    /// First-in first-out list of pending entries: Add appends and Promote inserts at index 0. For
    /// example, Add(Notice).Add(Consent).Promote(Error) shows Error, then Notice, then Consent as
    /// each dialog is hidden.
    /// </summary>
    public class DialogQueue
    {
        private GDPRDialogController dialogController;
        private List<QueueStack> stack = new List<QueueStack>();

        public DialogQueue(GDPRDialogController i_dialogController)
        {
            dialogController = i_dialogController;
        }

        public DialogQueue Add(DialogType type, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
        {
            stack.Add(new QueueStack(type, options, onLoad));
            return this;
        }

        public DialogQueue Add(DialogType type, Action<GDPRDialogController> callback)
        {
            stack.Add(new QueueStack(type, callback));
            return this;
        }

        public DialogQueue Promote(DialogType type, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
        {
            stack.Insert(0, new QueueStack(type, options, onLoad));
            return this;
        }

        public DialogQueue Promote(DialogType type, Action<GDPRDialogController> callback)
        {
            stack.Insert(0, new QueueStack(type, callback));
            return this;
        }

        /// <summary>
        /// The entry is removed before Show runs, so a callback or dialog that hides at once and
        /// re-enters Dequeue moves on to the next entry instead of running the same one again.
        /// </summary>
        public DialogType DequeueAndShow()
        {
            if(stack.Count == 0)
                return DialogType.None;

            QueueStack current = stack[0];
            stack.RemoveAt(0);

            current.Show(dialogController);
            return current.DialogType;
        }
    }

    /// <summary>
    /// One queue entry: either a callback or a dialog type with its options and onLoad, depending
    /// on which constructor was used.
    /// </summary>
    private class QueueStack
    {
        private GDPRDialogController dialogController;
        private DialogType type;
        private Dictionary<DialogOptions, object> options;
        private Action<GDPRDialogController> callback;
        private Action onLoad;

        public DialogType DialogType
        {
            get { return type; }
        }

        public QueueStack(DialogType i_type, Dictionary<DialogOptions, object> i_options = null, Action i_onLoad = null)
        {
            type = i_type;
            options = i_options;
            onLoad = i_onLoad;
        }

        public QueueStack(DialogType i_type, Action<GDPRDialogController> i_callback)
        {
            type = i_type;
            callback = i_callback;
        }

        /// <summary>
        /// A callback takes precedence, and ShowDialog is not called for it, so what appears is up
        /// to the callback.
        /// </summary>
        public void Show(GDPRDialogController i_dialogController)
        {
            if(callback != null)
            {
                callback(i_dialogController);
                return;
            }
            
            i_dialogController.ShowDialog(type, options, onLoad);
        }
    }
}
