using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The decision egg (GGDecisionEggManager): choosing a slot tells the view once per change, and nothing is
    /// opened before a slot is chosen. (The candidate eggs come from the "_Data_EggBankEggContent" sheet, which only
    /// the data load reads.)</summary>
    public class DecisionEggTests
    {
        [Fact]
        public void ChoosingASlotNotifiesOncePerChangeAndSubmittingNothingOpensNothing()
        {
            int updates = 0;
            System.Action onUpdated = () => updates++;
            GGDecisionEggManager.Updated += onUpdated;
            try
            {
                GGDecisionEggManager.Select(EggContentSlot.Decision2);
                GGDecisionEggManager.Select(EggContentSlot.Decision2);
                Assert.Equal(1, updates);

                GGDecisionEggManager.Select(EggContentSlot.None);
                Assert.Equal(2, updates);
                Assert.False(GGDecisionEggManager.Submit());
            }
            finally
            {
                GGDecisionEggManager.Updated -= onUpdated;
                GGDecisionEggManager.Select(EggContentSlot.None);
            }
        }
    }
}
