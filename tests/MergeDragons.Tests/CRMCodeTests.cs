using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Game.Instance without Game's boot: an inactive object holds the component, so Awake does not run,
    /// as Unity leaves it on an inactive object; the player's inner metrics start empty, as on a first launch.</summary>
    internal sealed class InertGame : IDisposable
    {
        readonly Game m_Previous;
        readonly GameObject m_Object;

        public InertGame()
        {
            m_Previous = Game.Instance;
            m_Object = new GameObject("InertGame");
            m_Object.SetActive(false);
            Game.Instance = m_Object.AddComponent<Game>();
            InnerMetrics.Init(new SaveData_InnerMetrics());
        }

        public void Dispose()
        {
            Game.Instance = m_Previous;
            UnityEngine.Object.DestroyImmediate(m_Object);
        }
    }

    public class CRMCodeTests
    {
        [Fact]
        public void RedeemedGemCodeCreditsTheGems()
        {
            ServiceBoot.EnsureBooted();
            using (new InertGame())
            {
                int before = Currencies.GetCurrencyAmount(CurrencyID.Premium);
                bool? ok = null;

                GGServices.GetCRMService().RedeemPromoCode("WELCOME100", () => ok = true, () => ok = false);

                Assert.True(ServiceBoot.RunUntil(() => ok.HasValue));
                Assert.True(ok);
                Assert.Equal(before + 100, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            }
        }

        [Fact]
        public void ReturnCodeChargesOnlyWhatThePlayerCanAfford()
        {
            using (new InertGame())
            {
                var returnGems = new CRMServiceCurrencyGemReturnCodeImpl();
                var code = new RedeemedCodeData { Code = "SORRY-GEMS", Product = "merge_dragons_gem_return", Amount = 30 };
                Currencies.CurrencyAmounts[CurrencyID.Premium] = 20;
                Assert.False(returnGems.CompleteRedeem(code));
                Assert.Equal(20, Currencies.GetCurrencyAmount(CurrencyID.Premium));

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 50;
                Assert.True(returnGems.CompleteRedeem(code));
                Assert.Equal(20, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            }
        }

        [Fact]
        public void CodeOfAnotherProductIsLeftToItsOwnHandler()
        {
            var code = new RedeemedCodeData { Code = "STONES50", Product = "merge_dragons_stone", Amount = 50 };
            Assert.False(new CRMServiceCurrencyGemRedeemCodeImpl().CompleteRedeem(code));
            Assert.False(new CRMServiceCurrencyStoneReturnCodeImpl().CompleteRedeem(code));
        }

        [Fact]
        public void WaitingGiftsFromTheServerCreditTheirCurrenciesAndSayHowManyGems()
        {
            ScreenHost.Ensure();
            using (new InertGame())
            {
                Currencies.CurrencyCaps[CurrencyID.Stone] = 100000;
                int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
                int stones = Currencies.GetCurrencyAmount(CurrencyID.Stone);
                bool? ok = null;

                GGServices.GetCRMService().RedeemGift(() => ok = true, () => ok = false);

                Assert.True(ServiceBoot.RunUntil(() => ok.HasValue));
                Assert.True(ok);
                Assert.Equal(gems + 20, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.Equal(stones + 10, Currencies.GetCurrencyAmount(CurrencyID.Stone));
                string header = string.Format(I2.Loc.ScriptLocalization.Script.GemCredit_Header, 20);
                Component_NGUI_ModalDialog1ButtonPlain notice = null;
                Assert.True(ServiceBoot.RunUntil(() => (notice = UnityEngine.Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>()) != null && notice.Header.text == header));
                notice.m_uiTransitioner.Hide();
            }
        }

        [Fact]
        public void GiftsThatAreNotWaitingAreNotRedeemed()
        {
            using (new InertGame())
            {
                int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
                var gifts = new List<RedeemGiftData>
                {
                    new RedeemGiftData { ID = "old", Product = "merge_dragons_gem", Amount = 5, Status = "REDEEMED" },
                };
                Assert.False(new CRMServiceRedeemGiftImpl().CompleteRedeem(gifts));
                Assert.Equal(gems, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            }
        }
    }
}
