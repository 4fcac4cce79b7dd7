using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The HUD's "Discuss" button: hidden at start, it asks first and then opens the game's forum.
    public class DiscussButtonTests
    {
        [Fact]
        public void DiscussAsksThenOpensTheForum()
        {
            S5Ui.Scene();
            MatchObjectDefinition.Definitions["Icon_SpeechWithDragon"] = new MatchObjectDefinition { PrefabName = "Icon_SpeechWithDragon", EnglishName = "Speech" };
            try
            {
                var hud = Object.Instantiate(Prefabs.Build("DiscussHud", Prefabs.Parse(new[] { "DiscussHud = Discuss_Button", "DiscussHud > ButtonContainerObj = UIWidget" })));
                Discuss_Button discuss = hud.GetComponent<Discuss_Button>();
                FrameDriver.Run(1);
                Assert.False(discuss.ButtonContainerObj.activeSelf);

                Application.OpenedURLs.Clear();
                discuss.Event_Pressed();
                var question = S5Ui.Shown<Component_NGUI_ModalDialog2ButtonPlain>();
                Assert.NotNull(question);
                Assert.DoesNotContain("http://www.forum.example/discuss.html", Application.OpenedURLs);

                question.MainButtonPressed();
                Assert.Contains("http://www.forum.example/discuss.html", Application.OpenedURLs);
            }
            finally
            {
                MatchObjectDefinition.Definitions.Remove("Icon_SpeechWithDragon");
                TestGame.ResetScene();
            }
        }
    }
}
