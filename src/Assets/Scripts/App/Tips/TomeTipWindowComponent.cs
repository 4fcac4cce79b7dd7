using UnityEngine;
using I2.Loc;

/// <summary>
/// The tutorial window: shows a TomeTip's current page (header, text, speaker and focal object) and turns its
/// pages with the next and back buttons; the last page closes the window and finishes the tip.
/// </summary>
public class TomeTipWindowComponent : MonoBehaviour
{
	public Component_NGUI_UITransition m_transitioner;
	public UILabel m_headerLabel;
	public UILabel m_bodyLabel;
	public UILabel m_pageLabel;
	public GameObject m_nextButton;
	public GameObject m_backButton;
	public GameObject m_doneButton;
	public Component_NGUI_DrawnObjectIcon m_speakerIcon;
	public Component_NGUI_DrawnObjectIcon m_focalObjectIcon;

	private TomeTip m_tip;

	public bool IsShowing { get { return m_transitioner != null && m_transitioner.IsShowing; } }

	public void SetData(TomeTip tip)
	{
		m_tip = tip;
		Refresh();
	}

	void Refresh()
	{
		TomeTipStep step = m_tip.CurrentStep;
		string header = step.Header;
		if (header == string.Empty && m_tip.m_locKey_header != string.Empty)
		{
			header = ScriptLocalization.Get(m_tip.m_locKey_header);
		}
		m_headerLabel.text = header;
		m_bodyLabel.text = step.Text;

		if (m_pageLabel != null)
		{
			m_pageLabel.gameObject.SetActive(m_tip.HasMultiplePages);
			m_pageLabel.text = step.PageNumber + "/" + m_tip.NumPages;
		}
		if (m_nextButton != null) m_nextButton.SetActive(!m_tip.OnLastPage);
		if (m_doneButton != null) m_doneButton.SetActive(m_tip.OnLastPage);
		if (m_backButton != null) m_backButton.SetActive(step.PageNumber > 1);

		SetIcon(m_speakerIcon, step.HasSpeaker, step.SpeakerPrefab);
		SetIcon(m_focalObjectIcon, step.HasFocalObject, step.FocalObjectPrefab);
	}

	static void SetIcon(Component_NGUI_DrawnObjectIcon icon, bool show, string prefabName)
	{
		if (icon == null) return;
		icon.gameObject.SetActive(show);
		if (show && (icon.HasDrawnObject == false || icon.PrefabNameOfDrawnObject != prefabName))
		{
			DrawnObject.CreateIcon_ForNGUI(prefabName, icon, false, true);
		}
	}

	/// <summary>Next page, or on the last one: close the window and finish the tip.</summary>
	public void Event_NextPressed()
	{
		if (m_tip == null) return;
		m_tip.Advance();
		if (m_tip.DialogComplete)
		{
			m_transitioner.Hide();
			m_tip.TomeTipFinishedShowing();
		}
		else
		{
			Refresh();
		}
	}

	public void Event_BackPressed()
	{
		if (m_tip == null) return;
		m_tip.GoBackOnePage();
		Refresh();
	}
}
