using System.Linq;
using System.Threading;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The edit camp profile modal (Component_NGUI_EditCampProfile), opened as the world map's handler opens
    /// it, over the Nakama friends service: picture choice, name validation and saving the profile.</summary>
    public class EditCampProfileTests : System.IDisposable
    {
        readonly Component_NGUI_EditCampProfile m_Modal;

        public EditCampProfileTests()
        {
            TestGame.Boot();
            Assert.True(SpinWait.SpinUntil(() => GGServices.GetFriendService().IsAuthenticated(), 10000));
            PopupModalsTests.CloseAll();
            PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp").SetExternalTapClose(false), PopupAdditionMode.STACK);
            FrameDriver.Run(2);
            m_Modal = Object.FindObjectsOfType<Component_NGUI_EditCampProfile>().Single();
        }

        public void Dispose()
        {
            PopupModalsTests.CloseAll();
        }

        [Fact]
        public void TheModalShowsTheCampAndMovesTheSelectionToAClickedPicture()
        {
            Assert.Equal(16, m_Modal.CampNameInput.characterLimit);
            Assert.Equal(10, m_Modal.ProfilePics.Length);
            Assert.Equal("Profile_picture_4", m_Modal.ProfilePics[3].ProfilePicture.spriteName);

            UICamera.Notify(m_Modal.ProfilePics[3].gameObject, "OnClick", null);

            Assert.True(m_Modal.ProfilePics[3].SelectedFrame.activeSelf);
            Assert.Equal(1, m_Modal.ProfilePics.Count(p => p.SelectedFrame.activeSelf));
        }

        [Fact]
        public void AnAddressAsCampNameIsRefusedAndNotSent()
        {
            string before = GGServices.GetFriendService().GetMyUserModel().CampName;
            m_Modal.CampNameInput.value = "www.dragons.com";

            m_Modal.OnCampProfileSaveClicked();
            FrameDriver.Run(2);

            Assert.Contains(Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>(), d => d.Body.text == I2.Loc.ScriptLocalization.Script.String_Not_Valid);
            Assert.Equal(before, GGServices.GetFriendService().GetMyUserModel().CampName);
        }

        [Fact]
        public void AValidNameAndPictureAreSavedToThePlayersProfile()
        {
            UICamera.Notify(m_Modal.ProfilePics[6].gameObject, "OnClick", null);
            m_Modal.CampNameInput.value = "  Emberfall ";

            m_Modal.OnCampProfileSaveClicked();

            Assert.True(ServicesS2.RunFramesUntil(() => GGServices.GetFriendService().GetMyUserModel().CampName == "Emberfall"));
            Assert.Equal("Profile_picture_7", GGServices.GetFriendService().GetMyUserModel().ProfilePicUrl);
        }
    }
}
