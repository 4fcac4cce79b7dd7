using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The booted game (Game.Instance) with the player's inner metrics empty, as on a first launch.</summary>
    internal sealed class InertGame : IDisposable
    {
        public InertGame()
        {
            TestGame.Boot();
            InnerMetrics.Init(new SaveData_InnerMetrics());
        }

        public void Dispose() { }
    }

    public class CRMCodeTests
    {
        [Fact]
        public void ReturnCodeChargesOnlyWhatThePlayerCanAfford()
        {
            using (new InertGame())
            {
                var returnGems = new CRMServiceCurrencyGemReturnCodeImpl();
                var code = new RedeemedCodeData { Code = "SORRYGEM", Product = "merge_dragons_gem_return", Amount = 30 };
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
