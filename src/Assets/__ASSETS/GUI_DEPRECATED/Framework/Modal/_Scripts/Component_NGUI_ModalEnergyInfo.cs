/*
 * Energy info dialog that refreshes every frame. It shows the current energy and either a full
 * message or the countdown to the next point, and it enables Refill only while energy is below its
 * cap. Refill hides this dialog and opens the refill dialog.
 */
using I2.Loc;
using UnityEngine;
using BrataRen.MergeDragons;

public class Component_NGUI_ModalEnergyInfo : MonoBehaviour {
		
    public UILabel EnergyCount;
    public UILabel EnergyCountdown;
    public UIButton ButtonRefill;
    public Component_NGUI_UITransition m_transitioner;

    void Update() {
        UpdateState();
    }

    void UpdateState() {
        EnergyCount.text = Currencies.Energy.ToString();

        if(Currencies.IsFull(CurrencyID.Energy)) {
            EnergyCountdown.text = ScriptLocalization.Script.Dialog_Energy_Full;

            // The enabled state is written only when it changes, instead of on every frame.
            if(ButtonRefill.isEnabled) {
                ButtonRefill.isEnabled = false;
            }
        } else {
            EnergyCountdown.text = Currencies.s_nextEnergyTime.GetDisplayStringOfCountdown(false, 2);
            if(!ButtonRefill.isEnabled) {
                ButtonRefill.isEnabled = true;
            }
        }
    }

    public void Event_OkayClicked() {
        GGAnalyticsHelper.SendUIEvent("EnergyInfo", "Okay");
        m_transitioner.Hide();
    }

    public void Event_RefillClicked() {
        GGAnalyticsHelper.SendUIEvent("EnergyInfo", "Refill");
        m_transitioner.Hide();
        Currencies.ShowRefillEnergyDialog();
    }

    public void Event_Show() {
        m_transitioner.Show();
    }
}
