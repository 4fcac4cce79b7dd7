using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    // The Merge Dragons social module of the game backend: its requests go, stamped with the player's id, through
    // the adapter that the backend setting picks (the mock one unless the backend is GameSparks).
    public class SocialBackendModuleTests
    {
        [Fact]
        public void FriendListRequestIsAnsweredAndARequestWithoutSuccessCallbackIsRefused()
        {
            TestGame.Boot();
            // The mock adapter, as a build whose backend setting names no GameSparks picks it (the booted game's
            // contexts name GameSparks: put back after the module has taken its adapter).
            var backend = BrataRen.Framework.Context.Context.GetInstance();
            object adapter = backend.GetData("ctx/gamebackend", "gameBackendAdapter");
            backend.PutData("ctx/gamebackend", "gameBackendAdapter", "Mock", true);
            var social = new MDSocialGBSModule();
            try { social.Awake(); }
            finally { backend.PutData("ctx/gamebackend", "gameBackendAdapter", adapter, true); }
            social.Start();

            GetFriendListsResponse lists = null;
            GameBackendServiceException error = null;
            var request = new GetFriendListsRequest(true, false, false, r => lists = r, e => error = e);
            social.GetFriendLists(request);
            Assert.NotNull(lists);
            Assert.Null(error);
            Assert.Equal(GGServices.GetUserService().GetUserID(), request.RequesterGGClientID);

            social.GetFriendLists(new GetFriendListsRequest(true, false, false, null, e => error = e));
            Assert.NotNull(error);
            Assert.Contains("cannot be valdiated", error.Message);
        }
    }
}
