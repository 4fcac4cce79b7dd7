using System.Linq;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class LanguageChooserScreenTests
    {
        [Fact]
        public void ChoosingALanguageAndSavingSwitchesTheGamesLanguage()
        {
            TestGame.Boot();
            LanguageManager.Initialize();
            string before = LocalizationManager.CurrentLanguageCode;
            try
            {
                PopupManager.Show(ModalDialogDefinition.Create("ModalLanguageChooser").SetExternalTapClose(false));
                Modal_LanguageSelector chooser = null;
                Assert.True(ServiceBoot.RunUntil(() => (chooser = Object.FindObjectOfType<Modal_LanguageSelector>()) != null));

                var items = chooser.GetComponentsInChildren<LanguageSelectorItem>();
                var french = items.First(i => i.label_languageName.text == "Français");
                var english = items.First(i => i.LanguageCode == "en");
                Assert.True(english.selectionHighlight.activeSelf);

                UICamera.Notify(french.gameObject, "OnClick", null);
                Assert.True(french.selectionHighlight.activeSelf);
                Assert.False(english.selectionHighlight.activeSelf);

                chooser.Event_SaveAndExit();
                Assert.Equal("fr", LocalizationManager.CurrentLanguageCode);
            }
            finally
            {
                LanguageManager.PlayerSelectedNewLanguage("English");
                LocalizationManager.CurrentLanguageCode = before;
            }
        }
    }
}
