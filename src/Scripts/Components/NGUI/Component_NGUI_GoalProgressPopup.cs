/*
 * Pops up a goal-progress message with a count, showing either the complete text or the
 * in-progress text, and does nothing once the current level is complete.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;

public class Component_NGUI_GoalProgressPopup : MonoBehaviour
{
    public UILabel m_progressText;
    public UILabel m_completeText;
    public UILabel m_labelCount;

    private Component_NGUI_UITransition m_transitioner;

    private void Start()
    {
        m_transitioner = GetComponent<Component_NGUI_UITransition>();
    }

    public void Show(string countText, bool isComplete)
    {
        if (Game.Instance.CurrentLevel.State == LevelStateID.Complete)
        {
            return;
        }

        if (isComplete)
        {
            m_completeText.gameObject.SetActive(true);
            m_progressText.gameObject.SetActive(false);
        }
        else
        {
            m_progressText.gameObject.SetActive(true);
            m_completeText.gameObject.SetActive(false);
        }

        // A trailing space is appended after the count text.
        m_labelCount.text = countText + " ";

        // m_transitioner is fetched in Start, so Show must not be called before Start has run.
        m_transitioner.Show();
    }
}
