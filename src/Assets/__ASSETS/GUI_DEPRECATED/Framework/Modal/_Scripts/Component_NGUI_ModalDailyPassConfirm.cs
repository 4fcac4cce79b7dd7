/*
 * Confirms a daily gems subscription purchase. ShowForSubscription must run first: it stores the
 * pack and fills the body with the pack's gem count and day count before the transition shows.
 * Okay starts the store purchase for that stored pack and hides. Cancel logs a cancel funnel
 * event, tagged map or in_game by game state, and hides.
 */
using I2.Loc;
using UnityEngine;
using BrataRen.MergeDragons;

public class Component_NGUI_ModalDailyPassConfirm : MonoBehaviour {

    public UILabel BodyText;
    public Component_NGUI_UITransition m_transitioner;
    public Component_NGUI_DrawnObjectIcon m_giantGemIcon;

    PremiumCurrencyPackDefinition m_premiumPackDef;

    void Start() {
        if(!m_giantGemIcon.HasDrawnObject) {
            DrawnObject.CreateIcon_ForNGUI("Premium_1_Root",m_giantGemIcon,false);
        }
    }

    public void Event_OkayClicked() {
        GGAnalyticsHelper.SendUIEvent("DailyPassConfirm", "Okay");
        Billing.Instance.TryMakePurchase(m_premiumPackDef);

        m_transitioner.Hide();
    }

    public void Event_CancelClicked() {
        GGAnalyticsHelper.SendUIEvent("DailyPassConfirm", "Cancel");
        GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "cancel", m_premiumPackDef, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
        m_transitioner.Hide();
    }

    public void ShowForSubscription(PremiumCurrencyPackDefinition def) {
        SetInfo(def);
        m_transitioner.Show();
    }

    void SetInfo(PremiumCurrencyPackDefinition def) {
        m_premiumPackDef = def;
        string text = ScriptLocalization.Script.Dialog_DailyGems_Confirm_Body;
        // Plain placeholder replacement; for example, 50 gems over 30 days fill {0} and {1}.
        text = text.Replace("{0}", def.NumberOfGems.ToString());
        text = text.Replace("{1}", def.SubscriptionDays.ToString());
        BodyText.text = text;
    }
}
