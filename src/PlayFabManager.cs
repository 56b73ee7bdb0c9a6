using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The player's PlayFab account: signs in with an id kept on this device, holds the account id
/// (also the Photon user id) and display name, the server time, and the friends list. Survives scene
/// loads; the first instance wins.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    private static PlayFabManager _instance;
    public static PlayFabManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public delegate void OnProgressUpdate();
    public event OnProgressUpdate onProgressConnected;
    public event OnProgressUpdate onProgressFailedToConnect;

    [SerializeField]
    private MultiplayerSettings _multiplayerSettings;
    /// <summary>
    /// Online settings: matchmaking version, ranks, points and the abandon penalty.
    /// </summary>
    public MultiplayerSettings multiplayerSettings
    {
        get
        {
            return _multiplayerSettings;
        }
    }

    /// <summary>
    /// PlayerPrefs key of this device's login id, generated on the first login.
    /// </summary>
    private const string _deviceIdKey = "PlayFabDeviceId";

    private bool _isLoggedIn;
    public bool IsLoggedInPlayfab
    {
        get
        {
            return _isLoggedIn;
        }
    }

    private bool _isLoggingIn;
    public bool IsLoggingInPlayfab
    {
        get
        {
            return _isLoggingIn;
        }
    }

    /// <summary>
    /// There is no social sign-in in this build.
    /// </summary>
    public bool IsLoggingInSocial
    {
        get
        {
            return false;
        }
    }

    private string _playFabId;
    public string PlayFabID
    {
        get
        {
            return _playFabId;
        }
    }

    private string _nickname;
    /// <summary>
    /// The account's display name; null or empty until the player sets one.
    /// </summary>
    public string Nickname
    {
        get
        {
            return _nickname;
        }
    }

    private bool _hasServerTime;
    private DateTime _serverTime;
    private float _serverTimeReceivedAt;
    /// <summary>
    /// Server time (UTC) fetched at login, moved on by the real time elapsed since. The device's UTC
    /// clock until the server has answered.
    /// </summary>
    public DateTime Time
    {
        get
        {
            if (!_hasServerTime)
            {
                return DateTime.UtcNow;
            }
            return _serverTime.AddSeconds(UnityEngine.Time.unscaledTime - _serverTimeReceivedAt);
        }
    }

    private List<FriendInfo> _friends = new List<FriendInfo>();
    /// <summary>
    /// The friends list of the last refresh.
    /// </summary>
    public List<FriendInfo> Friends
    {
        get
        {
            return _friends;
        }
    }

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        // The welcome screen waits for this sign-in before showing its menu.
        if (_instance == this && !_isLoggedIn)
        {
            LoginWithDeviceID();
        }
    }

    /// <summary>
    /// Signs in (creating the account the first time) with this device's id, then reads the display
    /// name and the server time. Raises onProgressConnected once signed in, or
    /// onProgressFailedToConnect.
    /// </summary>
    public void LoginWithDeviceID()
    {
        if (_isLoggingIn)
        {
            return;
        }
        _isLoggingIn = true;

        if (!PlayerPrefs.HasKey(_deviceIdKey))
        {
            PlayerPrefs.SetString(_deviceIdKey, Guid.NewGuid().ToString("N"));
        }
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest { CustomId = PlayerPrefs.GetString(_deviceIdKey), CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
    }

    private void OnLoginSuccess(LoginResult result)
    {
        _playFabId = result.PlayFabId;
        Debug.Log("PlayFab login: " + _playFabId + (result.NewlyCreated ? " (new account)" : string.Empty));

        PlayFabClientAPI.GetTime(new GetTimeRequest(), (timeResult) =>
            {
                _serverTime = timeResult.Time;
                _serverTimeReceivedAt = UnityEngine.Time.unscaledTime;
                _hasServerTime = true;
            }, LogError);

        PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = _playFabId }, (profileResult) =>
            {
                _nickname = profileResult.PlayerProfile.DisplayName;
                LoginDone();
            }, (error) =>
            {
                LogError(error);
                LoginDone();
            });
    }

    private void LoginDone()
    {
        _isLoggingIn = false;
        _isLoggedIn = true;
        if (onProgressConnected != null)
        {
            onProgressConnected();
        }
    }

    private void OnLoginFailure(PlayFabError error)
    {
        LogError(error);
        _isLoggingIn = false;
        if (onProgressFailedToConnect != null)
        {
            onProgressFailedToConnect();
        }
    }

    /// <summary>
    /// Changes the display name. onDone gets null on success, the server's message for a name it
    /// refuses (invalid or taken), and "Unknown" for any other failure.
    /// </summary>
    public void SetDisplayName(string name, Action<string> onDone)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, (result) =>
            {
                _nickname = result.DisplayName;
                onDone(null);
            }, (error) =>
            {
                LogError(error);
                if ((error.Error == PlayFabErrorCode.InvalidParams || error.Error == PlayFabErrorCode.NameNotAvailable) && !string.IsNullOrEmpty(error.ErrorMessage))
                {
                    onDone(error.ErrorMessage);
                }
                else
                {
                    onDone("Unknown");
                }
            });
    }

    /// <summary>
    /// Fetches the friends list and passes it on. On a failure the last list is passed, so callers
    /// that poll keep going.
    /// </summary>
    public void RefreshFriendsList(Action<List<FriendInfo>> onDone)
    {
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), (result) =>
            {
                _friends = result.Friends ?? new List<FriendInfo>();
                onDone(_friends);
            }, (error) =>
            {
                LogError(error);
                onDone(_friends);
            });
    }

    /// <summary>
    /// Answers a friend request through the server's cloud script.
    /// </summary>
    public void ReplyToFriendRequest(string friendPlayFabId, bool accept)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = accept ? "AcceptFriendRequest" : "DenyFriendRequest",
            FunctionParameter = new Dictionary<string, object> { { "FriendPlayFabId", friendPlayFabId } }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, (result) => { }, LogError);
    }

    public void RemoveFriendByID(string id, Action<bool> onDone)
    {
        PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest { FriendPlayFabId = id }, (result) =>
            {
                onDone(true);
            }, (error) =>
            {
                LogError(error);
                onDone(false);
            });
    }

    public void SetTagsToFriend(string id, List<string> tags, Action<bool> onDone)
    {
        PlayFabClientAPI.SetFriendTags(new SetFriendTagsRequest { FriendPlayFabId = id, Tags = tags }, (result) =>
            {
                onDone(true);
            }, (error) =>
            {
                LogError(error);
                onDone(false);
            });
    }

    /// <summary>
    /// Removes the online copy of the character of a deleted save slot.
    /// </summary>
    public void DeleteCharacter(int saveSlot)
    {
        UpdateUserDataRequest request = new UpdateUserDataRequest { KeysToRemove = new List<string> { "Character" + saveSlot } };
        PlayFabClientAPI.UpdateUserData(request, (result) => { }, LogError);
    }

    private void LogError(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
    }
}
