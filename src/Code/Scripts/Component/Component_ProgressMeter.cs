using UnityEngine;

/// <summary>
/// An in-world progress meter attached over a drawn object: a slider showing the progress and, on meters
/// that have one, a speed-up button that hands its click to the owner.
/// </summary>
public class Component_ProgressMeter : MonoBehaviour
{
    public GameObject ProgressBar;
    public UISlider ProgressBarSlider;
    public Component_SpeedUpButton SpeedUpButton;

    private System.Action m_speedUpCallback;

    private void Awake()
    {
        if (ProgressBarSlider == null)
        {
            ProgressBarSlider = GetComponentInChildren<UISlider>(true);
        }
        if (ProgressBar == null)
        {
            ProgressBar = ProgressBarSlider != null ? ProgressBarSlider.gameObject : gameObject;
        }
        if (SpeedUpButton == null)
        {
            SpeedUpButton = GetComponentInChildren<Component_SpeedUpButton>(true);
        }
    }

    /// <summary>Wires the speed-up button, if the meter has one, to the callback.</summary>
    public bool TryInitSpeedUpButton(System.Action onSpeedUpClicked)
    {
        m_speedUpCallback = onSpeedUpClicked;
        if (SpeedUpButton == null)
        {
            return false;
        }
        SpeedUpButton.Init(this);
        return true;
    }

    public void SpeedUpButtonClicked()
    {
        if (m_speedUpCallback != null)
        {
            m_speedUpCallback();
        }
    }

    /// <summary>The speed-up was bought: the button goes away and the bar shows full.</summary>
    public void ActivateSpeedUp()
    {
        if (SpeedUpButton != null)
        {
            SpeedUpButton.gameObject.SetActive(false);
        }
        if (ProgressBarSlider != null)
        {
            ProgressBarSlider.value = 1f;
        }
    }

    public void DetachProgressBar()
    {
        m_speedUpCallback = null;
        Destroy(gameObject);
    }
}
