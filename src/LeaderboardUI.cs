/*
 * Shows the PlayFab "Points" statistic in two views: the global top list and the list around the
 * local player. Open resets state and starts a coroutine that waits for login and then sends both
 * requests. Each callback caches its list and sets its flag, and Show draws only once both flags
 * are set. Show builds a pool of 100 rows from the prefab the first time it draws. It fills one
 * row per result, hides the rest, colours the local player's row and scrolls. The toggle handlers
 * switch the view and redraw from the cached lists, and closing destroys the pooled rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;

public class LeaderboardUI : MonoBehaviour
{
    public enum LeaderboardType
    {
        Global,
        Player
    }

    public LeaderboardEntry entryPrefab;
    public GameObject loading;
    public RectTransform contentPanel;
    public Toggle global;
    public ScrollRect scrollRect;

    public RectTransform viewoport;

    public Color otherPlayersColor = Color.white;
    /// <summary>
    /// The 89/46/0 byte colour, given as 0-1 floats.
    /// </summary>
    public Color playerColor = new Color(89/255f, 46/255f, 0f);

    /// <summary>
    /// The view being drawn, switched by the two toggle handlers.
    /// </summary>
    private LeaderboardType leaderboardType;

    /// <summary>
    /// Set by the request callbacks, and Show returns at once until both are true.
    /// </summary>
    private bool fetchedGlobal;
    private bool fetchedPlayer;

    /// <summary>
    /// Cached results, so switching views redraws without fetching again.
    /// </summary>
    private List<PlayerLeaderboardEntry> globalLeaderboard;
    private List<PlayerLeaderboardEntry> playerLeaderboard;
    /// <summary>
    /// Row pool. When it is empty, the next Show rebuilds it. Open(false) destroys the rows and
    /// clears it.
    /// </summary>
    private List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

    /// <summary>
    /// Destroying the rows here means the next opening builds a fresh pool.
    /// </summary>
    private void OnDisable()
    {
        Open(false);
    }

    public void Open(bool open)
    {
        if (open)
        {
            loading.SetActive(true);
            // The prefab stays hidden in the scene and is only switched on while it is being
            // cloned.
            entryPrefab.gameObject.SetActive(false);
            // Both flags reset so Show waits for fresh results of both requests before drawing
            // anything, also when the toggle below fires.
            fetchedGlobal = false;
            fetchedPlayer = false;
            global.isOn = true;
            leaderboardType = LeaderboardType.Global;

            StartCoroutine(WaitUntilLoggedInAndGetDataCr());
        }
        else
        {
            foreach (var e in entries)
            {
                Destroy(e.gameObject);
            }

            entries.Clear();
        }
    }

    IEnumerator WaitUntilLoggedInAndGetDataCr()
    {
        // Polls once per frame until PlayFab reports a login.
        while (!PlayFabManager.Instance.IsLoggedInPlayfab)
        {
            yield return null;
        }

        // Asks for 100 results, the same count as the row pool.
        var leaderboardGlobalRequest = new GetLeaderboardRequest { StatisticName = "Points", MaxResultsCount = 100 };
        // Whichever callback arrives second calls Show. On an error the result is only logged, so
        // its flag stays false and the loading indicator stays up.
        PlayFabClientAPI.GetLeaderboard(leaderboardGlobalRequest, (result) => {

            globalLeaderboard = result.Leaderboard;
            fetchedGlobal = true;
            if (fetchedGlobal && fetchedPlayer)
            {
                this.Show();
            }

        }, (error) => {
            Debug.LogError("PLAYFAB Error:" + error.GenerateErrorReport());
        });

        var leaderboardPlayerRequest = new GetLeaderboardAroundPlayerRequest {StatisticName = "Points", MaxResultsCount = 100};
        PlayFabClientAPI.GetLeaderboardAroundPlayer(leaderboardPlayerRequest, (result) => {

            playerLeaderboard = result.Leaderboard;
            fetchedPlayer = true;
            if (fetchedGlobal && fetchedPlayer)
            {
                this.Show();
            }

        }, (error) => {
            Debug.LogError("PLAYFAB Error:" + error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Toggles also call their handler with false when they switch off, and that call is ignored.
    /// </summary>
    public void ShowGlobal(bool value)
    {
        if (!value)
        {
            return;
        }
        leaderboardType = LeaderboardType.Global;
        Show();
    }

    public void ShowAroundPlayer(bool value)
    {
        if (!value)
        {
            return;
        }

        leaderboardType = LeaderboardType.Player;
        Show();
    }

    private void Show()
    {
        if (!fetchedGlobal || !fetchedPlayer)
        {
            return;
        }

        loading.SetActive(false);
        // The pool is built only once per opening, with all 100 rows made whatever the result
        // count.
        if (entries.Count == 0)
        {
            // The prefab is activated first so that the clones start active.
            entryPrefab.gameObject.SetActive(true);
            for (int i = 0; i < 100; i++)
            {
                LeaderboardEntry entry = Instantiate(entryPrefab);
                // Reparenting keeps the world scale, so the local scale is reset to one.
                entry.transform.SetParent(contentPanel);
                entry.transform.localScale = Vector3.one;
                entries.Add(entry);
            }
            entryPrefab.gameObject.SetActive(false);
        }
        List<PlayerLeaderboardEntry> playersToShow = new List<PlayerLeaderboardEntry>();
        if (leaderboardType == LeaderboardType.Global)
        {
            playersToShow = globalLeaderboard;
        }

        if (leaderboardType == LeaderboardType.Player)
        {
            playersToShow = playerLeaderboard;
        }

        // Row index of the local player, or -1 when the player is not in the list.
        int myIndex = -1;

        // Each request asks for at most 100 results, which matches the 100 pooled rows indexed
        // here.
        for (int i = 0; i < playersToShow.Count; i++)
        {
            LeaderboardEntry entry = entries[i];
            var playerResult = playersToShow[i];

            // The rank shown is the player's place on the whole board (Position counts from 0), so
            // the around-player view shows real ranks too.
            entry.nameText.text = (playerResult.Position + 1) + ". " + playerResult.DisplayName;
            entry.scoreText.text = playerResult.StatValue.ToString();
            entries[i].gameObject.SetActive(true);
            if (playerResult.PlayFabId == PlayFabManager.Instance.PlayFabID)
            {
                entry.nameText.color = playerColor;
                entry.scoreText.color = playerColor;
                myIndex = i;
            }
            else
            {
                entry.nameText.color = otherPlayersColor;
                entry.scoreText.color = otherPlayersColor;
            }
        }

        // Hides the pooled rows left over beyond the current result count.
        for (int i = playersToShow.Count; i < entries.Count; i++)
        {
            entries[i].gameObject.SetActive(false);
        }

        if (leaderboardType == LeaderboardType.Global)
        {
            // A normalized position of 1 is the top of a vertical ScrollRect.
            scrollRect.verticalNormalizedPosition = 1;
        }

        if (leaderboardType == LeaderboardType.Player)
        { 
            // Counts rows that fit in the viewport. A 500-high viewport with 50-high rows gives
            // 10.
            float visibleRows = viewoport.rect.height / entryPrefab.rectTransform.rect.height;
            // Chooses a first visible row that puts the player's row in the middle. With myIndex
            // 40 and 10 visible rows: 40 - 5 + 0.5 = 35.5. When myIndex is -1 the value clamps to
            // 0, the top.
            float topRow = Mathf.Max(myIndex- visibleRows / 2 + 0.5f, 0);

            // Everything fits, so there is nothing to scroll.
            if (playersToShow.Count - visibleRows <= 0)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
            else if (playersToShow.Count - visibleRows < 1)
            {
                // When less than one row overflows, it snaps to an end by which half of the list
                // holds the player. The middle is used only for odd counts: with 11 rows, floor 5
                // and ceil 6 leave myIndex 5 at 0.5.
                if (myIndex < Mathf.Floor(playersToShow.Count / 2f))
                {
                    scrollRect.verticalNormalizedPosition = 1;
                }
                else if (myIndex >= Mathf.Ceil(playersToShow.Count / 2f))
                {
                    scrollRect.verticalNormalizedPosition = 0;
                }
                else
                {
                    scrollRect.verticalNormalizedPosition = 0.5f;
                }

            }
            else
            {
                // The scroll range is the count minus the visible rows. For 100 rows, 10 visible
                // and topRow 35.5: 1 - 35.5/90 ≈ 0.61.
                scrollRect.verticalNormalizedPosition = 1 - (topRow / (playersToShow.Count - visibleRows));
            }
        }
    }
}
