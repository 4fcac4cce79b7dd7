/*
 * Shows the amount and cap of the inspector-chosen currency as text and as a fill fraction; for
 * example, 250 of 1000 reads 250 / 1,000 and sets the slider to 0.25.
 */
using UnityEngine;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalCurrencyInfo : MonoBehaviour, IModalDialog {

	public CurrencyID m_currencyType;

	public UILabel Label_CurrentAmount;
	public UISlider Slider_CurrencyBar;

    public void InitFromDefinition(ModalDialogDefinition definition) {
        int amount = Currencies.CurrencyAmounts[m_currencyType];
        int cap = Currencies.CurrencyCaps[m_currencyType];

        Label_CurrentAmount.text = string.Format("{0:n0} / {1:n0}", amount, cap);
        Slider_CurrencyBar.value = (float)amount / (float)cap;
	}

}
