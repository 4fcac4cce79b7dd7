using System.Linq;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    // Progression dupes (GGProgressionDupeController.CreateCase): a merge may make a dupe of its new object, by the
    // object's Dupe Chance (or always, with the developer console's "always progression dupe" on), shown in a glass case
    // that holds it.
    public class ProgressionDupeTests
    {
        [Fact]
        public void AMergeMakesADupeOfItsNewObjectInACase()
        {
            DrawnObject[] before = null;
            ConsoleCommands.ToggleAlwaysProgressionDupe();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();

                LevelPlayTests.MergeThreeOnFreeCells("Coin_1");

                DrawnObject glassCase = LevelPlayTests.OnBoard().Except(before).Single(o => o.Definition.PrefabName == "ProgressionDupe_Case_1x1");
                Assert.Equal(new[] { "Coin_2" }, glassCase.CustomLootBundle.PrefabLoot);
            }
            finally
            {
                ConsoleCommands.ToggleAlwaysProgressionDupe();
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }
    }
}
