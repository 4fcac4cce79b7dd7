using System.Linq;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The popup queue (PopupManager) with the premium currency button's "no purchase mode" dialog, the
    /// developer console's simulated back button that closes it, and the console's definition switches.</summary>
    public class PopupAndConsoleTests : System.IDisposable
    {
        public PopupAndConsoleTests()
        {
            TestGame.Boot();
        }

        public void Dispose()
        {
            Game.NoPurchaseModeOn = false;
            ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;
            PopupManager.SceneExitCleanup();
            TestGame.ResetScene();
        }

        [Fact]
        public void InNoPurchaseModeThePremiumButtonIsLockedAndExplainsWhy()
        {
            Game.NoPurchaseModeOn = true;
            // The world map HUD's button, with its lock icon.
            Component_NGUI_PremiumPurchaseButton button = Component_NGUI_PremiumPurchaseButton.Instance;
            try
            {
                button.gameObject.SetActive(false);
                button.gameObject.SetActive(true);
                Assert.True(button.m_purchaseLockIcon.activeSelf);

                SettingsScreenTests.Click(button.gameObject);
                FrameDriver.Run(2);

                Assert.Contains(Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>(), d => d.Header.text == I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title);

                Game.NoPurchaseModeOn = false;
                button.UpdateStatusForCurrentNoPurchaseMode();
                Assert.False(button.m_purchaseLockIcon.activeSelf);
            }
            finally
            {
                Game.NoPurchaseModeOn = false;
                button.UpdateStatusForCurrentNoPurchaseMode();
            }
        }

        [Fact]
        public void TheConsolesBackButtonClosesTheOpenDialog()
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button("Title", "Body"));
            FrameDriver.Run(3);
            var dialog = Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>().Single();
            var transition = dialog.GetComponent<Component_NGUI_UITransition>();
            Assert.True(transition.IsShowing);

            AndroidBackPathItem.AddLevel("Level_Grasslands_1");
            ConsoleCommands.SimulateAndroidBackButtonPress();
            FrameDriver.Run(2);

            Assert.False(transition.IsShowing);
            Assert.False(ConsoleCommands.TEST_SimulateAndroidBackButtonPress);
            // the dialog took the key: the back path's level is not entered
            Assert.Equal(GameStateID.WorldMap, Game.GameState);
            AndroidBackPathItem.LevelJustWonOrLost("Level_Grasslands_1");
            Assert.True(FrameDriver.RunUntil(() => dialog == null, 60));     // gone once hidden (a later test's Open found it)
        }

        [Fact]
        public void TheConsoleTakesADefinitionOutAndPutsItBack()
        {
            var definition = new MatchObjectDefinition { PrefabName = "T2_Console_Object" };
            MatchObjectDefinition.Definitions[definition.PrefabName] = definition;
            try
            {
                ConsoleCommands.RemoveMatchObjectData("T2_Console_Object");
                Assert.False(MatchObjectDefinition.Definitions.ContainsKey("T2_Console_Object"));

                ConsoleCommands.ReAddMatchObjectData("T2_Console_Object");
                Assert.Same(definition, MatchObjectDefinition.Definitions["T2_Console_Object"]);
            }
            finally
            {
                MatchObjectDefinition.Definitions.Remove("T2_Console_Object");
            }
        }
    }
}
