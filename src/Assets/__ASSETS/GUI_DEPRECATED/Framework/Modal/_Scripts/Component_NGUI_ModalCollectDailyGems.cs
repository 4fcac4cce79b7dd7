/*
 * Shows the daily gem pass status: days collected, missed and left, and the gems granted per day.
 * Show fills the labels from DailyPass.Instance, plays the transition and bursts particles over
 * the UI. Okay sends an analytics event and hides. Start draws the gem icon only when none is
 * present yet.
 */
using I2.Loc;
using UnityEngine;
using BrataRen.MergeDragons;

public class Component_NGUI_ModalCollectDailyGems : MonoBehaviour {

    /// <summary>
    /// Static, so the label's original template text is captured once and shared by every instance.
    /// </summary>
    private static string s_cachedPlusGemsText = string.Empty;

    public UILabel BodyText;
    public UILabel Label_PlusGems;
    public GameObject Label_ComeBackTomorrow;
    public GameObject Label_CollectionComplete;
    public Component_NGUI_UITransition m_transitioner;
    public Component_NGUI_DrawnObjectIcon m_giantGemIcon;
    public UIWidget m_burstParticlesInFrontOfThis;

    void Start() {
        if(!m_giantGemIcon.HasDrawnObject) {
            DrawnObject.CreateIcon_ForNGUI("Premium_1_Root",m_giantGemIcon,false);
        }
    }

    public void Event_OkayClicked() {
        GGAnalyticsHelper.SendUIEvent("CollectDaily", "Okay");

        m_transitioner.Hide();
    }

    public void Show() {
        SetInfo();
        m_transitioner.Show();
        Globals.CreateParticlesOverUI("ParticleRoot_GemPurchase", m_burstParticlesInFrontOfThis,m_burstParticlesInFrontOfThis.gameObject);
    }

    void SetInfo() {
        DailyPass pass = DailyPass.Instance;

        if(pass == null) {
            GuiManager.ErrorMessage("Trying to set info for a Daily Dragon Gems collect window, but DailyPass.Instance is null.");
            return;
        }

        string bodyTextTemplate = ScriptLocalization.Script.Dialog_CollectDailyGems_Body;

        // Captured before the label is first overwritten, so later calls replace from the template
        // rather than from old output. An empty label leaves the cache empty, and the label is
        // read again on the next call.
        if(s_cachedPlusGemsText == string.Empty) {
            s_cachedPlusGemsText = Label_PlusGems.text;
        }

        // Placeholders are filled by plain text substitution; for example, 3 collected, 1 missed
        // and 26 left fill {0}, {1} and {2}.
        string replacedText = bodyTextTemplate;
        replacedText = replacedText.Replace("{0}", pass.DaysCollected.ToString());
        replacedText = replacedText.Replace("{1}", pass.DaysMissed.ToString());
        replacedText = replacedText.Replace("{2}", pass.DaysLeftToCollect.ToString());
        BodyText.text = replacedText;

        replacedText = s_cachedPlusGemsText;
        replacedText = replacedText.Replace("{0}", pass.GemsPerDay.ToString());
        Label_PlusGems.text = replacedText;

        // Zero or negative days left counts as complete, and exactly one of the two labels is
        // shown.
        Label_CollectionComplete.SetActive(pass.DaysLeftToCollect <= 0);
        Label_ComeBackTomorrow.SetActive(pass.DaysLeftToCollect > 0);

    }
}
