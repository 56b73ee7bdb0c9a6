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

    /// <summary>
    /// Rebuilds the rows from PlayFabManager's last friends list. Rejected entries, which the lobby
    /// removes, get no row. A friend counts as accepted once either side's entry says so, and as
    /// online while this player is connected to the game server, where invites are delivered.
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
            row.SetOnline(PhotonNetwork.connected);
            if (_invitedId != null)
            {
                row.SetInvited(_invitedId);
            }
            _rows.Add(row);
        }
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
