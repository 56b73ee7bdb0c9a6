// Stand-in for Photon (classic PUN game server and client): players, rooms, lobbies, friends' online state and the option/enum types of the classic API.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    internal PhotonPlayer(string userId, string nickName, Hashtable properties)
    {
        ID = -1;
        UserId = userId;
        NickName = nickName;
        CustomProperties = new Hashtable();
        PhotonNetwork.Merge(CustomProperties, properties);
    }

    /// <summary>Actor number in the current (or last) room; -1 before joining one.</summary>
    public int ID { get; internal set; }
    public string NickName { get; set; }
    public string UserId { get; internal set; }
    public Hashtable CustomProperties { get; private set; }
}

/// <summary>A room on the stand-in server; the local client and the peers in it share this object.</summary>
public class Room
{
    private bool _isOpen = true;
    private bool _isVisible = true;
    private int _nextActor = 1;
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    internal int MasterClientId;

    internal Room(string name, string lobby, byte maxPlayers)
    {
        Name = name;
        Lobby = lobby;
        MaxPlayers = maxPlayers;
        CustomProperties = new Hashtable();
    }

    public string Name { get; private set; }
    /// <summary>Name of the lobby that lists the room ("" for the default lobby).</summary>
    public string Lobby { get; private set; }
    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers { get; private set; }
    public int PlayerCount { get { return Players.Count; } }
    public Hashtable CustomProperties { get; private set; }
    public bool IsOpen { get { return _isOpen; } set { _isOpen = value; PhotonNetwork.RoomListChanged(this); } }
    public bool IsVisible { get { return _isVisible; } set { _isVisible = value; PhotonNetwork.RoomListChanged(this); } }
    internal bool CanJoin { get { return _isOpen && (MaxPlayers == 0 || Players.Count < MaxPlayers); } }

    /// <summary>Merges the values (null removes a key); everyone in the room gets the change, the sender included:
    /// the local client on the next frame, when the server's answer arrives.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonNetwork.RoomPropertiesChanged(this, propertiesToSet, true);
    }

    /// <summary>The first player is master client.</summary>
    internal void Add(PhotonPlayer player)
    {
        player.ID = _nextActor++;
        Players.Add(player);
        if (Players.Count == 1) MasterClientId = player.ID;
    }

    /// <summary>The lowest remaining actor becomes master client.</summary>
    internal void Remove(PhotonPlayer player)
    {
        Players.Remove(player);
        if (player.ID == MasterClientId && Players.Count > 0) MasterClientId = Players[0].ID;
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool CleanupCacheOnLeave = true;
    public int EmptyRoomTtl;
    public int PlayerTtl;
}

public enum LobbyType { Default }

public enum MatchmakingMode { FillRoom }

public class TypedLobby
{
    public TypedLobby(string name, LobbyType type) { Name = name; }

    public string Name { get; private set; }
}

public enum ReceiverGroup { Others }

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

public enum CustomAuthenticationType { Custom }

public class AuthenticationValues
{
    public AuthenticationValues(string userId) { UserId = userId; }

    public string UserId { get; set; }
    public CustomAuthenticationType AuthType { get; set; }

    /// <summary>Not kept: the stand-in server checks no token.</summary>
    public void AddAuthParameter(string key, string value)
    {
    }
}

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joined, Disconnecting, Disconnected }

/// <summary>Never raised: the stand-in server always takes the connection.</summary>
public enum DisconnectCause { }

namespace ExitGames.Client.Photon
{
    /// <summary>A user's online state, as the master server answers FindFriends. PUN declares it in the global namespace,
    /// where it would hide PlayFab.ClientModels.FriendInfo, which the game names; here it lives beside Hashtable.</summary>
    public class FriendInfo
    {
        public string UserId { get; internal set; }
        public bool IsOnline { get; internal set; }
    }
}
