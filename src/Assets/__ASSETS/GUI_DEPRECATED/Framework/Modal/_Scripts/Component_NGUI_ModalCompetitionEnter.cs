/*
 * Holds inspector references for a lives and booster entry dialog: heart count and refill timer
 * labels, life purchase options, booster descriptions, single and bundle items, purchase buttons
 * and quantity labels. Its only behavior is the error it logs when the object wakes, and no field
 * is read or written here.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;

public class Component_NGUI_ModalCompetitionEnter : MonoBehaviour {
    public UILabel NumHeartsLeftLabel;
    public UILabel TimeUntilRefillLabel;
    public UILabel CostPerPlayLabel;
    public GameObject PositiveLivesUI;
    public GameObject PuchaseLivesOptions;
    public GameObject BoosterShop;
    public UILabel CostOfOneMoreLifeLabel;
    public UILabel CostOfRefillLabel;
    public GameObject HeartIcon;
    public GameObject LivesFull;

    public UILabel labelCostOfOne;
    public UILabel labelCostOfBundle;

    public GameObject descriptionShovel;
    public GameObject descriptionBomb;
    public GameObject descriptionSwapper;

    public GameObject shovelOne;
    public GameObject shovelBundle;
    public GameObject bombOne;
    public GameObject bombBundle;
    public GameObject swapperOne;
    public GameObject swapperBundle;

    public GameObject purchaseButtonShovel;
    public GameObject purchaseButtonBomb;
    public GameObject purchaseButtonSwapper;

    public UILabel quantityShovel;
    public UILabel quantityBomb;
    public UILabel quantitySwapper;

    public GameObject purchaseLivesButton;

    GGBoosterType boosterSelected;

    public Component_NGUI_UITransition m_transitioner;
    public GameObject DiscountRosette;
    public UILabel FullRefillLabel;
    public Component_LifeAppointment appointment;

    /// <summary>
    /// Awake runs when the object is first instantiated or activated, so the error appears each
    /// time this dialog is created.
    /// </summary>
    private void Awake()
    {
        Debug.LogError("Competition events are deprecated!");
    }
}
