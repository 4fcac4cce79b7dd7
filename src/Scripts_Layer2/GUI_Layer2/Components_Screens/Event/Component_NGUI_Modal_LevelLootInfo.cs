/*
 * Each time it is enabled, writes the current level reward count into the count label and into the
 * body text's {0} placeholder. Event_Close hides the dialog through the transitioner.
 */
using UnityEngine;


public class Component_NGUI_Modal_LevelLootInfo : MonoBehaviour
{
	public UILabel m_labelCount;
	public UILabel m_labelBody;
	public Component_NGUI_UITransition m_transitioner;
	
	// Use this for initialization
	void OnEnable()
	{
		string bodyText = I2.Loc.ScriptLocalization.Script.Dialog_LevelLootInfo_Body;
		m_labelCount.text = Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount.ToString();
		m_labelBody.text = bodyText.Replace("{0}", m_labelCount.text);
	}

	public void Event_Close()
	{
		m_transitioner.Hide();
	}
}
