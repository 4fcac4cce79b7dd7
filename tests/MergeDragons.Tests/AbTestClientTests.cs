using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    // The A/B test client that GGApp.Init loads: at boot it registers the player with the A/B test stand-in
    // (Data/abtests.json), keeps the test it was put in, and can be forced out of it.
    public class AbTestClientTests
    {
        [Fact]
        public void BootRegistersThePlayerAndAForcedExitMovesTheTestToHistory()
        {
            TestGame.Boot();
            var ab = ServiceLocator.Instance.GetService<IABTestService>();
            Assert.True(ab.IsABTestLoaded());
            if (!ab.IsInABTest()) return; // a player forced out earlier waits 12 hours before registering again

            string eggBank = GGServices.GetDB().GetString(ABTestConstants.KEY_EGG_BANK_ENABLED, null);      // the test's feature, as served
            try
            {
                string testKey = ab.GetRegisteredTest().TestKey;
                Assert.Contains(testKey, GGServices.GetDB().GetString("sttg/abservice/abconfig", ""));

                Assert.True(ab.ForceToExitCurrentTest());
                S5Services.RunUntil(() => !GGServices.GetDB().GetString("sttg/abservice/config", "").Contains(testKey));

                Assert.False(ab.IsInABTest());
                Assert.Contains(testKey, GGServices.GetDB().GetString("sttg/abservice/abtest_history", ""));
                Assert.DoesNotContain(testKey, GGServices.GetDB().GetString("sttg/abservice/config", "")); // the server heard of the exit
            }
            finally
            {
                // The exit deleted the test's features: the served egg bank variant is put back for the tests that follow.
                if (eggBank != null) GGServices.GetDB().SetString(ABTestConstants.KEY_EGG_BANK_ENABLED, eggBank);
                GGABTestUtils.ReadPersistedABTestConfigToContext();
            }
        }
    }
}
