using BrataRen.MergeDragons;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MergeDragons.Tests
{
    /// The friend-request and gift messages of the social backend, as its GameSparks adapter serializes them.
    public class FriendGiftRequestTests
    {
        [Fact]
        public void FriendRequestCarriesTheBackendsFieldNamesAndNoCallbacks()
        {
            var request = new SendFriendRequestRequest("gg-2", "visit", response => { }, error => { }) { RequesterGGClientID = "gg-1" };
            JObject json = JObject.Parse(JsonConvert.SerializeObject(request));

            Assert.Equal("gg-2", (string)json["ggClientIDToAddAsFriend"]);
            Assert.Equal("visit", (string)json["friendSource"]);
            Assert.Equal("gg-1", (string)json["requesterGGClientID"]);
            Assert.Equal(3, json.Count);
            Assert.True(request.Validate());

            var reply = JsonConvert.DeserializeObject<SendFriendRequestResponse>(
                "{\"friendRequestData\":{\"playerID_1\":\"gg-1\",\"playerID_2\":\"gg-2\",\"status\":0,\"source\":\"visit\",\"requestKey\":\"k1\"}}");
            Assert.Equal("k1", reply.SendFriendRequest.RequestKey);
        }

        [Fact]
        public void RequestsMissingARecipientSourceGiftOrCallbackAreInvalid()
        {
            Assert.False(new SendFriendRequestRequest("gg-2", "", r => { }, e => { }) { RequesterGGClientID = "gg-1" }.Validate());
            Assert.False(new SendFriendRequestRequest("gg-2", "visit", null, e => { }) { RequesterGGClientID = "gg-1" }.Validate());
            Assert.False(new SendGiftRequest("gg-2", null, r => { }, e => { }) { RequesterGGClientID = "gg-1" }.Validate());
            Assert.True(new SendGiftRequest("gg-2", "gift_chalice", r => { }, e => { }) { RequesterGGClientID = "gg-1" }.Validate());
        }
    }
}
