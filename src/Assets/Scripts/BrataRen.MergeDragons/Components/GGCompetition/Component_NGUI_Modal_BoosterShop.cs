/*
 * Sells one kind of booster (shovel, bomb or swapper) for premium currency, either as a single
 * item or as a bundle of five. Show records the chosen booster kind, switches on only that kind's
 * headers, descriptions and item visuals, fills both price labels from the Currencies constants
 * and plays the in transition. The two purchase handlers read the stored kind to pick the price
 * and the booster currency, then pass a quantity to PurchaseAndCreditBooster. That method checks
 * and charges premium currency, reports the spend, plays a sound, credits the boosters and hides
 * the popup. Show must run before either purchase handler, because the handlers rely on the kind
 * it stores.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Components.GGCompetition
{ 
    public class Component_NGUI_Modal_BoosterShop : MonoBehaviour
    {
        public GameObject headerShovel;
        public GameObject headerBomb;
        public GameObject headerSwapper;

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

        public Component_NGUI_UITransition m_transitioner;


        /// <summary>
        /// Holds the kind between Show and a purchase click; until Show runs it keeps the enum's
        /// default value.
        /// </summary>
        private global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType GGBoosterType;

        public void Show(global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType GGBoosterType)
        {
            this.GGBoosterType = GGBoosterType;

            // Each of the twelve visuals is on only when it matches the given kind and off
            // otherwise, so reusing the modal for another kind does not leave the previous kind's
            // items showing.
            shovelOne.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.ShovelSelected);
            shovelBundle.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.ShovelSelected);
            descriptionShovel.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.ShovelSelected);

            bombOne.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.BombSelected);
            bombBundle.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.BombSelected);
            descriptionBomb.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.BombSelected);

            swapperOne.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.SwapperSelected);
            swapperBundle.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.SwapperSelected);
            descriptionSwapper.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.SwapperSelected);

            headerShovel.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.ShovelSelected);
            headerBomb.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.BombSelected);
            headerSwapper.SetActive(GGBoosterType == global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.SwapperSelected);

            // Concatenating with string.Empty turns each integer cost into text. A kind outside
            // these three cases leaves both labels with their previous text.
            switch (GGBoosterType)
            {
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.ShovelSelected:
                    {                        
                        labelCostOfOne.text = string.Empty + Currencies.k_PremiumCostShovel;
                        labelCostOfBundle.text = string.Empty + Currencies.k_PremiumCostBundleShovel;
                        break;
                    }
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.BombSelected:
                    {
                        labelCostOfOne.text = string.Empty + Currencies.k_PremiumCostBomb;
                        labelCostOfBundle.text = string.Empty + Currencies.k_PremiumCostBundleBomb;
                        break;
                    }
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.SwapperSelected:
                    {
                        labelCostOfOne.text = string.Empty + Currencies.k_PremiumCostSwapper;
                        labelCostOfBundle.text = string.Empty + Currencies.k_PremiumCostBundleSwapper;
                        break;
                    }
            }    

            m_transitioner.Show();
        }

        public void ClosePopup()
        {
            m_transitioner.Hide();
        }

        public void OnPurchaseSingleClicked()
        {
            // The defaults of 5 and the shovel currency stay in effect only when the stored kind
            // matches none of the three cases.
            int cost = 5;
            CurrencyID currencyId = CurrencyID.Booster_Shovel;
            switch (GGBoosterType)
            {
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.ShovelSelected:
                    {
                        cost = Currencies.k_PremiumCostShovel;
                        currencyId = CurrencyID.Booster_Shovel;
                        break;
                    }
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.BombSelected:
                    {
                        cost = Currencies.k_PremiumCostBomb;
                        currencyId = CurrencyID.Booster_Bomb;
                        break;
                    }
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.SwapperSelected:
                    {
                        cost = Currencies.k_PremiumCostSwapper;
                        currencyId = CurrencyID.Booster_Swapper;
                        break;
                    }
            }

            // Buys exactly one booster at the single-item price.
            PurchaseAndCreditBooster(1, cost, currencyId);
        }

        public void OnPurchaseBundleClicked()
        {
            int cost = 5;
            CurrencyID currencyId = CurrencyID.Booster_Shovel;
            switch (GGBoosterType)
            {
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.ShovelSelected:
                    {
                        cost = Currencies.k_PremiumCostBundleShovel;
                        currencyId = CurrencyID.Booster_Shovel;
                        break;
                    }
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.BombSelected:
                    {
                        cost = Currencies.k_PremiumCostBundleBomb;
                        currencyId = CurrencyID.Booster_Bomb;
                        break;
                    }
                case global::BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGBoosterType.SwapperSelected:
                    {
                        cost = Currencies.k_PremiumCostBundleSwapper;
                        currencyId = CurrencyID.Booster_Swapper;
                        break;
                    }
            }
            // The bundle credits five boosters of the chosen kind at the bundle price; for
            // example, a bomb bundle charges k_PremiumCostBundleBomb and adds 5 to Booster_Bomb.
            PurchaseAndCreditBooster(5, cost, currencyId);
        }
        
        /// <summary>
        /// Order matters: the premium balance is checked and charged before any booster is
        /// credited. A player who cannot pay gets the not-enough-currency prompt, the popup closes,
        /// and nothing is charged or granted.
        /// </summary>
        private void PurchaseAndCreditBooster(int quantity, int cost, CurrencyID currencyId)
        {
            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                Currencies.ShowNotEnoughPremiumCurrency(false, false);
                ClosePopup();
                return;
            }
            Currencies.Charge(CurrencyID.Premium, cost);

            // Analytics needs a location name: outside a level it sends the literal "World_Map",
            // and inside one it sends the current level's LevelID.
            string currentMap = Game.Instance.CurrentLevel == null ? "World_Map" : Game.Instance.CurrentLevel.Data.LevelID;
            GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.BOOSTER_PURCHASE, currentMap, null, -1, cost, null, null);

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyBoost);

            // Boosters are credited only after the charge and analytics have run; the popup is
            // then hidden through the transitioner, just as ClosePopup does.
            Currencies.Credit(currencyId, quantity);
            m_transitioner.Hide();
        }

    }
}
