/*
 * Runs the game's two-player networking over Photon, using a PlayFab token to log in.
 * ConnectToLobby authenticates and connects. OnConnectedToMaster then publishes the player's look
 * and points as custom properties and joins either the player's own lobby or ranked matchmaking.
 * Ranked play joins or else creates a two-seat room in a shared lobby, while an invite creates a
 * room in the invited player's own lobby, where that player finds it and answers through an
 * "Invite" room property. Game bytes leave through SendNetworkMessage as a registered custom type
 * with a server timestamp, which EventCallback turns into a smoothed lag; killASAP and reconnect
 * let a disconnect requested mid-connection finish and then reconnect.
 */
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonMultiplayerAPI : MultiplayerAPI
{
    /// <summary>
    /// Connect sets Ranked, InvitePlayer sets Inviting, and Invited is set when a room appears in
    /// the player's own lobby; the value decides how room joins, property changes and departures
    /// are handled.
    /// </summary>
    public enum GameType{None, Ranked, Inviting, Invited}
        
    public GameType gameType { get; private set; }
        
    public delegate void OnProgressUpdate();
    public event OnProgressUpdate onProgressConnected;
    public event OnProgressUpdate onProgressFailedToConnect;
    public event OnProgressUpdate onOpponentFindFail;
    public event OnProgressUpdate onReadyPressedByBoth;
    public event OnProgressUpdate onUpdatedFriendsList;
    public event OnProgressUpdate onReceivedInvite;
    public event OnProgressUpdate onInviteRejected;
    public event OnProgressUpdate onOtherDisconnected;
    public event OnProgressUpdate onPlayerDisconnected;
    
    /// <summary>
    /// True from Connect until a second player is in the room or matchmaking stops;
    /// OnConnectedToMaster uses it to choose ranked search over the own lobby.
    /// </summary>
    private bool isMatchmaking = false;
    private bool triedSameRank = false;
    private bool isConnectedToMasterServer = false;

    public bool IsMatchmaking { get { return isMatchmaking; } }
    public bool IsConnecting { get; private set; }

    public bool IsDisconnecting
    {
        // True as soon as Disconnect is called, even before Photon reports the Disconnecting
        // state.
        get { return killASAP || PhotonNetwork.connectionStateDetailed == ClientState.Disconnecting; }
    }

    public override int Connections
    {
        // Reads the current room, so the client has to be in a room.
        get { return PhotonNetwork.room.PlayerCount; }
    }

    public override NetworkPlayer NetworkPlayer { get { return Network.player; } }

    public override float SendRate { get; set; }

    /// <summary>
    /// Set by Disconnect; if a connection completes after that, OnConnectedToMaster drops it
    /// instead of continuing.
    /// </summary>
    private bool killASAP = false;
    /// <summary>
    /// Set when ConnectToLobby runs while a disconnect is pending, so OnDisconnectedFromPhoton
    /// connects again once that disconnect completes.
    /// </summary>
    private bool reconnect = false;
    /// <summary>
    /// Smoothed delay in milliseconds, kept by EventCallback from message timestamps.
    /// </summary>
    private int lag;

    // Singleton
    public static PhotonMultiplayerAPI Instance { get; private set; }

    private void Awake()
    {
        // Only the first instance becomes Instance; later ones keep running but can't be reached
        // through it.
        if (Instance != null)
            return;

        Instance = this;
    }

    private void Start ()
    {
        // Make sure Photon knows one object that can receive RPCs
        PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>() { gameObject };

        // Custom game event register
        PhotonPeer.RegisterType(typeof(PNetworkMessage), 77, SerializeMessage, DeserializeMessage);
        // Every incoming Photon event, including the type 77 messages, arrives through
        // EventCallback.
        PhotonNetwork.OnEventCall += EventCallback;
    }

    private void LateUpdate()
    {
        // Flushes queued outgoing commands every frame while in a room.
        if(PhotonNetwork.connected && PhotonNetwork.inRoom)
            PhotonNetwork.SendOutgoingCommands();
    }

    public void ConnectToLobby()
    {
        Debug.Log("Connect to lobby");
        gameType = GameType.None;

        // A disconnect is still pending, so rather than cancel it, the connect is deferred until
        // OnDisconnectedFromPhoton.
        if (killASAP)
        {
            killASAP = false;
            reconnect = true;
        }

        // An existing or pending connection only needs the individual lobby; otherwise a PlayFab
        // token is fetched first and the chain continues in OnPhotonAuthenticationSuccess.
        if (PhotonNetwork.connecting || PhotonNetwork.connected)
        {
            JoinIndividualLobby();
            return;
        }

        IsConnecting = true;
        PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest()
        {
            PhotonApplicationId = "YOUR_PHOTON_APP_ID" // this is the application id for the NinjaFight
        }, OnPhotonAuthenticationSuccess, OnPlayFabError);
    }

    public void ReplyToInvite(bool accept)
    {
        // The property change reaches both clients through OnPhotonCustomRoomPropertiesChanged;
        // accepting also reports the connection locally at once.
        PhotonNetwork.room.SetCustomProperties(new Hashtable() { { "Invite", accept } });
        if(accept) RaiseOnPlayerConnectedToServer(new NetworkPlayer());
    }

    public void InvitePlayer(string id)
    {
        gameType = GameType.Inviting;
        // The lobby is named by the invited player's id, the same name that player joins in
        // JoinIndividualLobby, so the room shows up in that player's room list.
        TypedLobby lobby = new TypedLobby(id, LobbyType.Default);
        // Two seats and zero TTLs, so the room is removed as soon as it empties.
        PhotonNetwork.CreateRoom(null, new RoomOptions() {MaxPlayers = 2, CleanupCacheOnLeave = false, EmptyRoomTtl = 0, PlayerTtl = 0}, lobby);
    }

    /// <summary>
    /// Alpha is dropped; Vector3ToColor gives it back as 1.
    /// </summary>
    public static Vector3 ColorToVector3(Color c)
    {
        return new Vector3(c.r, c.g, c.b);
    }

    public static Color Vector3ToColor(Vector3 v)
    {
        return new Color(v.x, v.y, v.z);
    }

    public override void Connect(string ip, int port)
    {
        gameType = GameType.Ranked;
        isMatchmaking = true;
        triedSameRank = false;

        // Leaving returns the client to the master server, where OnConnectedToMaster sees
        // isMatchmaking still true and calls Connect again outside any room.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
            return;
        }

        // Ranked rooms are created in this lobby (OnPhotonRandomJoinFailed), so they are searched there.
        TypedLobby lobby = new TypedLobby("Ranked", LobbyType.Default);
        // Max players 0 with no expected properties matches any room; if none is found,
        // OnPhotonRandomJoinFailed creates one.
        PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, lobby, null);
    }

    public override bool Disconnect()
    {
        // Set even when not connected, so a connection still in progress is dropped in
        // OnConnectedToMaster.
        killASAP = true;
        Debug.Log("DISCONNECT: " + PhotonNetwork.connected);

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
            StopAllCoroutines();
            isMatchmaking = false;
            return true;
        }

        return false;
    }

    public override int GetLastPing()
    {
        return lag;
    }

    /// <summary>
    /// LAN discovery isn't available through Photon, so the error is raised right away.
    /// </summary>
    public override void FindLanGames()
    {
        RaiseOnLanGamesDiscoveryError(NetworkConnectionError.ConnectionFailed);
    }

    public override NetworkState GetConnectionState()
    {
        if (!PhotonNetwork.inRoom)
            return NetworkState.Disconnected;
        else
        {
            // The master client acts as Server, every other room member as Client.
            if (PhotonNetwork.isMasterClient)
                return NetworkState.Server;
            else
                return NetworkState.Client;
        }
    }

    /// <summary>
    /// No server can be started here, so the error is raised right away.
    /// </summary>
    public override void StartServer(int maxConnections, int listenPort, bool useNat)
    {
        RaiseOnServerInitializationError(NetworkConnectionError.ConnectionFailed);
        return;
    }

    public override bool StopServer()
    {
        return true;
    }

    protected override bool SendNetworkMessage(byte[] bytes)
    {
        // Only other players receive the event; the sender doesn't get its own message back.
        RaiseEventOptions options = new RaiseEventOptions() {Receivers = ReceiverGroup.Others};
        PNetworkMessage customObject = new PNetworkMessage() { message = bytes, timestamp = PhotonNetwork.ServerTimestamp };
        // The message's first byte doubles as the Photon event code, so bytes must be non-empty;
        // the send is reliable.
        return PhotonNetwork.RaiseEvent(bytes[0], customObject, true, options);
    }

    /// <summary>
    /// Layout is a 4-byte timestamp followed by the raw message bytes with no length prefix;
    /// DeserializeMessage depends on this and takes everything after the timestamp.
    /// </summary>
    byte[] SerializeMessage(object customObject)
    {
        PNetworkMessage networkMessage = (PNetworkMessage)customObject;
        using(var m = new MemoryStream())
        {
            using(var bw = new BinaryWriter(m))
            {
                bw.Write(networkMessage.timestamp);
                bw.Write(networkMessage.message);
            }

            return m.ToArray();
        }
    }

    object DeserializeMessage(byte[] serializedCustomObject)
    {
        PNetworkMessage networkMessage = new PNetworkMessage();
        using(var m = new MemoryStream(serializedCustomObject))
        {
            using(var br = new BinaryReader(m))
            {
                networkMessage.timestamp = br.ReadInt32();
                // For a 10-byte payload, 14 bytes arrive: 4 for the timestamp, and the remaining
                // 10 become the message.
                networkMessage.message = br.ReadBytes((int)(m.Length - m.Position));
            }

        }

        return networkMessage;
    }

    void JoinIndividualLobby()
    {
        // The lobby is named by the player's own user id, so rooms from InvitePlayer land here.
        TypedLobby lobby = new TypedLobby(PhotonNetwork.player.UserId, LobbyType.Default);
        PhotonNetwork.JoinLobby(lobby);
    }

    public void StopMatchmaking()
    {
        isMatchmaking = false;
        StopAllCoroutines();

        // Leaving returns to the master server, where OnConnectedToMaster joins the own lobby
        // because isMatchmaking is now false.
        if(PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();
    }

    #region Photon/PlayFab Handlers

    void OnPhotonAuthenticationSuccess(GetPhotonAuthenticationTokenResult authResult)
    {
        Debug.Log("OnPhotonAuthenticationSuccess");
        // Photon custom authentication with the PlayFab id as user name and the PlayFab-issued
        // token; the version string passed to ConnectUsingSettings keeps clients of different
        // versions apart.
        PhotonNetwork.AuthValues = new AuthenticationValues(PlayFabManager.Instance.PlayFabID);
        PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
        PhotonNetwork.AuthValues.AddAuthParameter("username", PlayFabManager.Instance.PlayFabID);
        PhotonNetwork.AuthValues.AddAuthParameter("token", authResult.PhotonCustomAuthenticationToken);
        PhotonNetwork.ConnectUsingSettings(PlayFabManager.Instance.multiplayerSettings.version.ToString());
    }

    public void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster");

        // Disconnect was requested while the connection was still being made: nothing more is
        // done on the closing client.
        if (killASAP)
        {
            PhotonNetwork.Disconnect();
            killASAP = false;
            IsConnecting = false;
            return;
        }

        IsConnecting = false;
        reconnect = false;
        isConnectedToMasterServer = true;

        PhotonNetwork.player.NickName = PlayFabManager.Instance.Nickname;

        // Equipment colors are flattened into r,g,b triples: two colors give six floats, with
        // color i at positions 3i to 3i+2.
        List<float> color = new List<float>();
        for (int i = 0; i < SaveManager.Instance.GameData.EquipmentColor.Length; ++i)
        {
            Color c = SaveManager.Instance.GameData.EquipmentColor[i].Color;
            color.Add(c.r); color.Add(c.g); color.Add(c.b);
        }

        // Empty equipment slots are sent as id -1.
        Hashtable info = new Hashtable()
        {
            {"class", SaveManager.Instance.GameData.Class},
            {"equipmentColor", color.ToArray()},
            {"helmet", SaveManager.Instance.GameData.HelmetEquipment == null ? -1 : SaveManager.Instance.GameData.HelmetEquipment.Id},
            {"left", SaveManager.Instance.GameData.LeftWeaponEquipment == null ? -1 : SaveManager.Instance.GameData.LeftWeaponEquipment.Id},
            {"right", SaveManager.Instance.GameData.RightWeaponEquipment == null ? -1 : SaveManager.Instance.GameData.RightWeaponEquipment.Id},
            {"armor", SaveManager.Instance.GameData.ArmorEquipment == null ? -1 : SaveManager.Instance.GameData.ArmorEquipment.Id},
            {"accessory", SaveManager.Instance.GameData.AccessoryEquipment == null ? -1 : SaveManager.Instance.GameData.AccessoryEquipment.Id},
            {"hair", SaveManager.Instance.GameData.Hair},
            {"hairColor", ColorToVector3(SaveManager.Instance.GameData.HairColor.Color)},
            {"skinColor", ColorToVector3(SaveManager.Instance.GameData.Skin.Color)},
            {"points", SaveManager.Instance.GameData.MultiplayerXP}
        };

        PhotonNetwork.SetPlayerCustomProperties(info);

        // Matchmaking that was in progress, for instance after Connect left a room, resumes here.
        if (!isMatchmaking)
        {
            // Join individual lobby
            JoinIndividualLobby();
        }
        else
            Connect(null, 0);
    }

    private void OnPlayFabError(PlayFabError playFabError)
    {
        Debug.LogError("Could not get auth token from PlayFAB: " + playFabError.GenerateErrorReport());
        IsConnecting = false;
        if (onProgressFailedToConnect != null)
            onProgressFailedToConnect();
    }

    void OnJoinedLobby()
    {
        Debug.Log(" OnJoinedLobby() was called by PUN");
        // Cleared because the client is now in a lobby rather than only on the master server.
        isConnectedToMasterServer = false;

        // Progress is reported only outside matchmaking.
        if (!isMatchmaking && onProgressConnected != null)
            onProgressConnected();
    }

    private void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        IsConnecting = false;
        Debug.LogError("Could not connect to photon: " + cause);
        if (onProgressFailedToConnect != null)
            onProgressFailedToConnect();
    }

    void EventCallback(byte eventCode, object content, int senderId)
    {
        PNetworkMessage pMsg = (PNetworkMessage)content;
        // Delay is the current server timestamp minus the sender's, in milliseconds.
        int lagNow = PhotonNetwork.ServerTimestamp - pMsg.timestamp;

        // A lag of 0 or 1 counts as unset and is replaced outright; otherwise each sample gets a
        // quarter weight: lag 100 and sample 200 give (300 + 200) / 4 = 125, in integer division.
        if (lag <= 1)
            lag = lagNow;
        else
            lag = (3 * lag + lagNow) / 4;

        RaiseOnMessageReceived(pMsg.message, new NetworkMessageInfo());

        // The check uses the raw sample, but the message prints the smoothed value.
        if (lagNow > 500)
            Debug.LogError("Huge lag: " + lag  + "ms!");
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // No open ranked room was found, so this client creates one in the same Ranked lobby for
        // the next player searching.
        RoomOptions ro = new RoomOptions();
        ro.MaxPlayers = 2;
        ro.CleanupCacheOnLeave = false;
        ro.EmptyRoomTtl = 0;
        ro.PlayerTtl = 0;
        TypedLobby lobby = new TypedLobby("Ranked", LobbyType.Default);

        PhotonNetwork.CreateRoom(null, ro, lobby);
    }

    private void OnCreatedRoom()
    {
        // The creating client counts as server until an opponent joins.
        RaiseOnServerStarted();
    }

    private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.LogError("Could not create room");
        if(onOpponentFindFail != null)
            onOpponentFindFail();
    }

    void OnJoinedRoom()
    {
        Debug.Log("Room joined. Players = " + PhotonNetwork.room.PlayerCount + " Room ID: " + PhotonNetwork.room.Name);

        // A count of 2 means this client joined a waiting room; hiding and closing it keeps a
        // third player out. Ranked joins start the match, invite joins tell the invited player.
        if (PhotonNetwork.room.PlayerCount == 2)
        {
            PhotonNetwork.room.IsVisible = false;
            PhotonNetwork.room.IsOpen = false;
            if (gameType == GameType.Ranked)
            {
                isMatchmaking = false;
                RaiseOnPlayerConnectedToServer(new NetworkPlayer());
            }
            else
            {
                if (onReceivedInvite != null)
                    onReceivedInvite();
            }
        }
            

    }

    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("Player joined: " + newPlayer.ID);
        
        // Fires on the room creator when the opponent arrives; invite rooms wait for the Invite
        // property instead.
        if (PhotonNetwork.room.PlayerCount == 2 && gameType == GameType.Ranked)
        {
            isMatchmaking = false;
            RaiseOnServerConnectionSuccess();
        }
    }

    void OnUpdatedFriendList()
    {
        if (onUpdatedFriendsList != null)
            onUpdatedFriendsList();
    }

    void OnReceivedRoomListUpdate()
    {
        // Rooms are only created in a player's own lobby by invites, so any listed room is treated
        // as an invite.
        if(PhotonNetwork.GetRoomList().Length > 0)
        {
            gameType = GameType.Invited;
            PhotonNetwork.JoinRandomRoom();
        }
    }

    void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        foreach(var prop in propertiesThatChanged)
        {
            if(prop.Key.Equals("Invite"))
            {
                // Both clients see the answer; a rejection sends both out of the room, but only
                // the inviter reports it.
                if((bool)prop.Value)
                {
                    RaiseOnServerConnectionSuccess();
                }
                else
                {
                    PhotonNetwork.LeaveRoom();
                    if(gameType == GameType.Inviting && onInviteRejected != null)
                        onInviteRejected();
                }
            }
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // During an invite, the other player leaving counts as a rejection and the player leaves the
        // room, back to the master server, where OnConnectedToMaster joins the player's own lobby;
        // in other games it ends the session.
        if (gameType == GameType.Inviting || gameType == GameType.Invited)
        {
            if (onInviteRejected != null)
                onInviteRejected();

            PhotonNetwork.LeaveRoom();
        }
        else
        {
            // In a ranked game the opponent leaving ends this client's session too.
            if (onOtherDisconnected != null)
                onOtherDisconnected();

            Disconnect();
        }
        
    }

    void OnDisconnectedFromPhoton()
    {
        Debug.Log("OnDisconnectedFromPhoton");

        // A reconnect requested during the disconnect starts a fresh connection instead of
        // reporting the loss.
        if (reconnect)
        {
            Debug.Log("RECONNECTING");
            reconnect = false;
            killASAP = false;
            ConnectToLobby();
        }
        else
        {
            if (onPlayerDisconnected != null)
                onPlayerDisconnected();
        }
    }

    #endregion

    /// <summary>
    /// Payload of custom type 77: the game message plus the sender's server timestamp.
    /// </summary>
    public class PNetworkMessage
    {
        public byte[] message;
        public int timestamp;
    }
}
