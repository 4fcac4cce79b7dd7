using BrataRen.MergeDragons;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MergeDragons.Tests
{
    /// The chalice (energy) A/B overrides: the variant's JSON is kept in the DB and overrides cap, start, refresh, cost.
    public class ChaliceOverrideTests : System.IDisposable
    {
        public ChaliceOverrideTests() { TestGame.Boot(); }

        public void Dispose()
        {
            TestGame.DB.Remove("sttg/chalicedata");
            typeof(ChaliceTestManager).GetField("chaliceDataCached", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void VariantDataOverridesTheEnergyRulesAndSurvivesInTheDB()
        {
            ChaliceTestManager.SetChaliceData(JObject.Parse(
                "{\"chaliceCap\":40,\"startingChaliceCount\":55,\"chaliceRefreshDurationSeconds\":90,\"chaliceCostByLevelId\":{\"Level_Grasslands_3\":2}}"));

            Assert.Equal(40, ChaliceTestManager.GetChaliceCap());
            Assert.Equal(55, ChaliceTestManager.GetChaliceStartingCount());
            Assert.Equal(90, ChaliceTestManager.GetChaliceRefreshDurationInSeconds(300));
            Assert.Equal(2, ChaliceTestManager.GetChaliceCostForLevel("Level_Grasslands_3", 5));
            Assert.Equal(5, ChaliceTestManager.GetChaliceCostForLevel("Level_Other", 5));
            Assert.Contains("\"chaliceCap\":40", TestGame.DB.GetString("sttg/chalicedata", null));
        }

        [Fact]
        public void FieldsTheVariantLeavesOutKeepTheGameDefaultsAndBadDataIsIgnored()
        {
            ChaliceTestManager.SetChaliceData(JObject.Parse("{\"chaliceCap\":40}"));
            ChaliceTestManager.SetChaliceData("not an object");

            Assert.Equal(40, ChaliceTestManager.GetChaliceCap());
            Assert.Equal(300, ChaliceTestManager.GetChaliceRefreshDurationInSeconds(300));
            Assert.Equal(5, ChaliceTestManager.GetChaliceCostForLevel("Level_Grasslands_3", 5));
        }
    }
}
