// Stand-in for PlayFab (sign-in, leaderboards, friends service): the request and result models of PlayFab.ClientModels, under the SDK's names.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    /// <summary>PlayFabId null: the signed-in player.</summary>
    public class GetPlayerProfileRequest { public string PlayFabId; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }
    public class PlayerProfileModel { public string DisplayName; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class GetTimeRequest { }
    /// <summary>Time is UTC.</summary>
    public class GetTimeResult { public DateTime Time; }

    public class GetFriendsListRequest { }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; public List<string> Tags; }
    public class RemoveFriendRequest { public string FriendPlayFabId; }
    public class RemoveFriendResult { }
    public class SetFriendTagsRequest { public string FriendPlayFabId; public List<string> Tags; }
    public class SetFriendTagsResult { }

    /// <summary>For the friend functions FunctionParameter is a Dictionary&lt;string, object&gt; with "FriendPlayFabId".</summary>
    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
    public class ExecuteCloudScriptResult { }

    public class UpdateUserDataRequest { public List<string> KeysToRemove; }
    public class UpdateUserDataResult { }

    /// <summary>MaxResultsCount null: 10.</summary>
    public class GetLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    /// <summary>Around the signed-in player.</summary>
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    /// <summary>Position: the place on the whole board, from 0.</summary>
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }

    public class GetPhotonAuthenticationTokenRequest { public string PhotonApplicationId; }
    public class GetPhotonAuthenticationTokenResult { public string PhotonCustomAuthenticationToken; }
}
