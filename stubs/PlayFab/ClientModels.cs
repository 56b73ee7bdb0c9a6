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
    public class PlayerProfileModel { public string PlayerId; public string DisplayName; }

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
    public class ExecuteCloudScriptResult { public string FunctionName; }

    /// <summary>A null value in Data removes the key, as KeysToRemove does.</summary>
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public class UpdateUserDataResult { }

    /// <summary>MaxResultsCount null: 10.</summary>
    public class GetLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    /// <summary>PlayFabId null: the signed-in player.</summary>
    public class GetLeaderboardAroundPlayerRequest { public string PlayFabId; public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    /// <summary>Position is the 0-based rank on the whole leaderboard.</summary>
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }

    public class GetPhotonAuthenticationTokenRequest { public string PhotonApplicationId; }
    public class GetPhotonAuthenticationTokenResult { public string PhotonCustomAuthenticationToken; }
}
