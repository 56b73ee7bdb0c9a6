using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

/// <summary>
/// The lobby's friends list: one FriendPanel row per friend of the last PlayFab refresh, built from
/// a row template, plus the invite state shared by all rows.
/// </summary>
public class FriendListViewer : MonoBehaviour
{
    [SerializeField]
    private FriendPanel _rowTemplate;
    [SerializeField]
    private Transform _rowsParent;
    [SerializeField]
    private MultiplayerManager _multiplayerManager;

    private List<FriendPanel> _rows = new List<FriendPanel>();
    private string _invitedId;

    void Start()
    {
        PhotonMultiplayerAPI.Instance.onUpdatedFriendsList += ShowOnlineFriends;
    }

    void OnDestroy()
    {
        if (PhotonMultiplayerAPI.Instance)
        {
            PhotonMultiplayerAPI.Instance.onUpdatedFriendsList -= ShowOnlineFriends;
        }
    }

    /// <summary>
    /// Rebuilds the rows from PlayFabManager's last friends list. Rejected entries, which the lobby
    /// removes, get no row. A friend counts as accepted once either side's entry says so, and as
    /// online as the game server last answered; the server is asked again, from the master server
    /// (it answers through PhotonMultiplayerAPI.onUpdatedFriendsList).
    /// </summary>
    public void ShowFriends()
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            Destroy(_rows[i].gameObject);
        }
        _rows.Clear();

        foreach (FriendInfo friend in PlayFabManager.Instance.Friends)
        {
            if (friend.Tags != null && friend.Tags.Contains("Rejected"))
            {
                continue;
            }
            bool accepted = friend.Tags != null && (friend.Tags.Contains("Accepted") || friend.Tags.Contains("NewAccepted"));

            FriendPanel row = Instantiate(_rowTemplate, _rowsParent);
            row.gameObject.SetActive(true);
            row.multiplayerMenu = _multiplayerManager;
            row.Setup(friend.TitleDisplayName, friend.FriendPlayFabId, accepted);
            row.SetOnline(IsOnline(friend.FriendPlayFabId));
            if (_invitedId != null)
            {
                row.SetInvited(_invitedId);
            }
            _rows.Add(row);
        }

        if (PhotonNetwork.connected && !PhotonNetwork.inRoom)
        {
            PhotonNetwork.FindFriends(_rows.ConvertAll(row => row.PhotonID).ToArray());
        }
    }

    /// <summary>
    /// Sets each row from the game server's answer.
    /// </summary>
    void ShowOnlineFriends()
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            _rows[i].SetOnline(IsOnline(_rows[i].PhotonID));
        }
    }

    static bool IsOnline(string id)
    {
        return PhotonNetwork.Friends != null && PhotonNetwork.Friends.Exists(friend => friend.UserId == id && friend.IsOnline);
    }

    /// <summary>
    /// Marks the invited friend on every row; null clears the invite.
    /// </summary>
    public void SetInvite(string id)
    {
        _invitedId = id;
        for (int i = 0; i < _rows.Count; i++)
        {
            _rows[i].SetInvited(id);
        }
    }
}
