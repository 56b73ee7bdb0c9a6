// Stand-in for PlayFab (sign-in, leaderboards, friends service): the client calls, served by the in-process PlayFabServer,
// whose answers arrive at the next frame as a server's would.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using Account = PlayFab.PlayFabServer.Account;

namespace PlayFab
{
    /// <summary>
    /// Each call is served at once and answers at the start of the next frame through onSuccess or onError. Every call but LoginWithCustomID needs a signed-in
    /// player (NotAuthenticated otherwise); the signed-in player is the one of the last successful login.
    /// </summary>
    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("LoginWithCustomID", false, () =>
            {
                if (PlayFabServer.LoginFails) throw new Failure(PlayFabErrorCode.ConnectionError, "Could not reach the PlayFab server");
                Require(!string.IsNullOrEmpty(request.CustomId), "CustomId is required");
                Account account = PlayFabServer.Accounts.Find(a => a.CustomId == request.CustomId);
                bool created = account == null;
                if (created)
                {
                    if (request.CreateAccount != true) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                    account = PlayFabServer.Create(null, request.CustomId);
                }
                PlayFabServer.Caller = account;
                return new LoginResult { PlayFabId = account.Id, NewlyCreated = created };
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetPlayerProfile", true, () =>
            {
                Account account = Player(request.PlayFabId);
                return new GetPlayerProfileResult { PlayerProfile = new PlayerProfileModel { DisplayName = account.DisplayName } };
            }, resultCallback, errorCallback);
        }

