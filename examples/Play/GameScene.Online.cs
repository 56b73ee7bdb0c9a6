/*
 * Sets the multiplayer ranks and win rewards, then builds the online objects: a Photon back-end,
 * the lobby with its friends list and yes/no box, the leaderboard and the LAN discovery pair. The
 * public fields keep the built lobby, the leaderboard, their opener buttons, the around-player
 * toggle and the LAN objects after BuildOnlineScreens returns. The lobby and the leaderboard start
 * inactive; their opener buttons activate them and then call Open(true), and the lobby's Close
 * button reverses both steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The online part of the game scene: the multiplayer settings, the Photon back-end, the lobby
/// with its friends list and answer box, the leaderboard, and the LAN discovery pair.
/// </summary>
public partial class GameScene
{
    public MultiplayerManager Lobby;
    public Button LobbyButton;
    public LeaderboardUI Leaderboard;
    public Button LeaderboardButton;
    public Toggle AroundPlayerToggle;
    public LanDiscoveryServer LanServer;
    public LanDiscoveryClient LanClient;

    partial void CreateOnlineAssets()
    {
        // names and thresholds are parallel arrays of equal length: rank i gets xp thresholds[i]
        // and a weekly reward of 10 * (i + 1), giving Bronze 0/10, Silver 100/20, Gold 300/30 and
        // Diamond 600/40.
        string[] names = { "Bronze", "Silver", "Gold", "Diamond" };
        int[] thresholds = { 0, 100, 300, 600 };
        List<MultiplayerSettings.Rank> ranks = new List<MultiplayerSettings.Rank>();
        for (int i = 0; i < names.Length; i++)
        {
            // Each rank's icon is a new Sprite named after the rank.
            Sprite icon = new Sprite();
            icon.name = names[i];
            ranks.Add(new MultiplayerSettings.Rank { xp = thresholds[i], icon = icon, description = names[i], weeklyReward = 10 * (i + 1) });
        }
        Inspector.Set(MultiplayerSettings, "ranks", ranks);
        // Win rewards come in pairs, 20 and 30 points and 2 and 4 gems, with the larger value
        // under the BetterOpponent key.
        Inspector.Set(MultiplayerSettings, "winPoints", 20);
        Inspector.Set(MultiplayerSettings, "winPointsBetterOpponent", 30);
        Inspector.Set(MultiplayerSettings, "winGems", 2);
        Inspector.Set(MultiplayerSettings, "winGemsBetterOpponent", 4);
    }

    partial void BuildOnlineScreens(Canvas canvas)
    {
        new GameObject("PhotonMultiplayerAPI").AddComponent<PhotonMultiplayerAPI>();

        // The lobby starts closed; the map's multiplayer button opens it.
        MultiplayerManager lobby = Inspector.Add<MultiplayerManager>("MultiplayerManager", canvas.transform);
        lobby.gameObject.AddComponent<Animator>();
        lobby.displayNamePanel.AddComponent<Animator>();
        lobby.rankSlider.maxValue = 100f;
        lobby.matchmakingButton.onClick.AddListener(lobby.OnFindMatchPressed);
        AddButton(lobby.reconnect, lobby.OnRetryPressed);
        // The nickname popup is shown by its opener and hidden by Cancel, as the lobby is.
        lobby.displayNameOKButton.onClick.AddListener(lobby.OnNicknameEntered);
        lobby.displayNameCancelButton.onClick.AddListener(() => lobby.displayNamePanel.SetActive(false));
        // Tapping the shown nickname opens the popup first and then calls the lobby's handler.
        AddButton(lobby.nicknameDisplay.gameObject, () =>
        {
            lobby.displayNamePanel.SetActive(true);
            lobby.OnNickanmePressed();
        });

        FriendListViewer friends = Inspector.Add<FriendListViewer>("FriendListViewer", lobby.transform);
        FriendPanel row = (FriendPanel)Inspector.Prefab(typeof(FriendPanel), "Friend Row");
        row.inviteButton.onClick.AddListener(row.Invite);
        Inspector.Set(friends, "_rowTemplate", row);
        // A new Rows object becomes _rowsParent, is read back through Inspector.Get and is moved
        // under the friends viewer.
        Inspector.Set(friends, "_rowsParent", new GameObject("Rows").transform);
        ((Transform)Inspector.Get(friends, "_rowsParent")).SetParent(friends.transform);
        Inspector.Set(friends, "_multiplayerManager", lobby);
        lobby.friendListViewer = friends;

        YesNoBox yesNo = Inspector.Add<YesNoBox>("YesNoBox", lobby.transform);
        yesNo.gameObject.AddComponent<Animator>();
        AddButton("Yes", yesNo.transform, yesNo.AnswerYes);
        AddButton("No", yesNo.transform, yesNo.AnswerNo);
        lobby.yesNoBox = yesNo;
        // Close calls Open(false) and then deactivates, the reverse of the opener below.
        Inspector.Add<Button>("Close", lobby.transform).onClick.AddListener(() =>
        {
            lobby.Open(false);
            lobby.gameObject.SetActive(false);
        });
        lobby.gameObject.SetActive(false);

        LobbyButton = Inspector.Add<Button>("Multiplayer Button", canvas.transform);
        LobbyButton.onClick.AddListener(() =>
        {
            lobby.gameObject.SetActive(true);
            // The object is activated before the Animator trigger and Open(true) are sent to it.
            lobby.GetComponent<Animator>().SetTrigger("Open");
            lobby.Open(true);
        });
        Lobby = lobby;

        // The leaderboard: a row template in its content, a viewport 8 rows high.
        LeaderboardUI leaderboard = Inspector.Add<LeaderboardUI>("Leaderboard", canvas.transform);
        // The viewport is 400 high and each entry is 50 high, which gives the 8 rows: 400 / 50 =
        // 8.
        leaderboard.viewoport.rect = new Rect(0f, 0f, 400f, 400f);
        GameObject entryObject = Child(leaderboard.contentPanel, "Entry");
        RectTransform entryRect = entryObject.AddComponent<RectTransform>();
        entryRect.rect = new Rect(0f, 0f, 400f, 50f);
        LeaderboardEntry entry = entryObject.AddComponent<LeaderboardEntry>();
        entry.rectTransform = entryRect;
        leaderboard.entryPrefab = Inspector.Wire(entry);
        // Both tabs share one ToggleGroup, so turning one on turns the other off.
        ToggleGroup tabs = leaderboard.gameObject.AddComponent<ToggleGroup>();
        leaderboard.global.group = tabs;
        leaderboard.global.onValueChanged.AddListener(leaderboard.ShowGlobal);
        AroundPlayerToggle = Inspector.Add<Toggle>("Around Player", leaderboard.transform);
        AroundPlayerToggle.group = tabs;
        AroundPlayerToggle.onValueChanged.AddListener(leaderboard.ShowAroundPlayer);
        AddButton("Close", leaderboard.transform, () => leaderboard.gameObject.SetActive(false));
        // Built inactive; its button activates it before calling Open(true).
        leaderboard.gameObject.SetActive(false);
        LeaderboardButton = Inspector.Add<Button>("Leaderboard Button", canvas.transform);
        LeaderboardButton.onClick.AddListener(() =>
        {
            leaderboard.gameObject.SetActive(true);
            leaderboard.Open(true);
        });
        Leaderboard = leaderboard;

        // LAN discovery, off until a LAN game is hosted or searched for; packets go to this machine.
        LanServer = Inspector.Add<LanDiscoveryServer>("LanDiscoveryServer");
        LanServer.address = "127.0.0.1";
        LanServer.gameObject.SetActive(false);
        LanClient = Inspector.Add<LanDiscoveryClient>("LanDiscoveryClient");
    }
}
