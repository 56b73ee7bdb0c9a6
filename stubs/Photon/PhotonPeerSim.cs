// Stand-in for Photon (classic PUN game server and client): a remote player on the in-process server, driven by the host or a test.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// Made by PhotonNetwork.AddRemotePeer. What it does reaches the local client at once: joining or leaving the local
/// client's room (OnPhotonPlayerConnected / OnPhotonPlayerDisconnected), rooms appearing or changing in the lobby the
/// local client is in (OnReceivedRoomListUpdate), room properties, events (PhotonNetwork.OnEventCall).
/// </summary>
public class PhotonRemotePeer
{
    internal PhotonRemotePeer(PhotonPlayer player)
    {
        Player = player;
        Received = new List<(byte Code, object Content)>();
        RoomPropertyChanges = new List<Hashtable>();
    }

    public PhotonPlayer Player { get; private set; }
    /// <summary>The room the peer is in, null when none.</summary>
    public Room Room { get; internal set; }
    /// <summary>Events the local client raised in the peer's room (content after the registered type's serialize/deserialize).</summary>
    public List<(byte Code, object Content)> Received { get; private set; }
    /// <summary>Every change of its room's properties, as OnPhotonCustomRoomPropertiesChanged would have given them.</summary>
    public List<Hashtable> RoomPropertyChanges { get; private set; }

    /// <summary>A 2-player room in the given lobby (null: default lobby); null name gets a generated id. False when already in a room or the name is taken.</summary>
    public bool CreateRoom(string name, TypedLobby lobby, Hashtable roomProps)
    {
        if (Room != null) return false;
        Room created = PhotonNetwork.NewRoom(name, PhotonNetwork.LobbyName(lobby), 2);
        if (created == null) return false;
        PhotonNetwork.Merge(created.CustomProperties, roomProps);
        Enter(created);
        return true;
    }

    /// <summary>An open, visible room with a free slot in that lobby (null: default lobby).</summary>
    public bool JoinRandomRoom(TypedLobby lobby)
    {
        return Room == null && Enter(PhotonNetwork.FindRandomRoom(PhotonNetwork.LobbyName(lobby)));
    }

    /// <summary>To the local client if it is in the peer's room.</summary>
    public bool RaiseEvent(byte code, object content)
    {
        if (Room == null) return false;
        PhotonNetwork.PeerRaisedEvent(Room, Player, code, content);
        return true;
    }

    public void SetRoomProperties(Hashtable props)
    {
        if (Room != null) PhotonNetwork.RoomPropertiesChanged(Room, props, false);
    }

    public void Leave()
    {
        if (Room == null) return;
        Room left = Room;
        Room = null;
        PhotonNetwork.PeerLeft(left, Player);
    }

    private bool Enter(Room target)
    {
        if (target == null) return false;
        Room = target;
        PhotonNetwork.PeerEntered(target, Player);
        return true;
    }
}