        /// <summary>3 to 25 characters (InvalidParams), not held by another player (NameNotAvailable).</summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("UpdateUserTitleDisplayName", true, () =>
            {
                string name = request.DisplayName;
                Require(!string.IsNullOrEmpty(name) && name.Length >= 3 && name.Length <= 25, "DisplayName must be between 3 and 25 characters");
                if (PlayFabServer.Accounts.Exists(a => a != PlayFabServer.Caller && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new Failure(PlayFabErrorCode.NameNotAvailable, "Name not available");
                }
                PlayFabServer.Caller.DisplayName = name;
                return new UpdateUserTitleDisplayNameResult { DisplayName = name };
            }, resultCallback, errorCallback);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The time comes from this machine's own clock, while PlayFab returns its server's
            // clock, so any offset between the two never shows up here.
            Call("GetTime", true, () => new GetTimeResult { Time = DateTime.UtcNow }, resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetFriendsList", true, () =>
            {
                List<FriendInfo> friends = PlayFabServer.Caller.Friends.ConvertAll(f => new FriendInfo
                {
                    FriendPlayFabId = f.Id,
                    TitleDisplayName = Player(f.Id).DisplayName,
                    Tags = new List<string>(f.Tags)
                });
                return new GetFriendsListResult { Friends = friends };
            }, resultCallback, errorCallback);
        }

        /// <summary>Removes the entry from the caller's list only.</summary>
        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("RemoveFriend", true, () =>
            {
                PlayFabServer.Caller.Friends.RemoveAll(f => f.Id == request.FriendPlayFabId);
                return new RemoveFriendResult();
            }, resultCallback, errorCallback);
        }

        public static void SetFriendTags(SetFriendTagsRequest request, Action<SetFriendTagsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("SetFriendTags", true, () =>
            {
                Require(PlayFabServer.Caller.Friends.Exists(f => f.Id == request.FriendPlayFabId), "Player " + request.FriendPlayFabId + " is not on the friends list");
                PlayFabServer.SetTags(PlayFabServer.Caller, request.FriendPlayFabId, (request.Tags ?? new List<string>()).ToArray());
                return new SetFriendTagsResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// The title's functions: "AcceptFriendRequest" (caller's entry -> "Accepted", requester's entry for the caller ->
        /// "NewAccepted") and "DenyFriendRequest" (caller's entry removed, requester's entry for the caller -> "Rejected").
        /// </summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("ExecuteCloudScript", true, () =>
            {
                bool accept = request.FunctionName == "AcceptFriendRequest";
                if (!accept && request.FunctionName != "DenyFriendRequest")
                {
                    throw new Failure(PlayFabErrorCode.CloudScriptNotFound, "No function named " + request.FunctionName);
                }
                var parameters = request.FunctionParameter as Dictionary<string, object>;
                object friendValue;
                Require(parameters != null && parameters.TryGetValue("FriendPlayFabId", out friendValue) && friendValue is string, "FunctionParameter needs FriendPlayFabId");
                string requesterId = (string)parameters["FriendPlayFabId"];
                Account caller = PlayFabServer.Caller;
                Account requester = Player(requesterId);
                Require(caller.Friends.Exists(f => f.Id == requesterId), "No friend request from " + requesterId);
                if (accept)
                {
                    PlayFabServer.SetTags(caller, requesterId, "Accepted");
                    PlayFabServer.SetTags(requester, caller.Id, "NewAccepted");
                }
                else
                {
                    caller.Friends.RemoveAll(f => f.Id == requesterId);
                    PlayFabServer.SetTags(requester, caller.Id, "Rejected");
                }
                return new ExecuteCloudScriptResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>Nothing reads a player's data here, so the server keeps none: the call only answers.</summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("UpdateUserData", true, () => new UpdateUserDataResult(), resultCallback, errorCallback);
        }

        /// <summary>Players holding the statistic, highest first, from position 0.</summary>
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetLeaderboard", true, () =>
            {
                // The board is always read from position 0, because this request has no
                // StartPosition; PlayFab's GetLeaderboard uses a StartPosition to page further
                // down the board.
                List<PlayerLeaderboardEntry> board = Ranking(request.StatisticName, null);
                int count = Math.Min(request.MaxResultsCount ?? 10, board.Count);
                return new GetLeaderboardResult { Leaderboard = board.GetRange(0, count) };
            }, resultCallback, errorCallback);
        }

        /// <summary>A window of MaxResultsCount entries centred on the player (shifted at either end). A player without the statistic is ranked last with 0.</summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetLeaderboardAroundPlayer", true, () =>
            {
                Account player = PlayFabServer.Caller;
                List<PlayerLeaderboardEntry> board = Ranking(request.StatisticName, player);
                int max = request.MaxResultsCount ?? 10;
                int index = board.FindIndex(e => e.PlayFabId == player.Id);
                int start = Math.Max(0, Math.Min(index - max / 2, board.Count - max));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = board.GetRange(start, Math.Min(max, board.Count - start)) };
            }, resultCallback, errorCallback);
        }

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call("GetPhotonAuthenticationToken", true, () =>
            {
                Require(!string.IsNullOrEmpty(request.PhotonApplicationId), "PhotonApplicationId is required");
                // The token is a fresh random string that nothing here records or checks, while
                // PlayFab issues a token tied to the signed-in player for Photon's custom
                // authentication.
                return new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = Guid.NewGuid().ToString("N").ToUpperInvariant() };
            }, resultCallback, errorCallback);
        }

        /// <summary>Sorted by value, highest first; equal values keep the order the players were added. included is listed even without a value (as 0, last).</summary>
        private static List<PlayerLeaderboardEntry> Ranking(string statisticName, Account included)
        {
            Require(!string.IsNullOrEmpty(statisticName), "StatisticName is required");
            List<PlayerLeaderboardEntry> board = new List<PlayerLeaderboardEntry>();
            foreach (Account account in PlayFabServer.Accounts)
            {
                int value;
                if (account.Statistics.TryGetValue(statisticName, out value))
                {
                    board.Add(new PlayerLeaderboardEntry { PlayFabId = account.Id, DisplayName = account.DisplayName, StatValue = value });
                }
            }
            board = board.OrderByDescending(e => e.StatValue).ToList();
            if (included != null && !included.Statistics.ContainsKey(statisticName))
            {
                board.Add(new PlayerLeaderboardEntry { PlayFabId = included.Id, DisplayName = included.DisplayName, StatValue = 0 });
            }
            for (int i = 0; i < board.Count; i++) board[i].Position = i;
            return board;
        }

        private static Account Player(string playFabId)
        {
            if (playFabId == null) return PlayFabServer.Caller;
            Account account = PlayFabServer.Find(playFabId);
            if (account == null) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found: " + playFabId);
            return account;
        }

        private static void Require(bool condition, string message)
        {
            if (!condition) throw new Failure(PlayFabErrorCode.InvalidParams, "Invalid input parameters: " + message);
        }

        /// <summary>Runs the server side of a call, then answers through exactly one of the callbacks.</summary>
        private static void Call<T>(string api, bool needsLogin, Func<T> serve, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            T result;
            try
            {
                if (needsLogin && PlayFabServer.Caller == null)
                {
                    throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                }
                // The server state changes as soon as the call is made, before its answer arrives.
                // PlayFab applies a request only once it reaches the server, so calls made back to
                // back without waiting for answers can be applied in a different order there.
                result = serve();
            }
            catch (Failure failure)
            {
                PlayFabError error = new PlayFabError { ApiEndpoint = "/Client/" + api, Error = failure.Code, ErrorMessage = failure.Message };
                if (errorCallback != null) UnityEngine.Host.NextFrame(() => errorCallback(error));
                return;
            }
            if (resultCallback != null) UnityEngine.Host.NextFrame(() => resultCallback(result));
        }

        private class Failure : Exception
        {
            public Failure(PlayFabErrorCode code, string message) : base(message)
            {
                Code = code;
            }

            public PlayFabErrorCode Code { get; private set; }
        }
    }
}
