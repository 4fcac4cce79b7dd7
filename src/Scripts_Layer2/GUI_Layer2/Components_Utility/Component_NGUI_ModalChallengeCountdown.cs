/*
 * Counts down 3, 2, 1 before a challenge, one step per second of frame time, and pauses while any
 * tutorial is showing. The widget's alpha is set to 1 on the first frame with no tutorial. At 0
 * the text switches to the localized start word, and the dialog then hides.
 */
using UnityEngine;

public class Component_NGUI_ModalChallengeCountdown : MonoBehaviour
{
	public UILabel CountdownText;

	
	private UIWidget m_widget;
    private bool m_madeVisible = false;

    private Timer m_timer = new Timer(1.0f);

    int m_count = 3;


    // Use this for initialization
    void Awake()
	{
		m_widget = GetComponent<UIWidget>();
	}

    void Start()
    {
        UpdateCountdownText();
    }

    void UpdateCountdownText()
    {
        if (m_count == 0)
        {
            CountdownText.text = I2.Loc.ScriptLocalization.Script.Challenge_Start_Go;
        }
        else
        {
            CountdownText.text = string.Format("{0}!", m_count);
        }
    }

	// Update is called once per frame
	void Update ()
	{
		if (TomeTip.AnyTutorialShowing())
		{
            return;
		}

        if (m_madeVisible == false)
        {
            m_widget.alpha = 1.0f;
            m_madeVisible = true;
        }

        m_timer.Update(Time.deltaTime);
	    // After three timer completions, about three seconds of unpaused play, the count reaches
	    // 0.
	    if (m_timer.Done)
	    {
	        m_timer.Reset();
            m_count--;

            UpdateCountdownText();
        }

	    if (0 == m_count)
	    {
	        Hide();
	    }
	}

    void Hide()
    {
        var transitioner = GetComponent<Component_NGUI_UITransition>();
        if (transitioner != null)
        {
            transitioner.Hide();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
