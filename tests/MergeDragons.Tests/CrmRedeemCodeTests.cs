using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using Xunit;

namespace MergeDragons.Tests
{
    // Promo codes as the code-redeem popup sends them (ICRMService.RedeemPromoCode -> the CRM stand-in's /v1/redeem/code,
    // Data/crm.json): a code the CRM does not know, or one that expired, ends in the error callback.
    public class CrmRedeemCodeTests
    {
        [Fact]
        public void UnknownAndExpiredCodesEndInTheErrorCallback()
        {
            TestGame.Boot();
            var crm = ServiceLocator.Instance.GetService<ICRMService>();

            foreach (string code in new[] { "S5-NO-SUCH-CODE", "OLDCODE1" })
            {
                bool? redeemed = null;
                crm.RedeemPromoCode(code, () => redeemed = true, () => redeemed = false);
                S5Services.RunUntil(() => redeemed.HasValue);
                Assert.False(redeemed);
            }
        }
    }
}
