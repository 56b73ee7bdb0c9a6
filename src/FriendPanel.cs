/*
 * Drives one row of the friend list: it stores the friend's name and Photon id and works out the
 * invite button's label and clickability from four flags. Setup, SetOnline, Invite and SetInvited
 * each change one or more flags and then call SetButtonText, so the button follows the latest
 * call. Invite hands the id to the multiplayer menu, which sends the invite.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendPanel : MonoBehaviour
{
	public MultiplayerManager	multiplayerMenu;
    public Text	friendName;
    public Button inviteButton;
    public Text	inviteButtonText;

	public string PhotonID{ get; private set; }

    /// <summary>
    /// True once the friendship has been accepted; while false the row shows REQUESTED.
    /// </summary>
    private bool accepted;
    private bool online;
    /// <summary>
    /// Set when this friend has an invite from us outstanding.
    /// </summary>
    private bool invited;
    /// <summary>
    /// Set when some other friend holds the outstanding invite, which keeps this row's INVITE
    /// button disabled.
    /// </summary>
    private bool otherInvited;

    // Use this for initialization
    void Start ()
    {
        // Start runs after Setup/SetOnline, so the button keeps the state they gave it.
        SetButtonText();
    }

    public void Setup(string name, string photonID, bool accepted)
    {
        this.friendName.text = name;
        this.PhotonID = photonID;
        this.accepted = accepted;

        SetButtonText();
    }

    public void SetOnline(bool online)
    {
        this.online = online;
        SetButtonText();
    }

    public void Invite()
    {
        multiplayerMenu.InvitePlayer(PhotonID);
        invited = true;

        SetButtonText();
    }

    /// <summary>
    /// A null id clears both flags. This panel's own id marks it invited. Any other id only sets
    /// otherInvited and leaves invited as it was.
    /// </summary>
    public void SetInvited(string id)
    {
        if (id == null)
        {
            invited = false;
            otherInvited = false;
        }
        else
        {
            if (id == PhotonID)
            {
                invited = true;
                otherInvited = false;
            }
            else
            {
                otherInvited = true;
            }
        }

        SetButtonText();
    }

    /// <summary>
    /// Checks run in priority order: invited, then not accepted, then offline, then INVITE. For
    /// example, an accepted, online friend shows INVITE but stays disabled while otherInvited is
    /// set.
    /// </summary>
    void SetButtonText()
    {
        if (invited)
        {
            inviteButtonText.text = "INVITED";
            inviteButton.interactable = false;
        }
        else
        {
            if (accepted)
            {
                if (online)
                {
                    inviteButtonText.text = "INVITE";

                    if (otherInvited)
                    {
                        inviteButton.interactable = false;
                    }
                    else
                    {
                        inviteButton.interactable = true;
                    }
                }
                else
                {
                    inviteButtonText.text = "OFFLINE";
                    inviteButton.interactable = false;
                }
            }
            else
            {
                inviteButtonText.text = "REQUESTED";
                inviteButton.interactable = false;
            }
        }
    }
}
