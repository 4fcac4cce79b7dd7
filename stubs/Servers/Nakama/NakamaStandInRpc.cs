// Part of the Nakama server's stand-in (see NakamaStandInServer.cs): the game's server functions (RPCs), each
// answering { "status_code": n, "payload": ... } as GGNakamaFriendApi and GGServices read it. Daily counters
// (invites sent, rewards claimed, gift recipients) reset at UTC midnight; limits come from Data/nakama.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed partial class NakamaStandInServer
    {
        HttpResponseData Rpc(Account me, string id, HttpRequestData request)
        {
            // The client sends the payload as a JSON string (unwrap=false) or as raw text (unwrap); GET carries it in the query.
            string payloadText = request.Method == "GET" ? request.QueryValue("payload") : request.BodyText;
            if (request.QueryValue("unwrap") == null && !string.IsNullOrWhiteSpace(payloadText))
            {
                JToken wrapped = StandInData.Parse(payloadText);
                payloadText = wrapped.Type == JTokenType.String ? (string)wrapped : wrapped.ToString(Formatting.None);
            }
            JObject args = new JObject();
            if (!string.IsNullOrWhiteSpace(payloadText))
            {
                try { args = StandInData.Parse(payloadText) as JObject ?? new JObject(); }
                catch (JsonReaderException) { return Error(400, 3, "Payload is not JSON"); }
            }
            ResetDaily(me);
            JObject result;
            switch (id)
            {
                case "is_child": result = IsChild(me, args); break;
                case "get_metadata": result = Answer(0, MetadataJson(me)); break;
                case "update_user_stats": result = UpdateStats(me, args); break;
                case "update_account": result = UpdateProfile(me, args); break;
                case "claim_social_reward": result = ClaimSocialReward(me); break;
                case "send_social_network_invite": result = SendInvite(me); break;
                case "find_random_suggestions": result = Suggestions(me); break;
                case "find_user_by_tag": result = FindUserByTag(me, args); break;
                case "send_gift": result = SendGift(me, args); break;
                case "friend_visit": result = FriendVisit(me, args); break;
                default: return Error(404, 5, "RPC function not found");
            }
            string text = result.ToString(Formatting.None);
            if (request.QueryValue("unwrap") != null) return HttpResponseData.Text(200, text);
            return Ok(new JObject { { "id", id }, { "payload", text } });
        }

        static JObject Answer(int statusCode, JToken payload) { return new JObject { { "status_code", statusCode }, { "payload", payload ?? new JObject() } }; }

        static long NowMs() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        static long NextResetMs()
        {
            return new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1), TimeSpan.Zero).ToUnixTimeMilliseconds();
        }

        static void ResetDaily(Account me)
        {
            long today = (long)(DateTime.UtcNow.Date - DateTime.UnixEpoch).TotalDays;
            if (me.ResetDay == today) return;
            me.ResetDay = today;
            me.InvitesSent = 0;
            me.RewardsClaimed = 0;
            me.GiftRecipients.Clear();
        }

        int Limit(string name, int fallback) { return (int?)m_Config[name] ?? fallback; }

        JObject PublicUser(Account a)
        {
            return new JObject { { "id", a.Id }, { "display_name", a.DisplayName }, { "avatar_url", a.AvatarUrl }, { "metadata", a.Metadata.DeepClone() } };
        }

        JObject IsChild(Account me, JObject args)
        {
            string servogramId = (string)args["servogram_id"];
            if (string.IsNullOrEmpty(servogramId)) return Answer(-1, new JObject { { "error", "servogram_id required" } });
            me.Metadata["servogram_id"] = servogramId;
            var children = m_Config["child_servogram_ids"] as JArray ?? new JArray();
            bool child = children.Any(c => (string)c == servogramId);
            return Answer(child ? 1 : -3, new JObject { { "servogram_id", servogramId }, { "is_child", child } });
        }

        JObject MetadataJson(Account me)
        {
            long reset = NextResetMs();
            return new JObject
            {
                { "invite", new JObject { { "rewards_claimed", me.RewardsClaimed }, { "invites_sent", me.InvitesSent }, { "reset_timestamp", reset } } },
                { "gifts", new JObject { { "recipients", new JArray(me.GiftRecipients) }, { "reset_timestamp", reset } } },
            };
        }

        JObject UpdateStats(Account me, JObject args)
        {
            foreach (string key in new[] { "score", "stars", "dragons_discovered", "dragon_power", "best_level" })
                if (args[key] != null) me.Metadata[key] = args[key].DeepClone();
            me.Updated = DateTime.UtcNow;
            return Answer(0, new JObject { { "metadata", me.Metadata.DeepClone() } });
        }

        JObject UpdateProfile(Account me, JObject args)
        {
            string name = (string)args["display_name"];
            int maxLength = Limit("display_name_max_length", 20);
            if (name != null && (name.Trim().Length == 0 || name.Length > maxLength)) return Answer(-2, new JObject { { "error", "invalid display name" } });
            if (name != null) me.DisplayName = name.Trim();
            if (args["avatar_url"] != null) me.AvatarUrl = (string)args["avatar_url"];
            me.Updated = DateTime.UtcNow;
            return Answer(0, new JObject { { "tag", (string)me.Metadata["tag"] } });
        }

        JObject ClaimSocialReward(Account me)
        {
            if (me.RewardsClaimed >= me.InvitesSent || me.RewardsClaimed >= Limit("max_social_rewards_per_day", 5))
                return Answer(-1, MetadataJson(me));
            me.RewardsClaimed++;
            return Answer(0, MetadataJson(me));
        }

        JObject SendInvite(Account me)
        {
            if (me.InvitesSent >= Limit("max_invites_per_day", 5)) return Answer(-1, new JObject { { "timestamp", NextResetMs() } });
            me.InvitesSent++;
            return Answer(0, new JObject { { "timestamp", NowMs() } });
        }

        JObject Suggestions(Account me)
        {
            var candidates = m_Accounts.Values.Where(a => a != me && StateOf(me.Id, a.Id) == null && StateOf(a.Id, me.Id) != 3
                                                          && (bool?)a.Metadata["disabled"] != true).ToList();
            int count = Limit("suggestions_count", 10);
            var picked = candidates.OrderBy(a => m_Random.Next()).Take(count).Select(PublicUser);
            return Answer(0, new JObject { { "users", new JArray(picked) } });
        }

        JObject FindUserByTag(Account me, JObject args)
        {
            string tag = (string)args["tag"];
            Account found = m_Accounts.Values.FirstOrDefault(a => string.Equals((string)a.Metadata["tag"], tag, StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrEmpty(tag) || found == null || StateOf(found.Id, me.Id) == 3) return Answer(-1, new JObject { { "user", new JArray() } });
            return Answer(0, new JObject { { "user", new JArray(PublicUser(found)) } });
        }

        JObject SendGift(Account me, JObject args)
        {
            string toId = (string)args["user_id"], giftId = (string)args["gift_id"];
            Account to = Find(toId);
            var gifts = m_Config["gift_ids"] as JArray;
            if (to == null || string.IsNullOrEmpty(giftId)) return Answer(-1, new JObject { { "error", "unknown user or gift" } });
            if (gifts != null && gifts.Count > 0 && !gifts.Any(g => (string)g == giftId)) return Answer(-1, new JObject { { "error", "unknown gift" } });
            if (StateOf(me.Id, to.Id) != 0) return Answer(-2, new JObject { { "error", "not a friend" } });
            if (me.GiftRecipients.Contains(to.Id)) return Answer(-3, new JObject { { "error", "already sent today" } });
            if (me.GiftRecipients.Count >= Limit("max_gifts_per_day", 20)) return Answer(-4, new JObject { { "error", "daily gift limit" } });
            me.GiftRecipients.Add(to.Id);
            Notify(to.Id, me.Id, 10, "gift", new JObject { { "gift_id", giftId } });
            return Answer(0, MetadataJson(me));
        }

        /// <summary>A friend's camp and dragons, from that player's storage objects keyed "Level_Home" and "_ownedMonsters"
        /// (collection "cloud_save" first, else any); status 1 when both are there, as GGNakamaFriendApi.VisitFriend expects.</summary>
        JObject FriendVisit(Account me, JObject args)
        {
            Account friend = Find((string)args["userId"]);
            if (friend == null) return Answer(-1, new JObject { { "error", "unknown user" } });
            if (StateOf(friend.Id, me.Id) == 3) return Answer(-2, new JObject { { "error", "blocked" } });
            string camp = SavedValue(friend.Id, "Level_Home"), dragons = SavedValue(friend.Id, "_ownedMonsters");
            if (camp == null || dragons == null) return Answer(-3, new JObject { { "error", "nothing saved" } });
            return Answer(1, new JObject { { "Level_Home", camp }, { "_ownedMonsters", dragons } });
        }

        string SavedValue(string userId, string key)
        {
            StorageObject o = m_Storage.Values.Where(s => s.UserId == userId && s.Key == key)
                .OrderBy(s => s.Collection == "cloud_save" ? 0 : 1).FirstOrDefault();
            if (o == null) return null;
            JObject value = (JObject)StandInData.Parse(o.Value);
            JToken data = value["data"] ?? value;
            return data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None);
        }
    }
}
