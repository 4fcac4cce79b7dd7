/*
 * Drives a dialog that collects an email address and passes it to a GDPRDialogController, either
 * as a submitted result or with a request to enter a code. It localizes its texts through
 * Translator and wires its three buttons in Awake. The controller given through
 * SetGDPRDialogController must be set before any button is pressed. RequestShow and RequestHide
 * just toggle the GameObject, and Update hides the error line as soon as the typed text changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;
using BrataRen.Framework.Services.DataPolicy.UI;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy.UI{
	/// <summary>
	/// Dialog controller for the show my data dialog
	/// </summary>
	public class ShowMyDataDialog : MonoBehaviour, IGDPRControllerAware {
		[SerializeField]
		private TextMeshProUGUI showMyDataTitle;
		[SerializeField]
		private TextMeshProUGUI showMyDataBody;
		[SerializeField]
		private TextMeshProUGUI emailTitle;
		[SerializeField]
		private InputField emailInputField;
		[SerializeField]
		private Button enterCodeButton;
		[SerializeField]
		private Button submitButton;
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Text errorMessage;

		private GDPRDialogController dialogController;

		private string currentText = string.Empty;

		// Mono Behaviour

		void Awake(){
			// Texts are set before the listeners are added; Retranslate can also be called again
			// later to refresh them.
			Retranslate();
			enterCodeButton.onClick.AddListener (OnEnterCode);
			submitButton.onClick.AddListener (OnSubmit);
			closeButton.onClick.AddListener (OnClose);
		}

		void Update(){
			// Comparing against currentText detects any edit, so an error shown for one entry
			// disappears once the player starts changing it.
			if (this.currentText != emailInputField.text) {
				currentText = emailInputField.text;
				if (errorMessage.gameObject.activeSelf) {
					errorMessage.gameObject.SetActive (false);
				}
			}
		}

		// IPrivacyPolicyDialogEx Implementation
		public void Retranslate(){
			if (Translator.Instance.NeedsCustomFont) {
				TextMeshProFont font = Translator.Instance.GetCustomFontAsset ();
				showMyDataTitle.font = font;
				showMyDataBody.font = font;
				emailTitle.font = font;
			}
			showMyDataTitle.text = Translator.Instance.GetPhrase ("ShowMyData_Title");
			showMyDataBody.text = Translator.Instance.GetPhrase ("ShowMyData_Body");
			emailTitle.text = Translator.Instance.GetPhrase ("ShowMyData_EmailTitle");
			enterCodeButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase ("ShowMyData_EnterCode");
			submitButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase ("ShowMyData_Submit");
			errorMessage.text = Translator.Instance.GetPhrase ("ShowMyData_EmailMessage");
		}

		// GDRPControllerAware setter implementation
		public void SetGDPRDialogController (GDPRDialogController i_dialogController)
		{
			this.dialogController = i_dialogController;
		}

		public GDPRDialogController GetGDPRDialogController()
		{
			return this.dialogController;
		}

		// IDialog


		public bool RequestShow (Dictionary<DialogOptions, object> options = null)
		{
			// The field is cleared on every show, and the error line is shown only when the
			// SHOW_ENTER_EMAIL_ERROR option is present and true.
			this.emailInputField.text = string.Empty;
			if (options != null && options.ContainsKey (DialogOptions.SHOW_ENTER_EMAIL_ERROR) && (bool)options [DialogOptions.SHOW_ENTER_EMAIL_ERROR]) {
				this.errorMessage.gameObject.SetActive (true);
			} else {
				this.errorMessage.gameObject.SetActive (false);
			}
			this.gameObject.SetActive (true);
			return true;
		}


		public bool RequestHide ()
		{
			this.gameObject.SetActive (false);
			return true;
		}


		public GDPRDialogController.DialogType GetDialogType ()
		{
			return GDPRDialogController.DialogType.ShowMyData;
		}

		// Private methods
		private bool isValidEmail(string email){
			if (string.IsNullOrEmpty (email)) {
				return false;
			}

			Regex emailRegex = new Regex (@"^([\w-\.]+@([\w-]+\.)+[\w-]{2,4})?$");
			if (!emailRegex.IsMatch (email)) {
				return false;
			}
			return true;
		}

		private void OnEnterCode(){
			string email = this.emailInputField.text;
			// Unlike submit, an invalid or empty address does not block here; the controller
			// receives null instead.
			if (!this.isValidEmail (email)) {
				email = null;
			}
			dialogController.HideDialogWithEnterCodeRequest(email);
		}

		private void OnSubmit(){
			string email = this.emailInputField.text;
			if (!this.isValidEmail (email)) {
				this.errorMessage.gameObject.SetActive (true);
				return;
			} 
			dialogController.HideDialogWithShowMyDataResult(email);
		}

		private void OnClose(){
			dialogController.HideDialog (true);
		}
	}
}
