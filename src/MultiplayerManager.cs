/*
 * Runs the multiplayer menu. On opening, it first settles an abandoned game. It then fills the
 * stats, rank-progress and start-stat panels from save data, begins connecting, and subscribes to
 * network events; closing disconnects and unsubscribes. OnRetryPressed steps through the
 * connection in order (PlayFab login, then Photon lobby, then connected), re-entered through
 * OnProgressConnected after each step. The matchmaking button toggles random matchmaking, and the
 * server events lead to SetupMultiplayer, which checks the opponent's Photon properties and passes
 * them to GameManager. The friend list is polled every 2 seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PlayFab.ClientModels;

public class MultiplayerManager : MonoBehaviour {

	[Header ("Top Panel")]
	public Image	statusImage;
	public Text		statusText;
	public GameObject	reconnect;
	
	[Space (5f)]
	[Header ("Left Panel")]
	public Text		nicknameDisplay;
	public Text		wins;
	public Text		losses;
	public Text		winLossRatio;
	public Text		winstreak;
	public Text		bestWinstreak;
	
	[Space (5f)]
	[Header ("Right Panel")]
	public Text		hpDisplay;
	public Text		armorDisplay;
	public Text		attackDisplay;
	public Text		critDisplay;
	public Text		lifeStealDisplay;
	public Text		cooldownDisplay;
	
	[Space (5f)]
	[Header ("Central Panel")]
	public Button	matchmakingButton;
	public Text		matchmakingButtonText;
	public Text		findingOpponentText;
	public Image	currentRankIcon;
	public Text		currentRankText;
	public Image	nextRankIcon;
	public Text		nextRankText;
	public Slider	rankSlider;
	public Text		rankSliderText;
	
	[Space (5f)]
	[Header ("Display Name Popup")]
	public GameObject	displayNamePanel;
	public InputField	displayNameInputField;
	public Text			displayNameErrorText;
	public Button		displayNameOKButton;
	public Button		displayNameCancelButton;
	
	[Space (5f)]
	[Header ("Misc panels")]
	public FriendListViewer friendListViewer;
	public YesNoBox yesNoBox;

	/// <summary>
	/// Each true call adds event handlers that only a later false call removes, so calls are
	/// expected to alternate.
	/// </summary>
	public void Open(bool shouldOpen)
	{
		if (shouldOpen)
		{
			// A flag still set when the menu opens counts as an abandoned game. The penalty, the
			// extra loss and the streak reset are saved at once.
			if (SaveManager.Instance.GameData.MultiplayerGameInProgress)
			{
				MessagesManager.Instance.ShowMessage(String.Format("You abandoned a game while it was in progress! {0} points lost.", PlayFabManager.Instance.multiplayerSettings.abandonGameXPPenalty));
				SaveManager.Instance.GameData.MultiplayerGameInProgress = false;
				SaveManager.Instance.GameData.MultiplayerXP -= PlayFabManager.Instance.multiplayerSettings.abandonGameXPPenalty;
				SaveManager.Instance.GameData.Losses++;
				SaveManager.Instance.GameData.Winstreak = 0;
				// XP never drops below 0 after the penalty.
				if (SaveManager.Instance.GameData.MultiplayerXP < 0)
				{
					SaveManager.Instance.GameData.MultiplayerXP = 0;
				}
				SaveManager.Instance.Save(true);
			}
			matchmakingButtonText.text = "FIND OPPONENT!";
			nicknameDisplay.text = PlayFabManager.Instance.Nickname;
			PhotonMultiplayerAPI.Instance.ConnectToLobby();
			ShowConnecting();
			// Sets the status display to match whichever connection step is current.
			OnRetryPressed();
			findingOpponentText.gameObject.SetActive(false);
			this.wins.text = "WINS" + Environment.NewLine + SaveManager.Instance.GameData.Wins.ToString();
			this.losses.text = "LOSSES" + Environment.NewLine + SaveManager.Instance.GameData.Losses.ToString();
			
			int winRatio = 0;
			// Avoids dividing by zero before any game is played. For example, 3 wins and 1 loss
			// gives 75.
			if (SaveManager.Instance.GameData.Wins > 0 || SaveManager.Instance.GameData.Losses > 0)
			{
				winRatio = Mathf.RoundToInt(100f * SaveManager.Instance.GameData.Wins / (SaveManager.Instance.GameData.Wins + SaveManager.Instance.GameData.Losses));
			}
			this.winLossRatio.text = "WINRATE" + Environment.NewLine + winRatio + "%";
			
			this.winstreak.text = "WINSTREAK" + Environment.NewLine + SaveManager.Instance.GameData.Winstreak.ToString();
			this.bestWinstreak.text = "LONGEST WINSTREAK" + Environment.NewLine + SaveManager.Instance.GameData.BestWinstreak.ToString();
			
			int currentXP = SaveManager.Instance.GameData.MultiplayerXP;
			MultiplayerSettings.Rank currentRank = PlayFabManager.Instance.multiplayerSettings.GetRankData(currentXP);
			MultiplayerSettings.Rank nextRank = PlayFabManager.Instance.multiplayerSettings.GetNextRankData(currentXP);
			currentRankIcon.sprite = currentRank.icon;
			currentRankText.text = currentRank.description;
			// No next rank means the top rank: a full bar with no text, and the next-rank icon and
			// text are left untouched.
			if (nextRank == null)
			{
				rankSlider.value = 100f;
				rankSliderText.text = string.Empty;
			}
			else
			{
				nextRankIcon.sprite = nextRank.icon;
				nextRankText.text = nextRank.description;
				
				// Progress is measured within the current rank. With rank XP 100, next rank 250
				// and 160 XP, the bar shows 60/150 and the slider is set to 40 on a 0–100 scale.
				int xpGainedSinceLastRank = currentXP - currentRank.xp;
				int xpBetweenRanks = nextRank.xp - currentRank.xp;
				rankSlider.value = 100f * xpGainedSinceLastRank / xpBetweenRanks;
				rankSliderText.text = xpGainedSinceLastRank + "/" + xpBetweenRanks;
			}
			
			// Only filled slots count toward the displayed stats.
			List<EquipmentData> startEquipment = new List<EquipmentData>();
			
			EquipmentData helmetEquipment = SaveManager.Instance.GameData.HelmetEquipment;
			EquipmentData leftWeaponEquipment = SaveManager.Instance.GameData.LeftWeaponEquipment;
			EquipmentData rightWeaponEquipment = SaveManager.Instance.GameData.RightWeaponEquipment;
			EquipmentData armorEquipment = SaveManager.Instance.GameData.ArmorEquipment;
			EquipmentData accessoryEquipment = SaveManager.Instance.GameData.AccessoryEquipment;
			if (helmetEquipment != null)
			{
				startEquipment.Add(helmetEquipment);
			}
			if (leftWeaponEquipment != null)
			{
				startEquipment.Add(leftWeaponEquipment);
			}
			if (rightWeaponEquipment != null)
			{
				startEquipment.Add(rightWeaponEquipment);
			}
			if (armorEquipment != null)
			{
				startEquipment.Add(armorEquipment);
			}
			if (accessoryEquipment != null)
			{
				startEquipment.Add(accessoryEquipment);
			}
			
			StatsUpgrade startStats = GameManager.Instance.GameSetup.StartPlayerUpgrade;
			float equipmentHealthSum = 0f;
			float equipmentDamageSum = 0f;
			float equipmentArmorSum = 0f;
			float equipmentCriticalSum = 0f;
			float equipmentLifeStealSum = 0f;
			float equipmentCooldownSum = 0f;
			
			// The level-1 stats of each item are summed, halved, then added to the start stats.
			// For example, health items of 40 and 20 give 30, plus a start of 100, so 130.
			// Fractional stats show as percentages, such as 0.15 as 15%.
			foreach(EquipmentData data in startEquipment)
			{
				StatsUpgrade statsLevel1 = data.GetStatsByLevel(1);
				equipmentHealthSum += statsLevel1.Health;
				equipmentDamageSum += statsLevel1.Damage;
				equipmentArmorSum += statsLevel1.Armor;
				equipmentCriticalSum += statsLevel1.Critical;
				equipmentLifeStealSum += statsLevel1.LifeSteal;
				equipmentCooldownSum += statsLevel1.Cooldown;
			}
			
			equipmentHealthSum /= 2f;
			equipmentDamageSum /= 2f;
			equipmentArmorSum /= 2f;
			equipmentCriticalSum /= 2f;
			equipmentLifeStealSum /= 2f;
			equipmentCooldownSum /= 2f;
			
			equipmentHealthSum += startStats.Health;
			equipmentDamageSum += startStats.Damage;
			equipmentArmorSum += startStats.Armor;
			equipmentCriticalSum += startStats.Critical;
			equipmentLifeStealSum += startStats.LifeSteal;
			equipmentCooldownSum += startStats.Cooldown;
			
			hpDisplay.text = "HP" + Environment.NewLine + Mathf.RoundToInt(equipmentHealthSum);
			armorDisplay.text = "护甲" + Environment.NewLine + Mathf.RoundToInt(equipmentArmorSum);
			attackDisplay.text = "攻击力" + Environment.NewLine + Mathf.RoundToInt(equipmentDamageSum);
			critDisplay.text = "CRITICAL HIT" + Environment.NewLine + Mathf.RoundToInt(equipmentCriticalSum * 100f) + "%";
			lifeStealDisplay.text = "LIFE STEAL" + Environment.NewLine + Mathf.RoundToInt(equipmentLifeStealSum * 100f) + "%";
			cooldownDisplay.text = "COOLDOWN" + Environment.NewLine + Mathf.RoundToInt(equipmentCooldownSum * 100f) + "%";
			
			RefreshFriendsList();
			PhotonMultiplayerAPI.Instance.onReceivedInvite += Instance_onReceivedInvite;
			UFE.multiplayerAPI.OnPlayerConnectedToServer += MultiplayerAPI_OnPlayerConnectedToServer;
			UFE.multiplayerAPI.OnServerConnectionSuccess += MultiplayerAPI_OnServerConnectionSuccess;
			UFE.multiplayerAPI.OnServerStarted += MultiplayerAPI_OnServerStarted;

			PhotonMultiplayerAPI.Instance.onInviteRejected += PhotonInstance_onInviteRejected;
		}
		else
		{
			PhotonMultiplayerAPI.Instance.Disconnect();
			PhotonMultiplayerAPI.Instance.onReceivedInvite -= Instance_onReceivedInvite;
			UFE.multiplayerAPI.OnPlayerConnectedToServer -= MultiplayerAPI_OnPlayerConnectedToServer;
			UFE.multiplayerAPI.OnServerConnectionSuccess -= MultiplayerAPI_OnServerConnectionSuccess;
			UFE.multiplayerAPI.OnServerStarted -= MultiplayerAPI_OnServerStarted;

			PhotonMultiplayerAPI.Instance.onInviteRejected -= PhotonInstance_onInviteRejected;
			// Stopping by name works because the coroutine was started by name.
			StopCoroutine("AnimateMatchmakingCr");
		}
	}

	/// <summary>
	/// Advances the connection one step. Login comes first, then the Photon lobby, then the
	/// connected status. OnProgressConnected calls back in here after each step succeeds.
	/// </summary>
	public void OnRetryPressed()
	{
		Debug.Log ("RETRY");
		if (!PlayFabManager.Instance.IsLoggedInPlayfab)
		{
			// Subscribed on every retry that reaches here; the handlers below unsubscribe these and
			// the Photon ones added further down.
			PlayFabManager.Instance.onProgressConnected += OnProgressConnected;
			PlayFabManager.Instance.onProgressFailedToConnect  += OnProgressFailedToConnect;
			// A login already in progress is left to finish and raise its event.
			if (PlayFabManager.Instance.IsLoggingInPlayfab || PlayFabManager.Instance.IsLoggingInSocial)
			{
				ShowConnecting();
			}
			else
			{
				PlayFabManager.Instance.LoginWithDeviceID();
			}
		}
		else if (!PhotonNetwork.connected)
		{
			PhotonMultiplayerAPI.Instance.onProgressConnected += OnProgressConnected;
			PhotonMultiplayerAPI.Instance.onProgressFailedToConnect  += OnProgressFailedToConnect;
			// An in-progress Photon connection is likewise only waited on.
			if (PhotonMultiplayerAPI.Instance.IsConnecting)
			{
				ShowConnecting();
			}
			else
			{
				PhotonMultiplayerAPI.Instance.ConnectToLobby();
			}
		}
		else
		{
			ShowConnected();
		}
	}

	public void OnFindMatchPressed()
	{
		// A missing nickname, or one equal to "Unknown", opens the nickname popup instead of
		// matchmaking.
		if (string.IsNullOrEmpty(PlayFabManager.Instance.Nickname) || PlayFabManager.Instance.Nickname == "Unknown")
		{
			OnNickanmePressed();
			return;
		}
		// The same button both starts and cancels matchmaking.
		if (PhotonMultiplayerAPI.Instance.IsMatchmaking)
		{
			findingOpponentText.gameObject.SetActive(false);
			matchmakingButtonText.text = "FIND OPPONENT!";
			PhotonMultiplayerAPI.Instance.StopMatchmaking();
			StopCoroutine("AnimateMatchmakingCr");
		}
		else
		{		
			findingOpponentText.gameObject.SetActive(true);
			matchmakingButtonText.text = "CANCEL";
			StartRandomMatchmaking();
			StartCoroutine("AnimateMatchmakingCr");
		}
	}

	/// <summary>
	/// Cycles zero to three dots once a second, running until it is stopped by name.
	/// </summary>
	IEnumerator AnimateMatchmakingCr()
	{
		while (true)
		{
			findingOpponentText.text = "Finding opponent";
			yield return new WaitForSeconds(1f);
			findingOpponentText.text = "Finding opponent.";
			yield return new WaitForSeconds(1f);
			findingOpponentText.text = "Finding opponent..";
			yield return new WaitForSeconds(1f);
			findingOpponentText.text = "Finding opponent...";
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Opens the popup through its Animator trigger and clears any error left from a previous try.
	/// </summary>
	public void OnNickanmePressed()
	{
		displayNamePanel.GetComponent<Animator>().SetTrigger("Open");
		this.displayNameErrorText.gameObject.SetActive(false);
		this.displayNameOKButton.interactable = true;
		this.displayNameCancelButton.interactable = true;
	}

	/// <summary>
	/// Both buttons stay disabled until the callback runs. An empty error means success, "Unknown"
	/// shows a generic message, and any other text is shown as is.
	/// </summary>
	public void OnNicknameEntered()
	{
		this.displayNameOKButton.interactable = false;
		this.displayNameCancelButton.interactable = false;
		this.displayNameErrorText.gameObject.SetActive(false);

		PlayFabManager.Instance.SetDisplayName(this.displayNameInputField.text, (error) =>
            {
				this.displayNameOKButton.interactable = true;
				this.displayNameCancelButton.interactable = true;
				if (string.IsNullOrEmpty(error))
				{
					displayNamePanel.SetActive(false);
					nicknameDisplay.text = PlayFabManager.Instance.Nickname;
				}
				else if (error.Equals("Unknown"))
				{
					this.displayNameErrorText.gameObject.SetActive(true);
					this.displayNameErrorText.text = "Could not change nickname. Please try again later";
				}
				else
				{
					this.displayNameErrorText.gameObject.SetActive(true);
					this.displayNameErrorText.text = error;
				}

			});
	}

	/// <summary>
	/// Random matchmaking goes through the UFE multiplayer API; its server events lead on to
	/// SetupMultiplayer.
	/// </summary>
	public void StartRandomMatchmaking()
	{
		UFE.multiplayerAPI.Connect();
	}

	/// <summary>
	/// Also tells the friend list which id is invited, so every row can update its button.
	/// </summary>
	public void InvitePlayer(string id)
	{
		PhotonMultiplayerAPI.Instance.InvitePlayer(id);
		this.friendListViewer.SetInvite(id);
	}

	/// <summary>
	/// Unsubscribes from both sources because either one may have subscribed. Removing a handler
	/// that was never added does nothing.
	/// </summary>
	void OnProgressFailedToConnect()
	{
		PlayFabManager.Instance.onProgressConnected -= OnProgressConnected;
		PlayFabManager.Instance.onProgressFailedToConnect  -= OnProgressFailedToConnect;
		PhotonMultiplayerAPI.Instance.onProgressConnected -= OnProgressConnected;
		PhotonMultiplayerAPI.Instance.onProgressFailedToConnect  -= OnProgressFailedToConnect;
		ShowDisconnected();
	}

	/// <summary>
	/// Drops all four subscriptions, then calls OnRetryPressed to attempt the next step.
	/// </summary>
	void OnProgressConnected()
	{
		PlayFabManager.Instance.onProgressConnected -= OnProgressConnected;
		PlayFabManager.Instance.onProgressFailedToConnect  -= OnProgressFailedToConnect;
		PhotonMultiplayerAPI.Instance.onProgressConnected -= OnProgressConnected;
		PhotonMultiplayerAPI.Instance.onProgressFailedToConnect  -= OnProgressFailedToConnect;
		OnRetryPressed();
	}

	/// <summary>
	/// Picks a random stage and stores it in the room property "stage", which SetupMultiplayer
	/// reads back.
	/// </summary>
	void MultiplayerAPI_OnServerStarted()
	{
		int randomStageIndex = UnityEngine.Random.Range(0, UFE.config.stages.Length);
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "stage", randomStageIndex } });
	}

	/// <summary>
	/// The two server events pass different indices to SetupMultiplayer: 1 here and 2 for a player
	/// connecting. The index is forwarded to GameManager.SetupMultiplayerGame.
	/// </summary>
	void MultiplayerAPI_OnServerConnectionSuccess()
	{
		StopCoroutine("AnimateMatchmakingCr");
		SetupMultiplayer(1);
	}

	void MultiplayerAPI_OnPlayerConnectedToServer(NetworkPlayer player)
	{
		StopCoroutine("AnimateMatchmakingCr");
		SetupMultiplayer(2);
	}

	/// <summary>
	/// Takes the challenger from the first entry of PhotonNetwork.otherPlayers, and the yes/no
	/// reply goes straight to ReplyToInvite.
	/// </summary>
	void Instance_onReceivedInvite()
	{
		PhotonPlayer otherPlayer = PhotonNetwork.otherPlayers[0];
		yesNoBox.ShowTextBox(otherPlayer.NickName + " challenged you to a match!", (reply) =>
			{
				PhotonMultiplayerAPI.Instance.ReplyToInvite(reply);
			});
	}

	/// <summary>
	/// Clears the invite marker on every friend row and answers No on the open yes/no box.
	/// </summary>
	void PhotonInstance_onInviteRejected()
	{
		friendListViewer.SetInvite(null);
		this.yesNoBox.AnswerNo();
	}

	void ShowConnecting()
	{
		this.statusImage.color = Color.yellow;
		this.statusText.text = "CONNECTING";
		reconnect.SetActive(false);
		matchmakingButton.interactable = false;
	}

	void ShowConnected()         
	{
		this.statusImage.color = Color.green;
		this.statusText.text = "CONNECTED";
		reconnect.SetActive(false);
		matchmakingButton.interactable = true;
	}

	/// <summary>
	/// The reconnect button appears only while PlayFab or Photon is actually down.
	/// </summary>
	void ShowDisconnected()         
	{
		this.statusImage.color = Color.red;
		this.statusText.text = "DISCONNECTED";
		if (!PlayFabManager.Instance.IsLoggedInPlayfab || !PhotonNetwork.connected)
		{
			reconnect.SetActive(true);
		}

		matchmakingButton.interactable = false;
	}

	/// <summary>
	/// Reads the first other player's custom properties. Every required property must be present
	/// with the exact type, and the stage index must be in range, or it logs and starts no game. A
	/// malformed colour array only leaves the colours null. A hair index out of range gives no
	/// hair.
	/// </summary>
	private void SetupMultiplayer(int index)
	{
		ExitGames.Client.Photon.Hashtable otherProperties = PhotonNetwork.otherPlayers[0].CustomProperties;

		int stageIndex;
		object classValue = otherProperties["class"];
		float[] colors = otherProperties["equipmentColor"] as float[];
		int hIndex, lIndex, rIndex, aIndex, acIndex, hairIndex, otherPlayerXP;
		Vector3 hairColorValue, skinColorValue;

		if (!TryGetProperty(PhotonNetwork.room.CustomProperties, "stage", out stageIndex)
			|| stageIndex < 0 || stageIndex >= UFE.config.stages.Length
			|| !(classValue is GameSetup.characterClass)
			|| colors == null
			|| !TryGetProperty(otherProperties, "helmet", out hIndex)
			|| !TryGetProperty(otherProperties, "left", out lIndex)
			|| !TryGetProperty(otherProperties, "right", out rIndex)
			|| !TryGetProperty(otherProperties, "armor", out aIndex)
			|| !TryGetProperty(otherProperties, "accessory", out acIndex)
			|| !TryGetProperty(otherProperties, "hair", out hairIndex)
			|| !TryGetProperty(otherProperties, "hairColor", out hairColorValue)
			|| !TryGetProperty(otherProperties, "skinColor", out skinColorValue)
			|| !TryGetProperty(otherProperties, "points", out otherPlayerXP))
		{
			Debug.LogError("Opponent data incorrect!");
			return;
		}

		GameSetup.characterClass opponentClass = (GameSetup.characterClass)classValue;

		Color[] colorNew = null;
		
		List<Color> newColors = new List<Color>();

		// Colours arrive as flat RGB triplets, one per local equipment colour. For example, 6
		// floats give 2 colours.
		if (colors.Length % 3 != 0 || colors.Length /3 != SaveManager.Instance.GameData.EquipmentColor.Length)
		{
			Debug.LogError("Color array incorrect!");
		}
		else
		{
			// Stopping at Length - 2 keeps i + 2 inside the array.
			for (int i = 0; i < colors.Length - 2; i += 3)
			{
				Color color = new Color(colors[i], colors[i + 1], colors[i + 2]);
				newColors.Add(color);
			}
			colorNew = newColors.ToArray();
			
		}
		EquipmentData helmetData = SaveManager.Instance.Setup.Database.GetEquipmentById(hIndex);
		
		EquipmentData leftData = SaveManager.Instance.Setup.Database.GetEquipmentById(lIndex);
		
		EquipmentData rightData = SaveManager.Instance.Setup.Database.GetEquipmentById(rIndex);
		
		EquipmentData armorData = SaveManager.Instance.Setup.Database.GetEquipmentById(aIndex);
		
		EquipmentData accessoryData = SaveManager.Instance.Setup.Database.GetEquipmentById(acIndex);

		Hair hair = null;
		if (hairIndex >= 0 && hairIndex < GameManager.Instance.GameSetup.Database.HairStyles.Length)
		{
			hair = GameManager.Instance.GameSetup.Database.HairStyles[hairIndex];
		}

		Color hairColor = PhotonMultiplayerAPI.Vector3ToColor(hairColorValue);
		Color skinColor = PhotonMultiplayerAPI.Vector3ToColor(skinColorValue);

		bool opponentHasMoreXP = false;
		if (otherPlayerXP > SaveManager.Instance.GameData.MultiplayerXP)
		{
			opponentHasMoreXP = true;
		}

		// Clears any pending "Open" trigger on this menu before the game is set up.
		this.GetComponent<Animator>().ResetTrigger("Open");
		// Both sides of a friend invite (invited and inviting) count as an invite game.
		bool isInvite = PhotonMultiplayerAPI.Instance.gameType == PhotonMultiplayerAPI.GameType.Invited || PhotonMultiplayerAPI.Instance.gameType == PhotonMultiplayerAPI.GameType.Inviting;

		GameManager.Instance.SetupMultiplayerGame(index, stageIndex, opponentClass, colorNew, helmetData, leftData, rightData, armorData, accessoryData, hair, hairColor, skinColor, opponentHasMoreXP, isInvite);
	}

	/// <summary>
	/// Returns false with the default value when the table is null, the key is missing or the
	/// stored object is not a T. A boxed byte, for example, does not match int.
	/// </summary>
	private static bool TryGetProperty<T>(ExitGames.Client.Photon.Hashtable properties, string key, out T value)
	{
		object raw = properties != null ? properties[key] : null;
		if (raw is T)
		{
			value = (T)raw;
			return true;
		}
		value = default(T);
		return false;
	}

	/// <summary>
	/// Polls the friends list every 2 seconds while friendListViewer exists. Each pass handles at
	/// most one tagged friend and returns. The next refresh is then scheduled from that action's
	/// callback, so for a friend request polling waits until the player replies.
	/// </summary>
	void RefreshFriendsList()
	{
		PlayFabManager.Instance.RefreshFriendsList((friends) =>
			{
				if (friendListViewer)
				{
					this.friendListViewer.ShowFriends();
					foreach (FriendInfo info in friends)
					{
						if (info.Tags.Contains("Requested"))
						{
							this.yesNoBox.ShowTextBox(info.TitleDisplayName + " wants to add you as a friend", (reply) =>
			                 {
					                PlayFabManager.Instance.ReplyToFriendRequest(info.FriendPlayFabId, reply);
									Invoke("RefreshFriendsList", 2);
				                });
							return;
						}
						else if (info.Tags.Contains("Rejected"))
						{
							PlayFabManager.Instance.RemoveFriendByID(info.FriendPlayFabId, (success) =>
			                 {
								Invoke("RefreshFriendsList", 2);
				                });
							return;
						}
						else if (info.Tags.Contains("NewAccepted"))
						{
							PlayFabManager.Instance.SetTagsToFriend(info.FriendPlayFabId, new List<string> {"Accepted"}, (success) =>
		                    {
								Invoke("RefreshFriendsList", 2);
	                		});
							return;
						}
					}
					Invoke("RefreshFriendsList", 2);
				}
			});
    }
}
