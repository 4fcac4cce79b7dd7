using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using Xunit;

namespace MergeDragons.Tests
{
    public class LanguageChooserScreenTests
    {
        /// Saved on the world map, the language shows at once on the map's places and in the level panel.
        [Fact]
        public void ChoosingALanguageAndSavingSwitchesTheGamesLanguage()
        {
            TestGame.Boot();
            LanguageManager.Initialize();
            string before = LocalizationManager.CurrentLanguageCode;
            try
            {
                SettingsScreenTests.Click(SettingsScreenTests.OpenFromWorldMap().transform.Find("LanguageButton").gameObject);
                Modal_LanguageSelector chooser = SettingsScreenTests.Shown<Modal_LanguageSelector>();

                var items = chooser.GetComponentsInChildren<LanguageSelectorItem>();
                var french = items.First(i => i.label_languageName.text == "Français");
                var english = items.First(i => i.LanguageCode == "en");
                Assert.True(english.selectionHighlight.activeSelf);

                UICamera.Notify(french.gameObject, "OnClick", null);
                Assert.True(french.selectionHighlight.activeSelf);
                Assert.False(english.selectionHighlight.activeSelf);

                SettingsScreenTests.Click(chooser.transform.Find("SaveAndExitButton").gameObject);
                Assert.Equal("fr", LocalizationManager.CurrentLanguageCode);
                Assert.False(chooser.m_transitioner.IsShowing);

                WorldMapManager.Instance.OnWorldFinishedLoading();
                WorldMapLocation place = WorldMapManager.Instance.GetLocationForLevelID(LevelPlayTests.k_Level);
                Assert.Equal("Prairies 1", place.TextToggler_LevelName.GetText());
                UICamera.Notify(place.gameObject, "OnClick", null);
                Assert.Equal("Prairies 1", WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.Label_LevelName.text);
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
                LanguageManager.PlayerSelectedNewLanguage("English");
                LocalizationManager.CurrentLanguageCode = before;
            }
        }
    }
}
