using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class NoPurchaseModeScreenTests
    {
        [Fact]
        public void SettingsChildModeOpensTheCodeEntryAndAWrongCodeChangesNothing()
        {
            Game.NoPurchaseModeOn = false;
            Modal_Settings settings = SettingsScreenTests.OpenFromWorldMap();
            SettingsScreenTests.Click(settings.m_noPurchaseModeToggle.gameObject);
            var entry = SettingsScreenTests.Shown<Modal_NoPurchaseModeEntry>();
            Assert.NotNull(entry);
            Assert.Contains(I2.Loc.ScriptLocalization.Script.Off, entry.m_currentSettingLabel.text);

            SettingsScreenTests.Click(entry.transform.Find("ToggleButton").gameObject);
            var toggle = SettingsScreenTests.Shown<Modal_NoPurchaseModeToggle>();
            Assert.NotNull(toggle);
            string shownCode = toggle.m_codeLabel.text;
            Assert.Equal(4, shownCode.Split(' ').Length);

            toggle.m_input.value = "no code";
            SettingsScreenTests.Click(toggle.transform.Find("EnterButton").gameObject);

            Assert.False(Game.NoPurchaseModeOn);
            Assert.Equal(I2.Loc.ScriptLocalization.Script.NoPurchaseMode_IncorrectCode, toggle.m_bodyLabel.text);
            Assert.Equal(string.Empty, toggle.m_input.value);
            SettingsScreenTests.Click(toggle.transform.Find("CloseButton").gameObject);
            PopupManager.SceneExitCleanup();
            TestGame.ResetScene();
        }
    }
}
