using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.DragonBook;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The dragon book, opened from the camp's HUD button: a tab per breed of the breeds sheet, and the open breed's
    // eggs and dragons that stand in the camp.
    public class DragonBookTests
    {
        [Fact]
        public void TheHudButtonOpensTheBookOnTheBreedOfTheCampsDragons()
        {
            DrawnObject dragon = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                dragon = DrawnObject.CreateInFreeCell("Dragon_Fire_1");
                Assert.True(TestGame.Until(() => dragon.State == MatchStateID.InLevel));
                int fireObjects = DragonBookBuilder.GetAllObjs().Count(o => o.Definition.ChainLocID == "Chains/FireDragons");

                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "Obj_DragonBookButton");
                DragonBookView book = Shown();

                Assert.Equal(new[] { "Chains/FireDragons" }, book.GetTabs().Select(t => t.id));
                Assert.Equal("Chains/FireDragons", book.GetActiveTab().id);
                Assert.Equal(fireObjects, book.GetItems().Length);
                Assert.Contains(book.GetItems(), i => i.id == dragon.GUID);

                LevelPlayTests.Click(book, "CloseButton");
                Assert.True(TestGame.Until(() => Object.FindObjectOfType<DragonBookView>() == null));
            }
            finally
            {
                if (dragon != null) dragon.DestroyDrawnObject();
                LevelPlayTests.Leave();
            }
        }

        /// The dragon book once PopupManager has shown it, open on a breed.
        internal static DragonBookView Shown()
        {
            DragonBookView book = null;
            bool shown = TestGame.Until(() => (book = Object.FindObjectOfType<DragonBookView>()) != null && book.GetActiveTab() != null);
            Assert.True(shown, book == null ? "no book" : string.Join(",", book.GetTabs().Select(t => t.id + ":" + t.state)) + " saved " + string.Join(",", GGSaveLoad.LoadDragonBook().discoveredBreeds));
            return book;
        }
    }
}
