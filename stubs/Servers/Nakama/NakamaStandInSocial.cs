// Part of the Nakama server's stand-in (see NakamaStandInServer.cs): friends, notifications and storage, as the
// Nakama REST API does them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed partial class NakamaStandInServer
    {
        #region Friends
        Dictionary<string, Edge> Edges(string userId)
        {
            Dictionary<string, Edge> edges;
            if (!m_Edges.TryGetValue(userId, out edges)) m_Edges[userId] = edges = new Dictionary<string, Edge>();
            return edges;
        }

        int? StateOf(string from, string to)
        {
            Edge e;
            return Edges(from).TryGetValue(to, out e) ? e.State : (int?)null;
        }

        void SetState(string from, string to, int state) { Edges(from)[to] = new Edge { State = state }; }

        List<Account> Named(Account me, HttpRequestData request)
        {
            var found = new List<Account>();
            foreach (string id in request.QueryValues("ids")) { Account a = Find(id); if (a != null && a != me) found.Add(a); }
            foreach (string name in request.QueryValues("usernames")) { Account a = FindByUsername(name); if (a != null && a != me) found.Add(a); }
            return found.Distinct().ToList();
        }

        HttpResponseData ListFriends(Account me, HttpRequestData request)
        {
            string stateText = request.QueryValue("state");
            int limit = int.TryParse(request.QueryValue("limit"), out limit) && limit > 0 ? limit : 1000;
            int offset = int.TryParse(request.QueryValue("cursor"), out offset) ? offset : 0;
            var all = Edges(me.Id).Where(e => string.IsNullOrEmpty(stateText) || e.Value.State.ToString() == stateText)
                .OrderBy(e => e.Value.Updated).ToList();
            var page = all.Skip(offset).Take(limit).Select(e => new JObject
            {
                { "user", UserJson(m_Accounts[e.Key]) }, { "state", e.Value.State }, { "update_time", Time(e.Value.Updated) },
            });
            var json = new JObject { { "friends", new JArray(page) } };
            if (offset + limit < all.Count) json["cursor"] = (offset + limit).ToString();
            return Ok(json);
        }

        HttpResponseData AddFriends(Account me, HttpRequestData request)
        {
            List<Account> others = Named(me, request);
            if (others.Count == 0 && request.QueryValues("ids").Count + request.QueryValues("usernames").Count > 0) return Error(400, 3, "No valid ID or username was provided.");
            foreach (Account other in others)
            {
                int? mine = StateOf(me.Id, other.Id), theirs = StateOf(other.Id, me.Id);
                if (theirs == 3 || mine == 0 || mine == 1) continue; // blocked by them, already friends, already invited
                if (mine == 2)
                {
                    SetState(me.Id, other.Id, 0);
                    SetState(other.Id, me.Id, 0);
                    Notify(other.Id, me.Id, -3, me.Username + " accepted your friend request", new JObject { { "username", me.Username } });
                }
                else
                {
                    SetState(me.Id, other.Id, 1);
                    SetState(other.Id, me.Id, 2);
                    Notify(other.Id, me.Id, -2, me.Username + " wants to add you as a friend", new JObject { { "username", me.Username } });
                }
            }
            return Ok(new JObject());
        }

        HttpResponseData DeleteFriends(Account me, HttpRequestData request)
        {
            foreach (Account other in Named(me, request))
            {
                Edges(me.Id).Remove(other.Id);
                if (StateOf(other.Id, me.Id) != 3) Edges(other.Id).Remove(me.Id);
            }
            return Ok(new JObject());
        }

        HttpResponseData BlockFriends(Account me, HttpRequestData request)
        {
            foreach (Account other in Named(me, request))
            {
                SetState(me.Id, other.Id, 3);
                if (StateOf(other.Id, me.Id) != 3) Edges(other.Id).Remove(me.Id);
            }
            return Ok(new JObject());
        }
        #endregion

        #region Notifications
        List<Notification> NotificationsOf(string userId)
        {
            List<Notification> list;
            if (!m_Notifications.TryGetValue(userId, out list)) m_Notifications[userId] = list = new List<Notification>();
            return list;
        }

        void Notify(string toUserId, string senderId, int code, string subject, JObject content)
        {
            NotificationsOf(toUserId).Add(new Notification
            {
                Seq = ++m_NotificationSeq, Id = Guid.NewGuid().ToString(), SenderId = senderId, Code = code, Subject = subject,
                Content = content.ToString(Formatting.None),
            });
        }

        HttpResponseData ListNotifications(Account me, HttpRequestData request)
        {
            int limit = int.TryParse(request.QueryValue("limit"), out limit) && limit > 0 ? limit : 100;
            string cursor = request.QueryValue("cacheable_cursor");
            long after = long.TryParse(cursor, out after) ? after : 0;
            var page = NotificationsOf(me.Id).Where(n => n.Seq > after).OrderBy(n => n.Seq).Take(limit).ToList();
            var json = new JObject
            {
                { "notifications", new JArray(page.Select(n => new JObject
                {
                    { "id", n.Id }, { "subject", n.Subject }, { "content", n.Content }, { "code", n.Code },
                    { "sender_id", n.SenderId }, { "create_time", Time(n.Created) }, { "persistent", true },
                })) },
                { "cacheable_cursor", page.Count > 0 ? page[page.Count - 1].Seq.ToString() : (cursor ?? after.ToString()) },
            };
            return Ok(json);
        }

        HttpResponseData DeleteNotifications(Account me, HttpRequestData request)
        {
            var ids = new HashSet<string>(request.QueryValues("ids"));
            NotificationsOf(me.Id).RemoveAll(n => ids.Contains(n.Id));
            return Ok(new JObject());
        }
        #endregion

        #region Storage
        static string StorageKey(string collection, string key, string userId) { return collection + "\n" + key + "\n" + userId; }

        static string VersionOf(string value)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
        }

        static JObject StorageJson(StorageObject o, bool withValue)
        {
            var json = new JObject { { "collection", o.Collection }, { "key", o.Key }, { "user_id", o.UserId }, { "version", o.Version } };
            if (withValue)
            {
                json["value"] = o.Value;
                json["permission_read"] = o.Read;
                json["permission_write"] = o.Write;
                json["create_time"] = Time(o.Created);
                json["update_time"] = Time(o.Updated);
            }
            return json;
        }

        HttpResponseData WriteStorage(Account me, JObject body)
        {
            var objects = body["objects"] as JArray ?? new JArray();
            // check every write first: all or nothing, as the server does
            foreach (JObject o in objects)
            {
                string collection = (string)o["collection"], key = (string)o["key"], value = (string)o["value"], version = (string)o["version"];
                if (string.IsNullOrEmpty(collection) || string.IsNullOrEmpty(key)) return Error(400, 3, "Invalid collection or key.");
                try { if (!(StandInData.Parse(value ?? "") is JObject)) return Error(400, 3, "Value must be a JSON object."); }
                catch (JsonReaderException) { return Error(400, 3, "Value must be a JSON object."); }
                StorageObject existing;
                m_Storage.TryGetValue(StorageKey(collection, key, me.Id), out existing);
                if (existing != null && existing.Write == 0) return Error(400, 3, "Storage write rejected - not permitted.");
                if (version == "*" && existing != null) return Error(400, 3, "Storage write rejected - version check failed.");
                if (!string.IsNullOrEmpty(version) && version != "*" && (existing == null || existing.Version != version)) return Error(400, 3, "Storage write rejected - version check failed.");
            }
            var acks = new JArray();
            foreach (JObject o in objects)
            {
                string collection = (string)o["collection"], key = (string)o["key"], value = (string)o["value"];
                string id = StorageKey(collection, key, me.Id);
                StorageObject existing;
                m_Storage.TryGetValue(id, out existing);
                var stored = new StorageObject
                {
                    Collection = collection, Key = key, UserId = me.Id, Value = value, Version = VersionOf(value),
                    Read = (int?)o["permission_read"] ?? 1, Write = (int?)o["permission_write"] ?? 1,
                    Created = existing != null ? existing.Created : DateTime.UtcNow,
                };
                m_Storage[id] = stored;
                acks.Add(StorageJson(stored, false));
            }
            return Ok(new JObject { { "acks", acks } });
        }

        bool CanRead(Account me, StorageObject o) { return o.UserId == me.Id ? o.Read >= 1 : o.Read == 2; }

        HttpResponseData ReadStorage(Account me, JObject body)
        {
            var found = new JArray();
            foreach (JObject id in body["object_ids"] as JArray ?? new JArray())
            {
                string userId = (string)id["user_id"];
                StorageObject o;
                if (m_Storage.TryGetValue(StorageKey((string)id["collection"], (string)id["key"], string.IsNullOrEmpty(userId) ? me.Id : userId), out o) && CanRead(me, o))
                    found.Add(StorageJson(o, true));
            }
            return Ok(new JObject { { "objects", found } });
        }

        HttpResponseData DeleteStorage(Account me, JObject body)
        {
            foreach (JObject id in body["object_ids"] as JArray ?? new JArray())
            {
                string key = StorageKey((string)id["collection"], (string)id["key"], me.Id);
                StorageObject o;
                if (!m_Storage.TryGetValue(key, out o)) continue;
                string version = (string)id["version"];
                if (!string.IsNullOrEmpty(version) && version != o.Version) return Error(400, 3, "Storage delete rejected - version check failed.");
                m_Storage.Remove(key);
            }
            return Ok(new JObject());
        }

        HttpResponseData ListStorage(Account me, string collection, HttpRequestData request)
        {
            string userId = request.QueryValue("user_id");
            int limit = int.TryParse(request.QueryValue("limit"), out limit) && limit > 0 ? limit : 100;
            int offset = int.TryParse(request.QueryValue("cursor"), out offset) ? offset : 0;
            var all = m_Storage.Values.Where(o => o.Collection == collection && (string.IsNullOrEmpty(userId) || o.UserId == userId) && CanRead(me, o))
                .OrderBy(o => o.UserId).ThenBy(o => o.Key).ToList();
            var json = new JObject { { "objects", new JArray(all.Skip(offset).Take(limit).Select(o => StorageJson(o, true))) } };
            if (offset + limit < all.Count) json["cursor"] = (offset + limit).ToString();
            return Ok(json);
        }
        #endregion
    }
}
