using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.DragonBook;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // Naming a dragon: the dragon book's rename button opens the name dialog (Modal_SetDragonName) on the dragon, and
    // the name the player types is kept on the dragon (and in its save) and shown in the book.
    public class DragonNameTests
    {
        [Fact]
        public void TheNameTypedInTheDialogIsKeptOnTheDragonAndASymbolIsRefused()
        {
            DrawnObject dragon = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                dragon = DrawnObject.CreateInFreeCell("Dragon_Fire_1");
                Assert.True(TestGame.Until(() => dragon.State == MatchStateID.InLevel));
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "Obj_DragonBookButton");
                DragonBookView book = DragonBookTests.Shown();

                LevelPlayTests.Click(book.GetItem(dragon.GUID), "renameContainer/RenameButton");
                Modal_SetDragonName dialog = Shown<Modal_SetDragonName>();

                // A symbol: the notice says so over the dialog, the name stays; the dialog comes back once it closes.
                string before = dragon.AsMonster.FirstName;
                dialog.NameInputText.text = "Ember+";
                LevelPlayTests.Click(dialog, "OkayButton");
                LevelPlayTests.Click(Shown<Component_NGUI_ModalDialog1ButtonPlain>(), "MainButton");
                Assert.Equal(before, dragon.AsMonster.FirstName);
                dialog = Shown<Modal_SetDragonName>();

                dialog.NameInputText.text = "Ember";
                LevelPlayTests.Click(dialog, "OkayButton");
                Assert.Equal("\"Ember\"", dragon.AsMonster.FirstName);
                Assert.Equal("\"Ember\"", dragon.AsMonster.GetMonsterSaveDataObject().m_name);
                Assert.False(dialog.Transitioner.IsShowing);
            }
            finally
            {
                if (dragon != null) dragon.DestroyDrawnObject();
                LevelPlayTests.Leave();
            }
        }

        /// The popup of that type once PopupManager shows it.
        static T Shown<T>() where T : Component
        {
            T shown = null;
            Assert.True(TestGame.Until(() => (shown = Object.FindObjectOfType<T>()) != null && shown.GetComponent<Component_NGUI_UITransition>().IsShowing));
            return shown;
        }
    }
}
