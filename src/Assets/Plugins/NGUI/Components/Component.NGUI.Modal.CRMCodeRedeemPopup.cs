/*
 * Runs a promo-code popup: the player types a code, it is checked locally, and then it is sent to
 * the CRM service found through ServiceLocator. Show resets the controls. OnClick_OKButton locks
 * the input and swaps OK for Close, then sets the status label at once for a malformed code or
 * later from the service's callbacks.
 */
using System.Text.RegularExpressions;
using BrataRen.Framework;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
public class Modal_CRMCodeRedeemPopup : MonoBehaviour
{
	public UIInput CodeInputField;
	public UILabel StatusLabel;
	public UIButton OKButton;
	public UIButton CloseButton;
	public Component_NGUI_UITransition m_transitioner;
	
	/// <summary>
	/// Every control is reset here, so reopening the popup doesn't keep the last code, the status
	/// text or a disabled OK button.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);
		CodeInputField.value = string.Empty;
		StatusLabel.gameObject.SetActive(false);
		OKButton.enabled = true;
		OKButton.gameObject.SetActive(true);
		CloseButton.gameObject.SetActive(false);
		CodeInputField.enabled = true;

		m_transitioner.Show();
	}

	public void OnClick_OKButton()
	{
		// The input and OK are disabled before validation, so a code can't be submitted twice;
		// after this, Close is the only control left, even on a format failure.
		OKButton.enabled = false;
		OKButton.gameObject.SetActive(false);
		CloseButton.gameObject.SetActive(true);
		CodeInputField.enabled = false;

		string verificationCode = CodeInputField.value;

		// The code must be exactly eight ASCII letters or digits: "AB12CD34" passes, while
		// "AB12-D34" or a seven-character code fails and shows the failure text.
		if (string.IsNullOrEmpty(verificationCode) || verificationCode.Length != 8 || !Regex.IsMatch(verificationCode, "^[a-zA-Z0-9]+$"))
		{
			StatusLabel.text = ScriptLocalization.Script.Dialog_Purchase_Fail_Title;
			StatusLabel.gameObject.SetActive(true);
			return;
		}

		// By argument order, the first callback writes the success text and the second writes the
		// failure text.
		ServiceLocator.Instance.GetService<ICRMService>().RedeemPromoCode(verificationCode, delegate()
		{
			StatusLabel.text = ScriptLocalization.Script.SuccessExclamation;
			StatusLabel.gameObject.SetActive(true);
		}, 
			delegate()
		{
			StatusLabel.text = ScriptLocalization.Script.Dialog_Purchase_Fail_Title;
			StatusLabel.gameObject.SetActive(true);
		});
	}

	public void OnClick_CloseButton()
	{
		Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> OnClick_CloseButton");
		m_transitioner.Hide();
	}
}
}
