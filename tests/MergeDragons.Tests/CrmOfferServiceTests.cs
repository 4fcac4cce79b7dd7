using System.Collections.Generic;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    // The timed CRM offers as the game asks for them (GGCRMOfferHelper.Request*Offer after LoadOffers, which a level
    // load calls), answered by the EOS stand-in (Data/eos.json: md_level_complete_offer -> level_complete_stones).
    public class CrmOfferServiceTests : System.IDisposable
    {
        const string OfferId = "level_complete_stones";
        readonly PremiumCurrencyPackDefinition m_pack = new PremiumCurrencyPackDefinition { UnityID = "md_offer_stones", Kind = "CRMOffer", Cost = 0.99f };
        readonly ICRMOfferManagementService m_crm;

        public CrmOfferServiceTests()
        {
            TestGame.Boot();
            InnerMetrics.Init(null);
            foreach (string key in new[] { "crm_offers", "historic_crm_offers_v2", "purchased_crm_offers" }) GGServices.GetDB().Remove(key);
            PremiumCurrencyPackDefinition.Definitions.Add(m_pack);
            m_crm = GGServices.GetCRMOfferService();
            m_crm.LoadOffers();
        }

        public void Dispose()
        {
            PremiumCurrencyPackDefinition.Definitions.Remove(m_pack);
            if (m_crm.GetOfferWithID(OfferId) != null) m_crm.ExpireOffer(OfferId);
            foreach (string key in new[] { "crm_offers", "historic_crm_offers_v2", "purchased_crm_offers" }) GGServices.GetDB().Remove(key);
        }

        MDCRMOffer RequestLevelCompleteOffer()
        {
            GGCRMOfferHelper.RequestLevelCompletedOffer("Level_1_1");
            S5Services.RunUntil(() => m_crm.GetOfferWithID(OfferId) != null);
            return m_crm.GetOfferWithID(OfferId);
        }

        static MDCRMOffer Offer(string id, string type)
        {
            return new MDCRMOffer { Id = id, OfferType = type, BundleId = "md_offer_stones", Name = id, Description = "", Currency = "USD", Duration = System.TimeSpan.FromHours(2), OfferedItems = new List<OfferItem> { new OfferItem() }, IsShowed = false };
        }

        [Fact]
        public void LevelCompleteOfferArrivesAndIsKeptForTheNextLaunch()
        {
            Assert.NotNull(RequestLevelCompleteOffer());
            Assert.Contains(OfferId, GGServices.GetDB().GetString("crm_offers", ""));

            m_crm.LoadOffers(); // the next level load reads the persisted offer back
            Assert.NotNull(m_crm.GetOfferWithID(OfferId));
        }

        [Fact]
        public void OnePopupPerOfferTypeASessionAndAShownOfferRunsItsTimer()
        {
            string type = "s5_" + System.Guid.NewGuid().ToString("N");
            m_crm.MakeNewOffer(Offer("s5_first", type));
            m_crm.MakeNewOffer(Offer("s5_second", type));

            MDCRMOffer first = m_crm.GetOfferWithID("s5_first"), second = m_crm.GetOfferWithID("s5_second");
            Assert.True(first.IsShowed);
            Assert.Equal(7200d, first.RemainingTime, 0);
            Assert.Equal("$0.99", first.LocalizedPrice);
            Assert.False(second.IsShowed);
            Assert.Contains(first, m_crm.GetOffers());
            Assert.DoesNotContain(second, m_crm.GetOffers());

            m_crm.ExpireOffer("s5_first");
            m_crm.ExpireOffer("s5_second");
        }

        [Fact]
        public void ExpiredOfferIsDroppedAndCountedAndABoughtOneIsNotOfferedAgain()
        {
            Assert.NotNull(RequestLevelCompleteOffer());

            m_crm.ExpireOffer(OfferId);
            Assert.Null(m_crm.GetOfferWithID(OfferId));
            Assert.Equal(2, m_crm.GetShowCount(OfferId));

            m_crm.OnOfferPurchased("bought_offer");
            m_crm.MakeNewOffer(new MDCRMOffer { Id = "bought_offer", OfferType = "bundle", BundleId = "md_offer_stones", Duration = System.TimeSpan.FromHours(1), OfferedItems = new List<OfferItem> { new OfferItem() } });
            Assert.Null(m_crm.GetOfferWithID("bought_offer"));
        }

        [Fact]
        public void OfferWithoutItemsIsAHoldoutOnlyCounted()
        {
            m_crm.MakeNewOffer(new MDCRMOffer { Id = "s5_holdout", OfferType = "bundle", Duration = System.TimeSpan.FromHours(1) });

            Assert.Null(m_crm.GetOfferWithID("s5_holdout"));
            Assert.Equal(2, m_crm.GetShowCount("s5_holdout"));
        }

        [Fact]
        public void LoadingExpiresOffersWhoseTimeRanOutAndMigratesTheOldHistoryList()
        {
            MDCRMOffer ranOut = Offer("s5_ran_out", "s5_" + System.Guid.NewGuid().ToString("N"));
            ranOut.IsShowed = true;
            ranOut.StartDate = System.DateTime.UtcNow.AddHours(-3);
            GGServices.GetDB().SetString("crm_offers", Newtonsoft.Json.JsonConvert.SerializeObject(new List<MDCRMOffer> { ranOut }), true);
            GGServices.GetDB().SetString("historic_crm_offers", "[\"s5_old_offer\"]", true);

            m_crm.LoadOffers();

            Assert.Null(m_crm.GetOfferWithID("s5_ran_out"));
            Assert.Equal(2, m_crm.GetShowCount("s5_ran_out"));
            Assert.Equal(2, m_crm.GetShowCount("s5_old_offer"));
            Assert.False(GGServices.GetDB().HasKey("historic_crm_offers"));
        }
    }
}
