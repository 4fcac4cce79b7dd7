using System.Linq;
using System.Threading;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The edit camp profile modal (Component_NGUI_EditCampProfile), opened by the camp's settings' Edit Profile
    /// button, over the Nakama friends service: picture choice, name validation and saving the profile.</summary>
    public class EditCampProfileTests : System.IDisposable
    {
        readonly Component_NGUI_EditCampProfile m_Modal;

        public EditCampProfileTests()
        {
            TestGame.Boot();
            Assert.True(SpinWait.SpinUntil(() => GGServices.GetFriendService().IsAuthenticated(), 10000));
            LevelPlayTests.Enter(HomeCampTests.k_Camp);
            SettingsScreenTests.Click(InLevel_UIEventHandler.Instance.transform.Find("SettingsButton").gameObject);
            LevelPlayTests.Click(SettingsScreenTests.Shown<Modal_Settings>(), "EditProfileContainer/EditProfileButton");
            m_Modal = SettingsScreenTests.Shown<Component_NGUI_EditCampProfile>();
        }

        public void Dispose()
        {
            PopupModalsTests.CloseAll();
            LevelPlayTests.Leave();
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

            LevelPlayTests.Click(m_Modal, "SaveButton");
            FrameDriver.Run(2);

            Assert.Contains(Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>(), d => d.Body.text == I2.Loc.ScriptLocalization.Script.String_Not_Valid);
            Assert.Equal(before, GGServices.GetFriendService().GetMyUserModel().CampName);
        }

        [Fact]
        public void AValidNameAndPictureAreSavedToThePlayersProfile()
        {
            UICamera.Notify(m_Modal.ProfilePics[6].gameObject, "OnClick", null);
            m_Modal.CampNameInput.value = "  Emberfall ";

            LevelPlayTests.Click(m_Modal, "SaveButton");

            Assert.True(ServicesS2.RunFramesUntil(() => GGServices.GetFriendService().GetMyUserModel().CampName == "Emberfall"));
            Assert.Equal("Profile_picture_7", GGServices.GetFriendService().GetMyUserModel().ProfilePicUrl);
            LevelPlayTests.Click(SettingsScreenTests.Shown<Component_NGUI_ModalDialog1ButtonPlain>(), "MainButton");
            Assert.True(TestGame.Until(() => !m_Modal || !m_Modal.gameObject.activeInHierarchy));
        }
    }
}
