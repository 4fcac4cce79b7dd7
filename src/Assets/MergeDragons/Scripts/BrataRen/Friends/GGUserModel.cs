using Nakama;
using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;
using static BrataRen.MergeDragons.BrataRen.Friends.GGNakamaFriendApi.Payload;

public class GGUserModel
{

    public string Id;
    public string Tag;
    public string Name;
    public string CampName;
    public string ServogramId;
    public string ProfilePicUrl;
    public int DragonPower;
    public int DragonsDiscovered;
    public int Score;
    public int StarCount;
    public string BestLevelId;
    public bool Disabled;

    /// <summary>
    /// Update this user model from the metadata contained in the given IApiUser instance.
    /// </summary>
    /// <typeparam name="T">Any subtype of GGUserModel</typeparam>
    /// <param name="user">The user instance containing updated data.</param>
    /// <returns>A reference to a user model instance of subtype T containing user data missing from IApiUser.</returns> 
    public static T FromApiUser<T>(IApiUser user) where T : GGUserModel, new() {
        UserMetadata meta = JsonUtility.FromJson<UserMetadata>(user.Metadata);

        T t = new T();
        t.Id = user.Id;
        t.ProfilePicUrl = user.AvatarUrl;
        t.Name = user.DisplayName;
        // Name and CampName both take the display name, so they start equal.
        t.CampName = user.DisplayName;
        t.Tag = meta.tag;
        t.DragonPower = meta.dragon_power;
        t.DragonsDiscovered = meta.dragons_discovered;
        t.Score = meta.score;
        t.StarCount = meta.stars;
        t.BestLevelId = meta.best_level;
        t.ServogramId = meta.servogram_id;
        t.Disabled = meta.disabled;
        return t;
    }

    public static T FromNakamaUser<T>(User user) where T : GGUserModel, new() {
        // Metadata arrives already parsed here, unlike the JSON string read in FromApiUser.
        UserMetadata meta = user.metadata;

        T t = new T();
        t.Id = user.id;
        t.Name = user.display_name;
        // Same as FromApiUser: Name and CampName share the display name.
        t.CampName = user.display_name;
        t.ProfilePicUrl = user.avatar_url;
        t.Tag = meta.tag;
        t.DragonPower = meta.dragon_power;
        t.DragonsDiscovered = meta.dragons_discovered;
        t.Score = meta.score;
        t.StarCount = meta.stars;
        t.BestLevelId = meta.best_level;
        t.ServogramId = meta.servogram_id;
        t.Disabled = meta.disabled;
        return t;
    }

    /// <summary>
    /// Gets a value indicating whether this player's data should appear 
    /// in the leaderboard roster UI.
    /// </summary>
    /// <param name="editMode">If editing a roster, for example.</param>
    /// <returns><c>true</c> if should appear; otherwise, <c>false</c>.</returns>
    public virtual bool ShouldAppear(bool editMode) {
        return true;
    }

    /// <summary>
    /// Tag, ServogramId and Disabled are not part of the stats payload.
    /// </summary>
    public Stats GetStats() {
        return new Stats() {
            dragon_power = this.DragonPower,
            dragons_discovered = this.DragonsDiscovered,
            score = this.Score,
            stars = this.StarCount,
            best_level = this.BestLevelId,
        };
    }

    public override string ToString() {
        // Gives e.g. "Id: u1, Tag: t1, Name: n1".
        return String.Format("{0}: {1}, {2}: {3}, {4}: {5}", nameof(Id), Id, nameof(Tag), Tag, nameof(Name), Name);
    }

    /// <summary>Encapsulation of the local player data.</summary>
    public class Player : GGUserModel
    {
        public List<String> GiftRecipients = new List<string>();
        public int RewardsClaimed;
        public int InvitesSent;
        public int GiftsSent {
            get {
                // Derived from the list, so a recipient added twice counts twice: ["a", "a"] gives
                // 2.
                return GiftRecipients.Count;
            }
        }
        public long InviteResetTimestamp;
        public long GiftResetTimestamp;

        /// <summary>
        /// Returns whether this account has been claimed or is local-only.
        /// </summary>
        /// <returns><c>true</c>, if created, <c>false</c> otherwise.</returns>
        public bool IsCreated() {
            // A null or empty Tag marks a local-only account; any non-empty Tag counts as created.
            return !String.IsNullOrEmpty(Tag);
        }

        /// <summary>
        /// Local player does not show up in editMode.
        /// </summary>
        /// <param name="editMode"></param>
        /// <returns></returns>
        public override bool ShouldAppear(bool editMode) {
            // The local player appears only outside edit mode.
            return !editMode;
        }
    }

    /// <summary>
    /// Encapsulation of other Nakama players, called friends here because
    /// the Roster model is where they are represented.
    /// </summary>
    public class Friend : GGUserModel {

        /// <summary>Values of ProfileType: players, the studio's bot camps, camps linked through Facebook.</summary>
        public static class Type { public const int Player = 0; public const int Bot = 1; }
        /// <summary>
        /// Shares ProfileType's value range with Type, so it must stay distinct from 0 and 1.
        /// </summary>
        public static class CampType { public const int FB = 2; }

        public bool IsHidden;
        public bool IsBlocked;
        public int ProfileType;
        public string Source;
        public int Status;
        public Friend() {

        }
        /// <summary>
        /// Copies only the shared fields. IsHidden and IsBlocked start false, ProfileType 0
        /// (Type.Player), Source null and Status 0.
        /// </summary>
        public Friend(GGUserModel user) {
            Id = user.Id;
            ProfilePicUrl = user.ProfilePicUrl;
            Name = user.Name;
            CampName = user.CampName;
            Tag = user.Tag;
            DragonPower = user.DragonPower;
            DragonsDiscovered = user.DragonsDiscovered;
            Score = user.Score;
            StarCount = user.StarCount;
            BestLevelId = user.BestLevelId;
            ServogramId = user.ServogramId;
            Disabled = user.Disabled;
        }

        /// <summary>
        /// Disabled friends never appear. Outside edit mode friends appear unless hidden or blocked.
        /// In edit mode they are left out when reporting is enabled and they are not blocked,
        /// and otherwise appear unless their profile type is 1.
        /// </summary>
        /// <param name="editMode"></param>
        /// <returns></returns>
        public override bool ShouldAppear(bool editMode) {
            // Checked first so a disabled friend stays out in both modes, whatever its other
            // flags.
            if (Disabled) {
                return false;
            }
            if (!editMode) {
                return !IsHidden && !IsBlocked;
            }
            // In edit mode with reporting enabled, only blocked friends get past this check, and
            // IsHidden is never consulted in edit mode.
            if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED && !IsBlocked) {
                return false;
            }
            // 1 is the value of Type.Bot, so bot camps never appear in edit mode.
            return ProfileType != 1;
        }
    }
}
