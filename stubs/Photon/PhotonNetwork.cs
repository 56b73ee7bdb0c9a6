// Stand-in for Photon (classic PUN game server and client): PhotonNetwork talking to an in-process server (rooms, lobbies, properties, events).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The local client and an in-process server. Callbacks (OnConnectedToMaster, OnJoinedRoom, ...) go by method name
/// (GameObject.SendMessage) to the objects in SendMonoMessageTargets, in PUN's order: synchronously, before the call that
/// caused them returns, except the answers to the client's own room-property changes and to FindFriends, on the next frame. Lobby rule: JoinRandomRoom() and CreateRoom(..., null) use the lobby the client joined
/// with JoinLobby (left again by entering a room), otherwise the default lobby, as classic PUN does.
/// Other players are peers the host adds with AddRemotePeer.
/// </summary>
public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Called for every event another player raises in the local client's room.</summary>
    public static EventCallback OnEventCall;
    public static HashSet<GameObject> SendMonoMessageTargets;
    public static AuthenticationValues AuthValues;

    private static readonly List<Room> Rooms = new List<Room>();
    private static readonly List<PhotonRemotePeer> Peers = new List<PhotonRemotePeer>();
    private static PhotonPlayer _local = new PhotonPlayer(null, null, null);
    private static Room _room;
    private static string _lobby;
    private static ClientState _state = ClientState.PeerCreated;

    static PhotonNetwork()
    {
        Host.Resetting += Reset;
    }

    public static bool connected
    {
        get { return _state == ClientState.ConnectedToMaster || _state == ClientState.JoinedLobby || _state == ClientState.Joined; }
    }

    public static bool connecting { get { return _state == ClientState.ConnectingToMasterserver; } }
    public static bool inRoom { get { return _room != null; } }
    public static ClientState connectionStateDetailed { get { return _state; } }
    public static Room room { get { return _room; } }
    public static PhotonPlayer player { get { return _local; } }
    public static bool isMasterClient { get { return _room != null && _room.MasterClientId == _local.ID; } }
    /// <summary>The game server's last answer to FindFriends; null before the first.</summary>
    public static List<FriendInfo> Friends { get; private set; }
    /// <summary>Milliseconds; wraps around like the server's clock.</summary>
    public static int ServerTimestamp { get { return Environment.TickCount; } }

    public static PhotonPlayer[] otherPlayers
    {
        get { return _room == null ? new PhotonPlayer[0] : _room.Players.FindAll(p => p != _local).ToArray(); }
    }

    /// <summary>Host/test: another player on the server.</summary>
    public static PhotonRemotePeer AddRemotePeer(string userId, string nickName, Hashtable props)
    {
        PhotonRemotePeer peer = new PhotonRemotePeer(new PhotonPlayer(userId, nickName, props));
        Peers.Add(peer);
        return peer;
    }

    /// <summary>The user id is AuthValues.UserId, or a new GUID when none is set.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (_state != ClientState.PeerCreated && _state != ClientState.Disconnected)
        {
            Debug.LogError("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + _state);
            return false;
        }
        _local.UserId = AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId) ? AuthValues.UserId : Guid.NewGuid().ToString();
        _state = ClientState.ConnectedToMaster;
        Send("OnConnectedToMaster", null);
        return true;
    }

    public static void Disconnect()
    {
        if (!connected) return;
        ExitRoom();
        _lobby = null;
        _state = ClientState.Disconnected;
        Send("OnDisconnectedFromPhoton", null);
    }

    /// <summary>OnJoinedLobby, then OnReceivedRoomListUpdate with the lobby's rooms. False (silently, as PUN) unless on the master server.</summary>
    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connected || _room != null) return false;
        string lobby = LobbyName(typedLobby);
        _lobby = lobby;
        _state = ClientState.JoinedLobby;
        Send("OnJoinedLobby", null);
        if (_room == null && _lobby == lobby) Send("OnReceivedRoomListUpdate", null);
        return true;
    }

    /// <summary>Visible rooms of the lobby the client is in; empty outside a lobby.</summary>
    public static Room[] GetRoomList()
    {
        if (_room != null || _lobby == null) return new Room[0];
        return Rooms.FindAll(r => r.Lobby == _lobby && r.IsVisible).ToArray();
    }

    /// <summary>A null name gets a generated id. OnCreatedRoom then OnJoinedRoom; OnPhotonCreateRoomFailed if the name is taken.</summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!OnMasterServer("CreateRoom()")) return false;
        string lobby = typedLobby != null ? LobbyName(typedLobby) : (_lobby ?? "");
        Room created = NewRoom(roomName, lobby, roomOptions != null ? roomOptions.MaxPlayers : (byte)0);
        if (created == null)
        {
            Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
            return true;
        }
        EnterRoom(created);
        Send("OnCreatedRoom", null);
        if (_room == created) Send("OnJoinedRoom", null);
        return true;
    }

    /// <summary>First open, visible room with a free slot in the current lobby (else the default lobby).</summary>
    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null);
    }

    /// <summary>As JoinRandomRoom(), in the given lobby when one is given. Only the lobby is used here: the properties must be null, the player count 0 (any), no SQL filter.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!OnMasterServer("JoinRandomRoom()")) return false;
        Room found = FindRandomRoom(typedLobby != null ? LobbyName(typedLobby) : (_lobby ?? ""));
        if (found == null)
        {
            Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
            return true;
        }
        EnterRoom(found);
        Send("OnJoinedRoom", null);
        return true;
    }

    /// <summary>Back on the master server (not in a lobby): OnConnectedToMaster.</summary>
    public static bool LeaveRoom()
    {
        if (_room == null)
        {
            Debug.LogError("PhotonNetwork.LeaveRoom() failed: not in a room.");
            return false;
        }
        ExitRoom();
        _state = ClientState.ConnectedToMaster;
        Send("OnConnectedToMaster", null);
        return true;
    }

    /// <summary>Asks the master server which of these users have a client connected (the peers): on the next frame the
    /// answer fills Friends, then OnUpdatedFriendList.</summary>
    public static bool FindFriends(string[] friendsToFind)
    {
        if (!OnMasterServer("FindFriends()")) return false;
        List<FriendInfo> answer = new List<FriendInfo>();
        foreach (string id in friendsToFind)
        {
            answer.Add(new FriendInfo { UserId = id, IsOnline = Peers.Exists(peer => peer.Player.UserId == id) });
        }
        Host.NextFrame(() =>
        {
            if (!connected) return;
            Friends = answer;
            Send("OnUpdatedFriendList", null);
        });
        return true;
    }

    /// <summary>Merges into the local player's properties (null removes a key); others in the room see the same player.</summary>
    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        Merge(_local.CustomProperties, customProperties);
    }

    /// <summary>Nothing is queued: everything reaches the server when called.</summary>
    public static void SendOutgoingCommands()
    {
    }

    /// <summary>Delivers to the other players in the room (every peer's Received); false outside a room.</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (_room == null)
        {
            Debug.LogError("RaiseEvent(" + eventCode + ") failed. Your event is not being sent! Check if your are in a Room");
            return false;
        }
        foreach (PhotonRemotePeer peer in Peers.ToArray())
        {
            if (peer.Room == _room) peer.Received.Add((eventCode, PhotonPeer.Transfer(eventContent)));
        }
        return true;
    }

    // ---- server side, used by Room and PhotonRemotePeer ----

    internal static string LobbyName(TypedLobby lobby)
    {
        return lobby == null || lobby.Name == null ? "" : lobby.Name;
    }

    internal static Room NewRoom(string name, string lobby, byte maxPlayers)
    {
        name = name ?? Guid.NewGuid().ToString();
        if (Rooms.Exists(r => r.Name == name)) return null;
        Room created = new Room(name, lobby, maxPlayers);
        Rooms.Add(created);
        return created;
    }

    internal static Room FindRandomRoom(string lobby)
    {
        return Rooms.Find(r => r.Lobby == lobby && r.IsVisible && r.CanJoin);
    }

    internal static void PeerEntered(Room target, PhotonPlayer peer)
    {
        target.Add(peer);
        if (_room == target) Send("OnPhotonPlayerConnected", peer);
        RoomListChanged(target);
    }

    internal static void PeerLeft(Room left, PhotonPlayer peer)
    {
        RemovePlayer(left, peer);
        if (_room == left) Send("OnPhotonPlayerDisconnected", peer);
        RoomListChanged(left);
    }

    internal static void PeerRaisedEvent(Room source, PhotonPlayer sender, byte eventCode, object content)
    {
        if (_room == source && OnEventCall != null) OnEventCall(eventCode, PhotonPeer.Transfer(content), sender.ID);
    }

    /// <summary>Peers in the room record the change first; then the local client's callback (it may leave the room).</summary>
    internal static void RoomPropertiesChanged(Room changed, Hashtable properties, bool fromLocal)
    {
        Merge(changed.CustomProperties, properties);
        foreach (PhotonRemotePeer peer in Peers.ToArray())
        {
            if (peer.Room == changed) peer.RoomPropertyChanges.Add(Copy(properties));
        }
        Hashtable copy = Copy(properties);
        Action deliver = () => { if (_room == changed) Send("OnPhotonCustomRoomPropertiesChanged", copy); };
        if (fromLocal) Host.NextFrame(deliver);
        else deliver();
    }

    /// <summary>A client sitting in the room's lobby gets OnReceivedRoomListUpdate.</summary>
    internal static void RoomListChanged(Room changed)
    {
        if (_room == null && _lobby != null && _lobby == changed.Lobby) Send("OnReceivedRoomListUpdate", null);
    }

    internal static void Merge(Hashtable target, Hashtable changes)
    {
        if (changes == null) return;
        foreach (var entry in changes)
        {
            if (entry.Value == null) target.Remove(entry.Key);
            else target[entry.Key] = entry.Value;
        }
    }

    private static Hashtable Copy(Hashtable source)
    {
        Hashtable copy = new Hashtable();
        if (source != null) foreach (var entry in source) copy[entry.Key] = entry.Value;
        return copy;
    }

    private static bool OnMasterServer(string operation)
    {
        if (connected && _room == null) return true;
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations (state " + _state + ").");
        return false;
    }

    private static void EnterRoom(Room target)
    {
        _lobby = null;
        _room = target;
        _state = ClientState.Joined;
        target.Add(_local);
    }

    private static void ExitRoom()
    {
        if (_room == null) return;
        Room left = _room;
        _room = null;
        RemovePlayer(left, _local);
    }

    private static void RemovePlayer(Room from, PhotonPlayer leaving)
    {
        from.Remove(leaving);
        if (from.PlayerCount == 0) Rooms.Remove(from);
    }

    private static void Send(string method, object argument)
    {
        if (SendMonoMessageTargets == null) return;
        foreach (GameObject target in new List<GameObject>(SendMonoMessageTargets))
        {
            if (target == null) continue;
            if (argument == null) target.SendMessage(method);
            else target.SendMessage(method, argument);
        }
    }

    private static void Reset()
    {
        Peers.ForEach(peer => peer.Room = null);
        Peers.Clear();
        Rooms.Clear();
        _local = new PhotonPlayer(null, null, null);
        _room = null;
        _lobby = null;
        _state = ClientState.PeerCreated;
        Friends = null;
        OnEventCall = null;
        SendMonoMessageTargets = null;
        AuthValues = null;
    }
}
