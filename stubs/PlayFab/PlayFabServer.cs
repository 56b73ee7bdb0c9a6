// Stand-in for PlayFab (sign-in, leaderboards, friends service): the in-process title server holding the players; host/test API.
using System;
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>
    /// The players of the title: id, display name, statistics, friends list with tags. The host or a test
    /// adds other players and friend requests here; the game reaches it through PlayFabClientAPI.
    /// </summary>
    public static class PlayFabServer
    {
        /// <summary>Host/test: logins fail with ConnectionError while set.</summary>
        public static bool LoginFails;

        internal static readonly List<Account> Accounts = new List<Account>();
        /// <summary>The player of the last successful LoginWithCustomID.</summary>
        internal static Account Caller;

        static PlayFabServer()
        {
            UnityEngine.Host.Resetting += Reset;
        }

        public static void AddPlayer(string playFabId, string displayName)
        {
            Account account = Find(playFabId) ?? Create(playFabId, null);
            account.DisplayName = displayName;
        }

        public static void SetStatistic(string playFabId, string statisticName, int value)
        {
            Get(playFabId).Statistics[statisticName] = value;
        }

        /// <summary>The receiver lists the sender tagged "Requested", the sender lists the receiver tagged "Pending".</summary>
        public static void SendFriendRequest(string fromId, string toId)
        {
            SetTags(Get(toId), fromId, "Requested");
            SetTags(Get(fromId), toId, "Pending");
        }

        /// <summary>Tags of owner's entry for friend; null when owner does not list friend.</summary>
        public static List<string> Tags(string ownerId, string friendId)
        {
            Friend entry = Get(ownerId).Friends.Find(f => f.Id == friendId);
            return entry == null ? null : new List<string>(entry.Tags);
        }

        internal static Account Find(string playFabId)
        {
            return Accounts.Find(a => a.Id == playFabId);
        }

        internal static Account Create(string playFabId, string customId)
        {
            Account account = new Account { Id = playFabId ?? Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), CustomId = customId };
            Accounts.Add(account);
            return account;
        }

        internal static void SetTags(Account owner, string friendId, params string[] tags)
        {
            Friend entry = owner.Friends.Find(f => f.Id == friendId);
            if (entry == null)
            {
                entry = new Friend { Id = friendId };
                owner.Friends.Add(entry);
            }
            entry.Tags = new List<string>(tags);
        }

        private static Account Get(string playFabId)
        {
            Account account = Find(playFabId);
            if (account == null) throw new ArgumentException("No PlayFab player with id " + playFabId);
            return account;
        }

        private static void Reset()
        {
            Accounts.Clear();
            Caller = null;
            LoginFails = false;
        }

        internal class Account
        {
            public string Id;
            public string CustomId;
            public string DisplayName;
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public readonly List<Friend> Friends = new List<Friend>();
        }

        internal class Friend
        {
            public string Id;
            public List<string> Tags;
        }
    }
}
