using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.DragonBook;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The dragon book, opened from the camp's HUD button: a tab per breed of the breeds sheet, and the open breed's
    // eggs and dragons that stand in the camp; a row's merge button merges its dragon with its likes.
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

        [Fact]
        public void TheRowsMergeButtonMergesThatDragonWithItsLikes()
        {
            DrawnObject[] before = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                DrawnObject[] dragons = Enumerable.Range(0, 3).Select(_ => DrawnObject.CreateInFreeCell("Dragon_Fire_1")).ToArray();
                Assert.True(TestGame.Until(() => dragons.All(d => d.State == MatchStateID.InLevel)));
                int whelps = LevelPlayTests.Count("Dragon_Fire_1"), grown = LevelPlayTests.Count("Dragon_Fire_2");

                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "Obj_DragonBookButton");
                LevelPlayTests.Click(Shown().GetItem(dragons[0].GUID), "mergeButton");
                LevelPlayTests.Click(SettingsScreenTests.Shown<Component_NGUI_ModalDialog2ButtonPlain>(), "ActionButton");

                // That dragon is merged away into a grown one (the count of whelps also moves as the camp's own whelp sleeps or wakes).
                Assert.True(TestGame.Until(() => !dragons[0] && LevelPlayTests.Count("Dragon_Fire_2") > grown),
                    "whelps " + whelps + ", now " + LevelPlayTests.Count("Dragon_Fire_1") + " and " + LevelPlayTests.Count("Dragon_Fire_2") + " grown");
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                if (before != null)
                {
                    // The merge may have taken the camp's own whelp: one stands in its place again (the camp never saves empty of dragons).
                    DrawnObject[] taken = before.Except(LevelPlayTests.OnBoard()).ToArray();
                    LevelPlayTests.TakeDownNew(before);
                    foreach (DrawnObject whelp in taken) DrawnObject.CreateInFreeCell(whelp.Definition.PrefabName);
                }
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
