/*
 * Fades a UIWidget in and out with a small state machine that Update drives every frame. The
 * states run FullyHidden, optional delay in, TransitionIn, FullyVisible, optional delay out,
 * TransitionOut, then back to FullyHidden. Show and the Hide variants only move the state,
 * starting a phase or reversing one in progress, and Update applies the alpha from the timers.
 * Initialisation is lazy: the first Show or Hide finds the widget, zeroes its alpha and creates
 * the timers. When the fade out finishes, the GameObject is deactivated, so Show reactivates it.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using BrataRen.MergeDragons.GameTypes;

public class Component_NGUI_UITransition : MonoBehaviour
{
    public float m_transInSeconds = 0.05f;
    public float m_delayTransInBySeconds = 0.0f;
    
    public float m_transOutSeconds = 0.05f;
    public float m_delayTransOutBySeconds = 0.0f;

    /// <summary>
    /// When set, reaching FullyVisible immediately starts hiding, which gives a show-then-fade-out
    /// effect. It also silences the close sound.
    /// </summary>
    public bool m_triggerTransOutAfterTransIn = false;
    public YesNoUnsetID PlayPageSounds;

    /// <summary>
    /// The component starts hidden, so Update does nothing until Show or Hide has run Init. This
    /// keeps the null timers from being touched before they exist.
    /// </summary>
    private UIStateTransitionID m_state = UIStateTransitionID.FullyHidden;
    private Timer m_delayBeforeTransitionIn;
    private Timer m_delayBeforeTransitionOut;
    private Timer m_transitionInTime;
    private Timer m_transitionOutTime;

    private UIWidget UI_Container;
    private bool m_initialized = false;

    /// <summary>
    /// Sum of both fades and both delays. For example, the 0.05 defaults with no delays total 0.1
    /// seconds.
    /// </summary>
    public float TotalTransTime { get { return m_transInSeconds + m_delayTransInBySeconds + m_transOutSeconds + m_delayTransOutBySeconds; } }
    public float TotalTransInTime { get { return m_transInSeconds + m_delayTransInBySeconds; } }
    public float TotalTransOutTime { get { return m_transOutSeconds + m_delayTransOutBySeconds; } }
    public bool IsShowing { get { return m_state == UIStateTransitionID.TransitionIn || m_state == UIStateTransitionID.FullyVisible; } }

    /// <summary>
    /// Delay timers exist only when their delay is greater than zero, so null means the phase is
    /// skipped.
    /// </summary>
    private bool UseDelay_TransitionIn { get { return m_delayBeforeTransitionIn != null; } }
    private bool UseDelay_TransitionOut { get { return m_delayBeforeTransitionOut != null; } }

    private void Init()
    {
        UI_Container = GetComponent<UIWidget>();
        
        if(UI_Container == null)
        {
            GuiManager.ErrorMessage("Component_NGUI_Transition could not find a UI Widget on the object that it's attached to: " + gameObject);
            Destroy(this);
            return;
        }

        // Starting at zero alpha keeps the widget from flashing fully visible before the first
        // fade.
        UI_Container.alpha = 0.0f;

        m_initialized = true;

        m_transitionInTime = new Timer(m_transInSeconds);
        m_transitionOutTime = new Timer(m_transOutSeconds); 
            
        if(m_delayTransInBySeconds > 0) m_delayBeforeTransitionIn = new Timer(m_delayTransInBySeconds);
        if(m_delayTransOutBySeconds > 0) m_delayBeforeTransitionOut = new Timer(m_delayTransOutBySeconds);
    }

    private void Update()
    {
        if(m_state == UIStateTransitionID.FullyHidden) // Currently, we never update this state of the UI.
        {
        }
        else if(m_state == UIStateTransitionID.DelayBeforeTransitionIn)
        {
            // Delay before transition in
            m_delayBeforeTransitionIn.Update(Time.deltaTime);
            if(m_delayBeforeTransitionIn.Done == true)
            {
                m_state = UIStateTransitionID.TransitionIn;
                m_transitionInTime.Reset();
                return;
            }

            // Alpha stays the same during the delay before transitioning in
        }
        else if(m_state == UIStateTransitionID.TransitionIn)
        {
            // Transition in
            m_transitionInTime.Update(Time.deltaTime);
            if(m_transitionInTime.Done == true)
            {
                UI_Container.alpha = 1.0f;
                m_state = UIStateTransitionID.FullyVisible;
                return;
            }
            
            // Alpha follows the elapsed fraction, so halfway through the fade in gives 0.5.
            UI_Container.alpha = m_transitionInTime.PercentElapsed;
        }
        else if(m_state == UIStateTransitionID.FullyVisible)
        {
            if(m_triggerTransOutAfterTransIn == true)
            {
                // Auto-hide calls the normal Hide, so any fade-out delay and the PlayPageSounds
                // setting still apply.
                Hide();
                return;
            }
        }
        else if(m_state == UIStateTransitionID.DelayBeforeTransitionOut)
        {
            // Delay before transition out
            m_delayBeforeTransitionOut.Update(Time.deltaTime);
            if(m_delayBeforeTransitionOut.Done == true)
            {
                m_state = UIStateTransitionID.TransitionOut;
                m_transitionOutTime.Reset();
                return;
            }
            
            // Alpha stays the same during the delay before transitioning out
        }
        else if(m_state == UIStateTransitionID.TransitionOut)
        {
            // Transition out
            m_transitionOutTime.Update(Time.deltaTime);
            if(m_transitionOutTime.Done == true)
            {
                UI_Container.alpha = 0.0f;
                m_state = UIStateTransitionID.FullyHidden;
                // Deactivating at the end is why Show must reactivate the GameObject.
                UI_Container.gameObject.SetActive(false);
                return;
            }
            
            // Alpha follows the remaining fraction, falling from 1 to 0.
            UI_Container.alpha = m_transitionOutTime.PercentLeft;
        }
    }

    public void Show()
    {
        if(this.PlayPageSounds == YesNoUnsetID.No)
            Show(false);
        else
            Show(true);
    }

    public void Show(bool playOpenPageSound)
    {
        if(m_initialized == false) Init();


        if(UI_Container.gameObject.activeSelf == false)
            UI_Container.gameObject.SetActive(true);

        if(m_state == UIStateTransitionID.DelayBeforeTransitionOut)
        {
            // Cancelling during the delay before the fade out returns straight to visible, because
            // alpha has not changed yet.
            m_state = UIStateTransitionID.FullyVisible;
        }
        else if(m_state == UIStateTransitionID.TransitionOut)
        {
            m_state = UIStateTransitionID.TransitionIn;
            
            // Reversing a fade out in progress carries the out timer's progress into the in timer
            // instead of restarting from zero.
            m_transitionInTime.ResetToPercent(m_transitionOutTime.PercentElapsed);
        }
        else if(m_state == UIStateTransitionID.FullyHidden)
        {
            if(UseDelay_TransitionIn == true)
            {
                m_state = UIStateTransitionID.DelayBeforeTransitionIn;
                m_delayBeforeTransitionIn.Reset();
            }
            else
            {
                m_state = UIStateTransitionID.TransitionIn;
                m_transitionInTime.Reset();
            }

            // The open sound plays only when starting from fully hidden, not when reversing a fade
            // out.
            if(playOpenPageSound == true)
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
        }
    }

    public void Hide()
    {
        // An unset PlayPageSounds counts as yes here, whereas HideImmediate plays its sound only
        // on an explicit Yes.
        if(this.PlayPageSounds == YesNoUnsetID.No)
            HideWithParams(false);
        else
            HideWithParams(true);
    }

    public void HideWithParams(bool playCloseSound = true)
    {
        this.HideWithParamsEx(playCloseSound, false);
    }

    /// <summary>
    /// Hide and skip the delay before transitioning out.
    /// </summary>
    public void HideImmediate()
    {
        bool playSkipSound = this.PlayPageSounds == YesNoUnsetID.Yes;
        this.HideWithParamsEx(playSkipSound, true);
    }

    public void HideWithParamsEx(bool playCloseSound, bool skipAutoTransDelay = true)
    {
        if(m_initialized == false) Init();

        if(m_state == UIStateTransitionID.DelayBeforeTransitionIn)
        {
            // The fade in never started, so alpha is still zero and the state can drop straight to
            // hidden. The GameObject stays active.
            m_state = UIStateTransitionID.FullyHidden;
        }
        else if(m_state == UIStateTransitionID.TransitionIn)
        {
            m_state = UIStateTransitionID.TransitionOut;

            // Reversing a fade in part way carries its progress into the out timer.
            m_transitionOutTime.ResetToPercent(m_transitionInTime.PercentElapsed);
        }
        else if(m_state == UIStateTransitionID.FullyVisible)
        {
            if(UseDelay_TransitionOut == true && skipAutoTransDelay == false)
            {
                m_state = UIStateTransitionID.DelayBeforeTransitionOut;
                m_delayBeforeTransitionOut.Reset();
            }
            else
            {
                m_state = UIStateTransitionID.TransitionOut;
                m_transitionOutTime.Reset();
            }

            if(playCloseSound == true && m_triggerTransOutAfterTransIn == false)
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound[2], 1.0f);
        }
        else if(m_state == UIStateTransitionID.DelayBeforeTransitionOut)
        {
            // Without skipping, a hide requested during the delay before the fade out leaves the
            // delay running.
            if(skipAutoTransDelay == true)
            {
                m_delayBeforeTransitionOut.Reset();
                m_state = UIStateTransitionID.TransitionOut;
            }
        }
    }
}
