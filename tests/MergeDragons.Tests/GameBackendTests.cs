using System;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    public class GameBackendTests
    {
        public GameBackendTests() { TestGame.Boot(); }

        [Fact]
        public void GameSparksAuthenticationStoresTheIdsMapsTheUserAndReportsThePlayerActive()
        {
            var module = new AuthenticationGBSModule();
            module.Awake();
            module.Start();
            bool succeeded = false, announced = false;
            string listener = EventDispatcher.AddEventListener("ggevent-gbs-auth-success", (t, p) => announced = true);
            try
            {
                module.Authenticate(() => succeeded = true, ex => Assert.Fail(ex.Message));
                Assert.True(TestGame.Until(() => succeeded));
            }
            finally { EventDispatcher.RemoveEventListener("ggevent-gbs-auth-success", listener); }

            Assert.True(announced);
            Assert.True(module.IsAuthenticated);
            Assert.False(string.IsNullOrEmpty(GGServices.GetDB().GetString("gamesparksDeviceID", null)));
            Assert.False(string.IsNullOrEmpty(GGServices.GetDB().GetString("gamesparksPlayerID", null)));
            Assert.True(GGServices.GetDB().GetBool("gamesparksServogramMappingSucceeded", false));

            bool? active = null;
            module.IsPlayerActive((isActive, reason) => active = isActive, ex => Assert.Fail(ex.Message));
            Assert.True(TestGame.Until(() => active.HasValue));
            Assert.True(active);
        }

        [Fact]
        public void ModuleThatIsNotAwakeAnswersWithAnError()
        {
            var module = new AuthenticationGBSModule();
            GameBackendServiceException authError = null, activeError = null;
            module.Authenticate(() => { }, ex => authError = ex);
            module.IsPlayerActive((a, r) => { }, ex => activeError = ex);
            Assert.NotNull(authError);
            Assert.NotNull(activeError);
            Assert.False(module.IsAuthenticated);
        }

        [Fact]
        public void SocialModuleForwardsRequestsToGameSparksAndReportsRefusals()
        {
            var module = new MDSocialGBSModule();
            module.Awake();
            module.Start();

            EnableSocialModuleForPlayerResponse enabled = null;
            module.EnableSocialModuleForPlayer(new EnableSocialModuleForPlayerRequest(r => enabled = r, ex => Assert.Fail(ex.Message)));
            Assert.True(TestGame.Until(() => enabled != null));
            Assert.Equal("ok", enabled.Status);

            GameBackendServiceException unknown = null, invalid = null;
            module.GetPlayerProfileByTag(new GetPlayerProfileByTagGBSRequest("dragonpal", r => Assert.Fail("no such event"), ex => unknown = ex));
            module.GetPlayerProfileByTag(new GetPlayerProfileByTagGBSRequest("", r => Assert.Fail("no tag"), ex => invalid = ex));
            Assert.True(TestGame.Until(() => unknown != null));
            Assert.Contains("cannot be valdiated", invalid.Message);
        }
    }
}
