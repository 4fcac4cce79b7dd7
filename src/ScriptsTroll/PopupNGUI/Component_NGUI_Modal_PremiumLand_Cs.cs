/*
 * Shows one of three premium-land offers chosen by an id string. ShowForPremiumLandId fills in the
 * price, preview sprite, goal text and discount label for that id, remembers the id, and enables
 * purchasing only when the goal is complete. Event_PurchaseButtonPressed maps the remembered id to
 * the matching billing definition, starts the purchase and hides the panel.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_PremiumLand : MonoBehaviour 
{
    public UIButton PurchaseButton;
    public UILabel PriceText;
    public Component_NGUI_DrawnObjectIcon premiumLandIcon;
    public UISprite LandPreview;
    public UILabel PremiumLandDescription;
    public UILabel DiscountPercentageLabel;

    private string premiumLandId;

	public void Hide()
	{
	    gameObject.SetActive(false);
	}

	/// <summary>
	/// An unknown id logs an error and returns before the panel is activated, but premiumLandId has
	/// already been overwritten.
	/// </summary>
	public void ShowForPremiumLandId(string premiumLandId, bool isGoalComplete)
	{
        this.premiumLandId = premiumLandId;

	    int discountPercent = 0;
	    int goalCost = 0;

	    switch (premiumLandId)
	    {
	        case "premium_land":
	            PriceText.text = PremiumCurrencyPackDefinition.GetPremiumLandDefinition().LocalizedCost;
	            LandPreview.spriteName = "Premium Land 1";
	            goalCost = 33;
	            discountPercent = 58;
                break;
            case "premium_land_2":
                PremiumCurrencyPackDefinition premiumLand2Offer = PremiumCurrencyPackDefinition.GetPremiumLand2Definition();
                PriceText.text = premiumLand2Offer.LocalizedCost;
                LandPreview.spriteName = "Premium Land 2";
                goalCost = 17;
                // The second land's discount label depends on which offer variant
                // GetPremiumLand2Definition returns.
                discountPercent = premiumLand2Offer.UnityID == "premium_land_2c" ? 79 : 58;
                break;
	        case "premium_land_3":
	            PriceText.text = PremiumCurrencyPackDefinition.GetPremiumLand3Definition().LocalizedCost;
	            LandPreview.spriteName = "Premium_Land_3";
	            goalCost = 33;
	            discountPercent = 58;
	            break;
	        default:
	            Debug.LogError("Premium land Id unknown: " + premiumLandId);
	            return;
	    }

        gameObject.SetActive(true);

	    PurchaseButton.isEnabled = isGoalComplete;
        // goalCost is only formatted into the text. Example: "premium_land_2" with the goal
        // incomplete shows the locked text with 17 and a disabled purchase button.
        PremiumLandDescription.text = !isGoalComplete ? string.Format(ScriptLocalization.Script.PremiumLand_Description_Locked, goalCost) : string.Format(ScriptLocalization.Script.PremiumLand_Description, goalCost);
        // Builds a label such as "-58%".
        DiscountPercentageLabel.text = "-" + discountPercent + "%";
    }

    #region Unity3D Event Handling

    public void Event_HidePressed()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound[2]);
        Hide();
    }

    /// <summary>
    /// Ids are matched exactly as in ShowForPremiumLandId. An unmatched id starts no purchase but
    /// still hides the panel.
    /// </summary>
    public void Event_PurchaseButtonPressed()
    {
        if (premiumLandId == "premium_land")
        {
            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.GetPremiumLandDefinition());
        }
        else if (premiumLandId == "premium_land_2")
        {
            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.GetPremiumLand2Definition());
        }
        else if (premiumLandId == "premium_land_3")
        {
            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.GetPremiumLand3Definition());
        }

        Hide();
    }

    #endregion
}
