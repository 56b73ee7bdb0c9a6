/*
 * Drives the game's online features end to end through its own UI and checks the results: the
 * multiplayer lobby (abandon penalty, record and rank, nickname, matchmaking, friend requests and
 * invites), the Photon message layer, the leaderboard and the LAN broadcast. Other players come
 * from PlayFabServer accounts and PhotonNetwork.AddRemotePeer peers, whose rooms, properties and
 * events each test controls. The helpers build on one another in order: OpenLobby connects and
 * names the player, Rival publishes a second player, and RankedMatch lets matchmaking join that
 * rival's room. Tests step the host frame by frame with Host.Run or RunUntil and read private
 * fields through Inspector.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : GameTest
{
    /// <summary>
    /// Matchmaking searches and hosts in this lobby, so a room a rival creates here is what Find
    /// Opponent joins, and a room the player hosts is what a rival's JoinRandomRoom finds.
    /// </summary>
    private static readonly TypedLobby Ranked = new TypedLobby("Ranked", LobbyType.Default);

    private MultiplayerManager Lobby { get { return Scene.Lobby; } }
    private string MyId { get { return PlayFabManager.Instance.PlayFabID; } }

    /// <summary>
    /// Connection is awaited before naming, since the name goes through the server; the two host
    /// steps after OK let the reply apply it. Passing null leaves the player unnamed, so that
    /// matchmaking asks for a name.
    /// </summary>
    private void OpenLobby(string nickname = "Hero")
    {
        StartGame();
        Click(Scene.LobbyButton.gameObject);
        RunUntil(() => PhotonNetwork.connected);
        if (nickname != null)
        {
            Click(Lobby.nicknameDisplay.gameObject);
            Lobby.displayNameInputField.text = nickname;
            Click(Lobby.displayNameOKButton.gameObject);
            Host.Run(2);
        }
    }

    private GameObject Answer(bool yes)
    {
        // Single throws unless exactly one button of the yes/no box has that name.
        return Lobby.yesNoBox.GetComponentsInChildren<Button>().Single(button => button.name == (yes ? "Yes" : "No")).gameObject;
    }

    private FriendPanel Row(string id)
    {
        // The row check uses Unity's object truth test, so a destroyed row is skipped rather than
        // matched.
        return Lobby.friendListViewer.GetComponentsInChildren<FriendPanel>().Single(row => row && row.PhotonID == id);
    }

    /// <summary>A second player whose properties are what the game publishes, as a Mage in epic armour.</summary>
    private PhotonRemotePeer Rival(string id = "RIVAL", float[] colors = null, string drop = null)
    {
        PlayFabServer.AddPlayer(id, "Rival");
        Hashtable props = new Hashtable();
        // The local player's own properties are copied first, so the rival publishes the same set
        // of keys and only the overrides below differ.
        foreach (var entry in PhotonNetwork.player.CustomProperties) props[entry.Key] = entry.Value;
        props["class"] = GameSetup.characterClass.Mage;
        props["armor"] = Scene.Find(EquipmentData.type.Armor, EquipmentData.rank.Epic).Id;
        props["skinColor"] = new Vector3(0.5f, 0.25f, 0f);
        props["points"] = 500;
        // One (0, 0.5, 1) triple per equipment colour slot, flattened: with n slots the array
        // holds 3n floats, the count the receiver checks.
        props["equipmentColor"] = colors ?? Enumerable.Repeat(new[] { 0f, 0.5f, 1f }, SaveManager.Instance.GameData.EquipmentColor.Length).SelectMany(c => c).ToArray();
        // The key keeps its name but holds a string, so its value no longer has the expected type.
        if (drop != null) props[drop] = "wrong";
        return PhotonNetwork.AddRemotePeer(id, "Rival", props);
    }

    private static EquipmentBase Fighter(int player)
    {
        // Any value other than 1 selects player 2.
        return (player == 1 ? UFE.GetPlayer1ControlsScript() : UFE.GetPlayer2ControlsScript()).GetComponentInChildren<EquipmentBase>();
    }

    private static bool MultiplayerStarted()
    {
        // A single-player fight also sets UFE.IsPlaying, so the level type tells a multiplayer
        // match apart.
        return UFE.IsPlaying && GameManager.Instance.CurrentLevel.Type == MapPoint.MapPointInfo.levelType.Multiplayer;
    }

    private PhotonRemotePeer RankedMatch()
    {
        OpenLobby();
        PhotonRemotePeer rival = Rival();
        // The room exists before the search starts, so the player joins it instead of hosting; the
        // joiner plays as player 2 and the rival as player 1. Stage 1 loads as the Castle stage.
        rival.CreateRoom(null, Ranked, new Hashtable { { "stage", 1 } });
        Click(Lobby.matchmakingButton.gameObject);
        RunUntil(MultiplayerStarted);
        return rival;
    }

    // Job 17: the lobby charges an abandoned match, shows the record, rank and stats, signs in, then connects.
    [Fact]
    public void OpeningTheLobbyChargesAnAbandonSignsInAndConnects()
    {
        // Login fails during startup only, so the later sign-in must come from opening the lobby.
        PlayFabServer.LoginFails = true;
        StartGame();
        PlayFabServer.LoginFails = false;
        Assert.False(PlayFabManager.Instance.IsLoggedInPlayfab);
        // Worked numbers: the abandon costs 5 points (160 to 155) and a loss (1 to 2); 3 wins of 5
        // games give 60%; 155 is 55 into the Silver band of 200, so the slider reads 55/200 =
        // 27.5%.
        SaveManager.Instance.GameData.MultiplayerGameInProgress = true;
        SaveManager.Instance.GameData.MultiplayerXP = 160;
        SaveManager.Instance.GameData.Wins = 3;
        SaveManager.Instance.GameData.Losses = 1;

        Click(Scene.LobbyButton.gameObject);

        Assert.Equal("You abandoned a game while it was in progress! 5 points lost.", ShownMessage);
        Click("MessagesManager/_panel/Close");
        // GameObject.Find skips inactive objects, so this holds whether the panel was hidden or
        // destroyed.
        Assert.False(GameObject.Find("MessagesManager/_panel"));
        Assert.False(SaveManager.Instance.GameData.MultiplayerGameInProgress);
        Assert.Equal("LOSSES" + Environment.NewLine + "2", Lobby.losses.text);
        Assert.Equal("WINRATE" + Environment.NewLine + "60%", Lobby.winLossRatio.text);
        Assert.Equal("WINSTREAK" + Environment.NewLine + "0", Lobby.winstreak.text);
        Assert.Equal(("Silver", "Gold", "55/200", 27.5f), (Lobby.currentRankText.text, Lobby.nextRankText.text, Lobby.rankSliderText.text, Lobby.rankSlider.value));
        Assert.Equal("Silver", Lobby.currentRankIcon.sprite.name);
        Assert.StartsWith("HP" + Environment.NewLine, Lobby.hpDisplay.text);
        RunUntil(() => PhotonNetwork.connected);
        Assert.True(PlayFabManager.Instance.IsLoggedInPlayfab);
        Assert.True(PhotonNetwork.connected);
        Assert.Equal(MyId, PhotonNetwork.player.UserId);
        Assert.Equal(("CONNECTED", Color.green), (Lobby.statusText.text, Lobby.statusImage.color));
        Assert.True(Lobby.matchmakingButton.interactable);
    }

    /// <summary>
    /// No games gives 0% rather than a division by zero; 2 wins of 3 round from 66.7 to 67%; 700 XP
    /// is the top rank, with no progress text and a full slider.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0, "WINRATE\n0%", "Bronze", "0/100", 0f)]
    [InlineData(2, 1, 700, "WINRATE\n67%", "Diamond", "", 100f)]
    public void WinRateAndRankProgress(int wins, int losses, int xp, string winRate, string rank, string progress, float slider)
    {
        StartGame();
        SaveManager.Instance.GameData.Wins = wins;
        SaveManager.Instance.GameData.Losses = losses;
        SaveManager.Instance.GameData.MultiplayerXP = xp;

        Click(Scene.LobbyButton.gameObject);

        // Inline data cannot use Environment.NewLine, so the expected text is converted here.
        Assert.Equal(winRate.Replace("\n", Environment.NewLine), Lobby.winLossRatio.text);
        Assert.Equal((rank, progress, slider), (Lobby.currentRankText.text, Lobby.rankSliderText.text, Lobby.rankSlider.value));
    }

    // Job 17: matchmaking needs a name; an empty one is refused with the server's text.
    [Fact]
    public void NicknameIsAskedForSetAndAnEmptyOneRefused()
    {
        OpenLobby(null);
        Click(Lobby.matchmakingButton.gameObject);
        // Without a name, Find Opponent opens the name panel through its Animator trigger and
        // starts no search.
        Assert.Contains("Open", Lobby.displayNamePanel.GetComponent<Animator>().Triggers);
        Assert.False(PhotonMultiplayerAPI.Instance.IsMatchmaking);

        Lobby.displayNameInputField.text = "";
        Click(Lobby.displayNameOKButton.gameObject);
        // Two steps let the server's rejection come back before the error text is checked.
        Host.Run(2);
        Assert.True(Lobby.displayNameErrorText.gameObject.activeSelf);
        Assert.Contains("between 3 and 25 characters", Lobby.displayNameErrorText.text);
        Click(Lobby.displayNameCancelButton.gameObject);
        Assert.False(Lobby.displayNamePanel.activeSelf);

        Click(Lobby.nicknameDisplay.gameObject);
        // Reopening the panel clears the earlier error.
        Assert.False(Lobby.displayNameErrorText.gameObject.activeSelf);
        Lobby.displayNameInputField.text = "Hero";
        Click(Lobby.displayNameOKButton.gameObject);
        Host.Run(2);
        Assert.False(Lobby.displayNamePanel.activeSelf);
        Assert.Equal("Hero", Lobby.nicknameDisplay.text);
        Assert.Equal("Hero", PlayFabManager.Instance.Nickname);
    }

    // Jobs 17 and 18: Find Opponent joins a ranked player's room and sets the match up from the opponent's properties.
    [Fact]
    public void FindOpponentJoinsARankedPlayerAndSetsUpTheMatch()
    {
        RankedMatch();

        Assert.Equal("Castle", UFE.GetStage().stageName);
        Assert.Equal(GameSetup.characterClass.Mage, Fighter(1).Class);
        Assert.Equal(Scene.Find(EquipmentData.type.Armor, EquipmentData.rank.Epic), Fighter(1).Armor.EquipmentData);
        // The armour takes the first colour triple the rival published, and the skin takes its
        // Vector3, both read from private fields.
        Assert.Equal(new Color(0f, 0.5f, 1f), Inspector.Get(Fighter(1).Armor, "_color"));
        Assert.Equal(new Color(0.5f, 0.25f, 0f), Inspector.Get(Fighter(1), "_skinColor"));
        Assert.Equal(SaveManager.Instance.GameData.Class, Fighter(2).Class);
        // The flag is raised when the match starts, so leaving now would be charged when the lobby
        // next opens.
        Assert.True(SaveManager.Instance.GameData.MultiplayerGameInProgress);
    }

    // Job 17: with no room waiting the player hosts one; Cancel leaves it.
    [Fact]
    public void CancelStopsTheSearch()
    {
        OpenLobby();
        Click(Lobby.matchmakingButton.gameObject);
        Assert.Equal("CANCEL", Lobby.matchmakingButtonText.text);
        Assert.True(Lobby.findingOpponentText.gameObject.activeSelf);
        // With no rival room waiting, the search hosts a room.
        Assert.True(PhotonNetwork.inRoom);

        Click(Lobby.matchmakingButton.gameObject);

        Assert.Equal("FIND OPPONENT!", Lobby.matchmakingButtonText.text);
        Assert.False(Lobby.findingOpponentText.gameObject.activeSelf);
        Assert.False(PhotonNetwork.inRoom);
        // A rival's search finds nothing, so the hosted room was left and not merely hidden.
        Assert.False(Rival().JoinRandomRoom(Ranked));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("class")]
    [InlineData("points")]
    public void AHostedMatchStartsOnlyWithWellFormedOpponentProperties(string broken)
    {
        OpenLobby();
        Click(Lobby.matchmakingButton.gameObject);
        // The hosted room advertises its stage as an int, the type a joining rival reads.
        Assert.True(PhotonNetwork.room.CustomProperties["stage"] is int);

        Assert.True(Rival(drop: broken).JoinRandomRoom(Ranked));
        // Five steps give the host time to read the joiner's properties and start or refuse the
        // match.
        Host.Run(5);

        Assert.Equal(broken == null, MultiplayerStarted());
        if (broken == null)
        {
            // Here the rival joined the player's room, so it plays as player 2, the reverse of
            // RankedMatch.
            Assert.Equal(GameSetup.characterClass.Mage, Fighter(2).Class);
        }
    }

    [Fact]
    public void ColourTriplesOfAnotherCountGiveDefaultColours()
    {
        OpenLobby();
        // A single triple instead of one per slot; the armour must fall back to its DefaultColor.
        Rival(colors: new float[3]).CreateRoom(null, Ranked, new Hashtable { { "stage", 0 } });
        Click(Lobby.matchmakingButton.gameObject);
        RunUntil(MultiplayerStarted);

        Assert.Equal(Scene.Find(EquipmentData.type.Armor, EquipmentData.rank.Epic).DefaultColor, Inspector.Get(Fighter(1).Armor, "_color"));
    }

    // Job 17: a friend request is answered from the lobby; the list is polled and the row follows, online while the friend is connected.
    [Fact]
    public void FriendRequestIsAnsweredAndTheListPolled()
    {
        StartGame();
        PlayFabServer.AddPlayer("FRIEND", "Buddy");
        // The request is sent before the lobby opens, so it is waiting when the lobby loads its
        // friend data.
        PlayFabServer.SendFriendRequest("FRIEND", MyId);
        Click(Scene.LobbyButton.gameObject);
        Host.Run(3);

        Assert.Equal("Buddy wants to add you as a friend", Lobby.yesNoBox.text.text);
        Assert.Equal(("REQUESTED", false), (Row("FRIEND").inviteButtonText.text, Row("FRIEND").inviteButton.interactable));

        Click(Answer(true));
        // Accepting tags both sides of the friendship, each with its own tag.
        Assert.Equal(new[] { "Accepted" }, PlayFabServer.Tags(MyId, "FRIEND"));
        Assert.Equal(new[] { "NewAccepted" }, PlayFabServer.Tags("FRIEND", MyId));
        // 150 steps span at least one poll of the friend list; the friend has no Photon peer yet,
        // so the row reads OFFLINE.
        Host.Run(150);
        Assert.Equal(("OFFLINE", false), (Row("FRIEND").inviteButtonText.text, Row("FRIEND").inviteButton.interactable));

        // A peer with no properties is enough to count as connected at the next poll.
        PhotonNetwork.AddRemotePeer("FRIEND", "Buddy", null);
        Host.Run(150);
        Assert.Equal(("INVITE", true), (Row("FRIEND").inviteButtonText.text, Row("FRIEND").inviteButton.interactable));
    }

    /// <summary>
    /// Needs an open lobby: the first 150 steps let the request arrive and be asked, the second let
    /// the list poll add the accepted row.
    /// </summary>
    private void AcceptRequestFrom(string id)
    {
        PlayFabServer.AddPlayer(id, "Buddy " + id);
        PlayFabServer.SendFriendRequest(id, MyId);
        Host.Run(150);
        Click(Answer(true));
        Host.Run(150);
    }

    // Job 17: the player invites a friend; the friend's refusal, or leaving, frees the invite buttons and returns the player to their lobby.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InvitedFriendRefusesOrLeavesAndTheInviterIsTold(bool leaves)
    {
        OpenLobby();
        PhotonRemotePeer friend = Rival("F1");
        // F2 is online only so that its invite button would be enabled; the test checks that a
        // pending invite disables it.
        PhotonNetwork.AddRemotePeer("F2", "Buddy F2", null);
        AcceptRequestFrom("F1");
        AcceptRequestFrom("F2");

        Click(Row("F1").inviteButton.gameObject);
        Assert.Equal(("INVITED", false), (Row("F1").inviteButtonText.text, Row("F1").inviteButton.interactable));
        Assert.Equal(("INVITE", false), (Row("F2").inviteButtonText.text, Row("F2").inviteButton.interactable));
        // The invite hosts a room in a lobby named after the friend's ID, where the friend finds
        // it.
        Assert.True(friend.JoinRandomRoom(new TypedLobby("F1", LobbyType.Default)));

        if (leaves) friend.Leave();
        else friend.SetRoomProperties(new Hashtable { { "Invite", false } });

        Assert.False(PhotonNetwork.inRoom);
        // After either outcome the player is out of the room and back in the lobby, ready to
        // search or invite again.
        Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
        Assert.Equal(("INVITE", true), (Row("F1").inviteButtonText.text, Row("F1").inviteButton.interactable));
        Assert.True(Row("F2").inviteButton.interactable);
        Assert.False(MultiplayerStarted());
    }

    // Job 17: an invite arrives in the player's own lobby and is answered.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ReceivedInviteIsAnswered(bool accept)
    {
        OpenLobby();
        PhotonRemotePeer friend = Rival("F1");
        // A room in the lobby named after the player's ID is an invite; the player's client joins
        // it before answering.
        friend.CreateRoom(null, new TypedLobby(MyId, LobbyType.Default), new Hashtable { { "stage", 0 } });

        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal("Rival challenged you to a match!", Lobby.yesNoBox.text.text);
        Click(Answer(accept));
        Host.Run(5);

        // The answer is written back as the room's Invite property, the last change the friend
        // saw.
        Assert.Equal(accept, friend.RoomPropertyChanges.Last()["Invite"]);
        Assert.Equal(accept, MultiplayerStarted());
        Assert.Equal(accept, PhotonNetwork.inRoom);
        if (accept)
        {
            // The invited player joined the inviter's room, so it plays as player 2.
            Assert.Equal(GameSetup.characterClass.Mage, Fighter(1).Class);
        }
    }

    // Job 18: the Photon API on its own: from the player's lobby a ranked search hosts a room in the Ranked lobby, a rival
    // joins it, messages reach the rival, and the rival leaving disconnects.
    [Fact]
    public void PhotonApiHostsARankedRoomForARivalAndDisconnectsWhenTheRivalLeaves()
    {
        OpenLobby();
        bool joined = false, lost = false;
        UFE.multiplayerAPI.OnServerConnectionSuccess += () => joined = true;
        PhotonMultiplayerAPI.Instance.onOtherDisconnected += () => lost = true;
        // The search must start from the joined lobby.
        Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);

        // Connecting through the API alone starts a ranked search that hosts a room.
        UFE.multiplayerAPI.Connect(null, 0);
        PhotonRemotePeer rival = Rival();
        Assert.True(rival.JoinRandomRoom(Ranked));
        Assert.True(joined);
        Assert.True(UFE.multiplayerAPI.SendNetworkMessage(new RandomSeedSynchronizationMessage(1, 0, 7)));
        // The event code is the message's type byte.
        Assert.Equal((byte)NetworkMessageType.RandomSeedSynchronization, rival.Received.Single().Code);

        rival.Leave();
        Assert.True(lost);
        // The opponent leaving disconnects the client from Photon entirely, not just from the
        // room.
        Assert.False(PhotonNetwork.connected);
    }

    // Jobs 18 and 19: messages travel with their send time; the lag is averaged; a lost opponent disconnects, reopening reconnects.
    [Fact]
    public void MessagesTravelWithTimestampsAndTheLobbyReconnects()
    {
        PhotonRemotePeer rival = RankedMatch();
        byte[] received = null;
        UFE.multiplayerAPI.OnMessageReceived += (bytes, info) => received = bytes;

        int before = PhotonNetwork.ServerTimestamp;
        Assert.True(UFE.multiplayerAPI.SendNetworkMessage(new HitDataMessage(2, 40, new HitDataMessage.RemoteHitData { msg = "hit" })));
        PhotonMultiplayerAPI.PNetworkMessage sent = (PhotonMultiplayerAPI.PNetworkMessage)rival.Received.Single().Content;
        Assert.Equal((byte)NetworkMessageType.HitData, rival.Received.Single().Code);
        // The timestamp is taken at send time, so it lies between the server times read around the
        // send.
        Assert.InRange(sent.timestamp, before, PhotonNetwork.ServerTimestamp);
        HitDataMessage hit = new HitDataMessage(sent.message);
        // The payload round-trips through serialization; the frame comes back as a long.
        Assert.Equal((2, 40L, "hit"), (hit.PlayerIndex, hit.CurrentFrame, hit.Data.msg));

        byte[] seed = new RandomSeedSynchronizationMessage(1, 41, 1234).Serialize();
        int most = SendWithLag(rival, seed, 100);
        int first = UFE.multiplayerAPI.GetLastPing();
        // The first ping is at least the stamped lag and at most that lag plus the time delivery
        // took.
        Assert.InRange(first, 100, most);
        Assert.Equal(1234, new RandomSeedSynchronizationMessage(received).Data);
        most = SendWithLag(rival, seed, 200);
        // The bounds follow a running average keeping three quarters of the previous ping: first
        // 100 and sample 200 give (300 + 200) / 4 = 125.
        Assert.InRange(UFE.multiplayerAPI.GetLastPing(), (3 * first + 200) / 4, (3 * first + most) / 4);

        rival.Leave();
        Assert.False(PhotonNetwork.connected);
        Click(Lobby.GetComponentsInChildren<Button>().Single(button => button.name == "Close").gameObject);
        Click(Scene.LobbyButton.gameObject);
        RunUntil(() => PhotonNetwork.connected);
        Assert.Equal("CONNECTED", Lobby.statusText.text);
        // The match left in progress is charged as a loss when the lobby reopens.
        Assert.Equal(1, SaveManager.Instance.GameData.Losses);
    }

    /// <summary>The rival sends a message stamped lag ms ago; gives the largest lag it can have had.</summary>
    private static int SendWithLag(PhotonRemotePeer rival, byte[] message, int lag)
    {
        int start = PhotonNetwork.ServerTimestamp;
        // The first byte of a serialized message is its type, used as the event code; stamping
        // start - lag makes the message look lag ms old.
        rival.RaiseEvent(message[0], new PhotonMultiplayerAPI.PNetworkMessage { message = message, timestamp = start - lag });
        // Delivery runs inside RaiseEvent, so time spent there adds to the lag seen: lag 100 with
        // 3 ms elapsed returns 103.
        return lag + PhotonNetwork.ServerTimestamp - start;
    }

    [Fact]
    public void AMessageOfAnotherTypeIsRefused()
    {
        byte[] seed = new RandomSeedSynchronizationMessage(1, 5, 7).Serialize();
        byte[] synced = new RandomSeedSynchronizedMessage(2, 6, 7).Serialize();

        // Each message type refuses the bytes of another with a FormatException instead of
        // misreading them.
        Assert.Throws<FormatException>(() => new HitDataMessage(seed));
        Assert.Throws<FormatException>(() => new RandomSeedSynchronizedMessage(seed));
        Assert.Throws<FormatException>(() => new RandomSeedSynchronizationMessage(synced));
        Assert.Equal((2, 6L, 7), (new RandomSeedSynchronizedMessage(synced).PlayerIndex, new RandomSeedSynchronizedMessage(synced).CurrentFrame, new RandomSeedSynchronizedMessage(synced).Data));
    }

    // Job 20: both lists, the player's row in the player colour and scrolled into view.
    [Fact]
    public void LeaderboardShowsBothListsWithThePlayersRowHighlighted()
    {
        StartGame();
        for (int i = 0; i < 30; i++)
        {
            PlayFabServer.AddPlayer("P" + i, "Player " + i);
            PlayFabServer.SetStatistic("P" + i, "Points", 1000 - 10 * i);
        }
        // 30 players score 1000 down to 710 in steps of 10; 795 falls between 800 and 790, so the
        // player is 22nd, index 21, among 31 rows.
        PlayFabServer.SetStatistic(MyId, "Points", 795);

        Click(Scene.LeaderboardButton.gameObject);
        Host.Run(2);

        LeaderboardEntry[] rows = Scene.Leaderboard.contentPanel.GetComponentsInChildren<LeaderboardEntry>().Where(e => e.gameObject.activeSelf).ToArray();
        Assert.Equal(31, rows.Length);
        Assert.Equal(("1. Player 0", "1000"), (rows[0].nameText.text, rows[0].scoreText.text));
        // The player's row is drawn in the player colour; its neighbour stays white.
        Assert.Equal(new Color(89 / 255f, 46 / 255f, 0f), rows[21].scoreText.color);
        Assert.Equal(Color.white, rows[20].nameText.color);
        Assert.Equal(1f, Scene.Leaderboard.scrollRect.verticalNormalizedPosition);

        Click(Scene.AroundPlayerToggle.gameObject);

        Assert.Equal("795", rows[21].scoreText.text);
        Assert.Equal(new Color(89 / 255f, 46 / 255f, 0f), rows[21].nameText.color);
        // The around-player list scrolls so the player's row is in view instead of staying at the
        // top.
        Assert.Equal(1f - 17.5f / 23f, Scene.Leaderboard.scrollRect.verticalNormalizedPosition, 4);

        // Closing it drops its rows.
        Click("Leaderboard/Close");
        // Destroy takes effect at the end of a frame, so one step is needed before the rows test
        // false.
        Host.Step(1f / 60f);
        Assert.All(rows, row => Assert.False(row));
    }

    // Job 20: past the top hundred, the around-player rows show their places on the whole board.
    [Fact]
    public void AroundPlayerRowsShowTheirRanksOnTheWholeBoard()
    {
        StartGame();
        for (int i = 0; i < 150; i++)
        {
            PlayFabServer.AddPlayer("P" + i, "Player " + i);
            PlayFabServer.SetStatistic("P" + i, "Points", 1000 - i);
        }

        Click(Scene.LeaderboardButton.gameObject);
        Host.Run(2);
        Click(Scene.AroundPlayerToggle.gameObject);

        // Around-player rows keep their places on the whole board: the first shown is 52nd, past
        // the top hundred.
        Assert.Equal("52. Player 51", Scene.Leaderboard.contentPanel.GetComponentsInChildren<LeaderboardEntry>().First(e => e.gameObject.activeSelf).nameText.text);
    }

    // Job 21: the LAN server sends to its address every few seconds; the client takes every packet in; destroyed, both free their ports.
    [Fact]
    public void LanServerPacketsReachTheClient()
    {
        StartGame();
        IPEndPoint from = null;
        // Binding the client's remote port catches the server's broadcast before the client itself
        // listens.
        using (UdpClient listener = new UdpClient(Scene.LanClient.remotePort))
        {
            // Two seconds of timeout make Receive throw instead of hanging if no packet comes.
            listener.Client.ReceiveTimeout = 2000;
            Scene.LanServer.gameObject.SetActive(true);
            Host.Step(1f / 60f);
            listener.Receive(ref from);
            // The server sends from port 1234 on the loopback address.
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 1234), from);
            // 110 steps of 1/20 s are 5.5 s, enough for a later packet to be sent.
            Host.Run(110, 1f / 20f);
            listener.Receive(ref from);
        }

        // The listener is disposed first, so the port is free for the client.
        Scene.LanClient.StartReceivingIP();
        Host.Run(210, 1f / 20f);
        Socket receiver = ((UdpClient)Inspector.Get(Scene.LanClient, "receiver")).Client;
        // Up to 20 waits of 100 ms give the client's reading time to empty the socket.
        for (int wait = 0; wait < 20 && receiver.Poll(0, SelectMode.SelectRead); wait++)
        {
            Thread.Sleep(100);
        }
        Assert.False(receiver.Poll(0, SelectMode.SelectRead), "a packet waits unread");

        UnityEngine.Object.Destroy(Scene.LanServer.gameObject);
        UnityEngine.Object.Destroy(Scene.LanClient.gameObject);
        Host.Step(1f / 60f);
        // Binding each port again throws if the server or client still held it.
        new UdpClient(1234).Close();
        new UdpClient(Scene.LanClient.remotePort).Close();
    }
}
