/*
 * Drives fights as a player would, from the map through the result screen, and checks what the win
 * panel, the save data and the map show afterwards. Most tests start on the map with StartOnMap,
 * pick a level with PlayLevel or a map button, end the fight with EndFight and click the panel's
 * options; the tutorial tests use StartGame instead, so the tutorial fight runs first. Private
 * fields of the game's objects are read through Inspector.Get. Every wait is counted in host
 * frames of 1/60 s, so a fight must be playing before EndFight is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests : GameTest
{
    /// <summary>
    /// Read again on every use, so it always follows the win panel of the UIManager that currently
    /// exists.
    /// </summary>
    private static WinPanel Win { get { return (WinPanel)Inspector.Get(UIManager.Instance, "_winPanel"); } }

    /// <summary>
    /// The tests pass 1 for a player win and 2 for a loss, as the "YOU WIN" and "YOU LOSE" titles
    /// confirm; one frame is stepped so the result is shown before the caller asserts.
    /// </summary>
    private static void EndFight(int winner)
    {
        UFE.EndRound(winner);
        Host.Step(1f / 60f);
    }

    private static string Title { get { return ((Text)Inspector.Get(Win, "_titleMessage")).text; } }

    [Fact]
    public void TappingAMapPointAndDraggingThenPlayStartsThatLevel()
    {
        StartOnMap();
        Vector2 at = Camera.main.WorldToScreenPoint(Point(0).transform.position);
        // 120 px to the right misses the point's collider, so no info popup is created.
        Tap(new Vector2(at.x + 120f, at.y));
        Assert.Null(UnityEngine.Object.FindObjectOfType<MapInfoDisplayer>());
        Tap(at);
        Assert.Equal("Level 1", ((Text)Inspector.Get(UnityEngine.Object.FindObjectOfType<MapInfoDisplayer>(), "_nameText")).text);

        // A drag from x 500 to x 900 spread over three frames: press, move the mouse, release.
        Touch(TouchPhase.Began, new Vector2(500, 500));
        Input.mousePosition = new Vector2(900, 500);
        Host.Step(1f / 60f);
        Touch(TouchPhase.Ended, new Vector2(900, 500));
        // Expected x is 10 − 5·16/9 ≈ 1.111, compared to three decimals.
        Assert.Equal(10f - 5f * 16f / 9f, Camera.main.transform.position.x, 3);

        Click("Canvas/MapInfoDisplayer/Play");
        RunUntil(() => UFE.IsPlaying);
        Assert.Equal("Level 1", GameManager.Instance.CurrentLevel.Name);
        Assert.Equal(GameSetup.levels.fight, GameManager.Instance.GameLocation);
    }

    [Fact]
    public void InfiniteModeWinRaisesItsLevelAndContinueStartsTheNextFight()
    {
        StartOnMap();
        Click("Canvas/Infinite Mode");
        RunUntil(() => UFE.IsPlaying);
        Click("Canvas/BoostPanel/Skip");
        EndFight(1);

        Assert.Equal(1, Data.InfiniteLevel);
        // GameObject.Find skips inactive objects, so a false result means Next Level is not shown
        // for infinite mode.
        Assert.False(GameObject.Find("Canvas/WinPanel/Win Options/Next Level"));
        Click("Canvas/WinPanel/Continue");
        RunUntil(() => UFE.IsPlaying);
        Assert.Equal(MapPoint.MapPointInfo.levelType.Infinite, GameManager.Instance.CurrentLevel.Type);
    }

    [Fact]
    public void WinPanelShowsTheResultAndNextLevelReplayContinueDoWhatTheySay()
    {
        StartOnMap();
        PlayLevel(0);
        EndFight(1);
        Assert.Equal("YOU WIN", Title);
        Assert.Equal(1, Data.MapLevel);
        // A win on the first level sets MapLevel to 1 and gives that level 3 stars.
        Assert.Equal(3, Data.LevelsData[0].Stars);

        Click("Canvas/WinPanel/Win Options/Next Level");
        RunUntil(() => UFE.IsPlaying);
        Assert.Equal("Level 2", GameManager.Instance.CurrentLevel.Name);
        Click("Canvas/BoostPanel/Skip");
        EndFight(2);
        Assert.Equal("YOU LOSE", Title);
        // The loss leaves MapLevel unchanged.
        Assert.Equal(1, Data.MapLevel);

        Click("Canvas/WinPanel/Replay");
        RunUntil(() => UFE.IsPlaying);
        Assert.Equal("Level 2", GameManager.Instance.CurrentLevel.Name);
        Click("Canvas/BoostPanel/Skip");
        EndFight(1);
        Click("Canvas/WinPanel/Continue");
        Host.Run(10);

        Assert.False(Win.gameObject.activeSelf);
        Assert.False(UFE.IsPlaying);
        Assert.Equal(2, Data.MapLevel);
        Assert.True(MapManager.Instance.LevelUnlocker.gameObject.activeSelf);
        // Point(2) is stage 2 / 3 = 0, point 2 % 3 = 2: the first stage's last point, now
        // unlocked.
        Assert.False(((GameObject)Inspector.Get(Point(2), "_lockedDisplay")).activeSelf);

        // The level unlocked by the stage's last level lies on the next stage, which replaces this one.
        PlayLevel(2);
        EndFight(1);
        Click("Canvas/WinPanel/Continue");
        Host.Run(10);
        // Winning point 2 hides stage 0 and shows stage 1.
        Assert.Equal(new[] { false, true }, new[] { MapStageManager.Instance.Stages[0].Container.activeSelf, MapStageManager.Instance.Stages[1].Container.activeSelf });
    }

    [Fact]
    public void DoubleRewardPaysTheMatchGoldAgainAfterAnAdAndStartsItsCooldown()
    {
        StartOnMap();
        PlayLevel(0);
        EndFight(1);
        // Gold and the match reward are taken after the win has paid, so the button must add
        // exactly _lastGoldReward more.
        int gold = Data.Gold;
        int won = (int)Inspector.Get(Win, "_lastGoldReward");

        Click("Canvas/WinPanel/_rewardButton");
        Host.Step(1f / 60f);

        Assert.Equal(gold + won, Data.Gold);
        // Only a lower bound is checked, since a frame has passed since the cooldown started.
        Assert.True(GameManager.Instance.VideoDoubleRewardTimeLeft > 590);
        Assert.False(((CanvasGroup)Inspector.Get(Win, "_rewardButton")).interactable);
    }

    [Fact]
    public void BoostBoughtBeforeTheFightAddsBonusDamage()
    {
        StartOnMap();
        Data.Gold = 150;
        // The boost panel is kept, so the boost options can be bought before the fight.
        PlayLevel(0, false);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("+25%", ((Text)Inspector.Get(GameObject.Find("Canvas/BoostPanel/Boost 1").GetComponent<BoostOption>(), "_boostAmountText")).text);

        Click("Canvas/BoostPanel/Boost 1/Buy");
        Click("Canvas/BoostPanel/Boost 2/Watch Ad");
        Host.Run(2);

        // 150 − 50 = 100 gold paid for Boost 1; the ad boost costs no gold.
        Assert.Equal(50, Data.Gold);
        // The bonus is read through player 1's OpControlsScript and matches the "+25%" label.
        Assert.Equal(0.25f, UFE.GetPlayer1ControlsScript().OpControlsScript.BonusDamagePercent);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameObject.Find("Canvas/BoostPanel"));
    }

    [Fact]
    public void VideoRewardButtonPaysAfterAnAdAndCountsDown()
    {
        StartOnMap();
        int gold = Data.Gold;
        Button button = GameObject.Find("Canvas/Video Reward").GetComponent<Button>();
        Click("Canvas/Video Reward");
        Host.Run(2);

        // Each ad reward pays 200 gold.
        Assert.Equal(gold + 200, Data.Gold);
        Assert.False(button.interactable);
        // 29:59 is 1799 seconds, one second short of the 30 minute wait.
        Assert.Equal("29:59", ((Text)Inspector.Get(button.GetComponent<VideoRewardButton>(), "_counter")).text);

        // 1801 seconds back is one second past 30 minutes, so the next frame makes the button
        // interactable again.
        Data.LastRewardAd = DateTime.Now.AddSeconds(-1801);
        Host.Step(1f / 60f);
        Assert.True(button.interactable);
        Click("Canvas/Video Reward");
        Host.Run(2);
        Assert.Equal(gold + 400, Data.Gold);
    }

    [Fact]
    public void EndingComicPlaysItsPanelsAfterTheLastLevelAndGoesBackToTheMap()
    {
        StartOnMap();
        // Point(5) is stage 5 / 3 = 1, point 5 % 3 = 2, so the last level lies on the second
        // stage.
        Data.MapLevel = 5;
        Click("Canvas/MapManager/_lastLevelButton");
        Host.Run(60);
        Assert.True(MapStageManager.Instance.Stages[1].Container.activeSelf);
        PlayLevel(5);
        EndFight(1);

        ComicStrip strip = UnityEngine.Object.FindObjectOfType<ComicStrip>();
        TMPro.TextMeshProUGUI text = (TMPro.TextMeshProUGUI)Inspector.Get(strip, "_text");
        Host.Run(30);
        Assert.Equal("The last guardian falls.", text.text);
        // Each panel click moves the comic to its next line; the runs between clicks let the text
        // appear.
        Click("Canvas/Comic Strip(Clone)/Panels/Panel(Clone)");
        Assert.Equal("The kingdom is free.", text.text);
        Click("Canvas/Comic Strip(Clone)/Panels/Panel(Clone)");
        Host.Run(60);
        Assert.Equal("Your journey ends here.", text.text);
        Click("Canvas/Comic Strip(Clone)/Panels/Panel(Clone)");
        Host.Run(60);

        // Unity's null check is false once the strip is destroyed.
        Assert.False(strip);
        Assert.False(Win.gameObject.activeSelf);
        Assert.Equal(GameSetup.levels.map, GameManager.Instance.GameLocation);
    }

    [Fact]
    public void TutorialFightStepsThroughItsTargetsAndItsLevelUpShowsBeforeTheHopelessBoss()
    {
        StartGame();
        TutorialManager.Tutorial tutorial = TutorialManager.Instance.CurrentTutorial;
        Text description = (Text)Inspector.Get(TutorialManager.Instance, "_description");
        Assert.Equal("Defeat the enemy! Tap to start.", description.text);
        Click("Canvas/Tutorial");
        Assert.Equal("Tap to attack", description.text);
        // A tap while the indicator still moves to the button is ignored.
        Click("Canvas/Tutorial/Indicator");
        // The tutorial is still active and the early tap started no move.
        Assert.Equal(new object[] { true, null }, new object[] { TutorialManager.Instance.Activated, UFE.GetPlayer1ControlsScript().currentMove });
        // 90 frames let the indicator reach the button, so the next tap is accepted.
        Host.Run(90);
        Click("Canvas/Tutorial/Indicator");
        Assert.Equal("Arrow", UFE.GetPlayer1ControlsScript().currentMove.moveName);

        // The result screen resumes the tutorial at the step its Continue button adds.
        EndFight(1);
        Assert.Equal("Tap Continue", description.text);
        Assert.True(TutorialManager.Instance.Activated);
        Host.Run(90);
        Click("Canvas/Tutorial/Indicator");

        // The step added by the result screen's Continue button brings the tutorial to step 2,
        // which ends it.
        Assert.Equal(2, tutorial.CurrentStep);
        Assert.False(TutorialManager.Instance.Activated);
        // Back on the map, the tutorial's level-up shows; the hopeless boss fight waits until it is closed.
        Host.Run(30);
        LevelUpPanel levelUp = MapManager.Instance.LevelUpPanel;
        // The level-up panel shows level 1 to 2 and 100 gold.
        Assert.Equal(new[] { "1", "2", "100" }, Array.ConvertAll(new[] { "_fromLevelText", "_toLevelText", "_goldText" }, field => ((Text)Inspector.Get(levelUp, field)).text));
        // The hopeless boss fight has not started while the level-up panel is open.
        Assert.False(UFE.IsPlaying);
        Click("Canvas/LevelUpPanel/Close");
        RunUntil(() => UFE.IsPlaying);
        Assert.Equal("Hopeless Boss", GameManager.Instance.CurrentLevel.Name);
    }

    [Fact]
    public void AStepAddedToTheRunningTutorialIsShownNext()
    {
        StartGame();
        // The added step has no target and its own text; it must be the first one shown after the
        // starting tap.
        TutorialManager.Instance.CurrentTutorial.AddNextStep(new TutorialManager.Tutorial.TargetType(null, 1f, "Watch out", TutorialManager.Tutorial.TargetType.descriptionPosition.Top, false));
        Click("Canvas/Tutorial");
        Assert.Equal("Watch out", ((Text)Inspector.Get(TutorialManager.Instance, "_description")).text);
    }

    [Fact]
    public void StageArrowsStopAtTheEndsOfTheMap()
    {
        StartOnMap();
        // The first stage has no previous button.
        Assert.False(GameObject.Find("Canvas/UIManager/_previousStageButton"));
        // A second tap while the map moves is ignored.
        Click("Canvas/UIManager/_nextStageButton");
        Click("Canvas/UIManager/_nextStageButton");
        Host.Run(60);

        // After 60 frames the map rests on stage 1 and only one stage move happened.
        Assert.Same(MapStageManager.Instance.Stages[1], MapManager.Instance.CurrentStage);
        Assert.False(MapStageManager.Instance.Stages[0].Container.activeSelf);
        // The next button is hidden, so stage 1 is the end the arrows reach.
        Assert.False(GameObject.Find("Canvas/UIManager/_nextStageButton"));
    }

    [Theory]
    [InlineData(3, "Map Point 4")]
    [InlineData(99, "Map Point 6")]
    public void LastLevelIsTheSavedLevelsPointElseTheLastPoint(int mapLevel, string point)
    {
        StartOnMap();
        Data.MapLevel = mapLevel;
        // A level of 3 picks "Map Point 4"; 99 lies past every point, so the last point is
        // returned.
        Assert.Equal(point, MapManager.Instance.LastLevel.name);
    }

    [Fact]
    public void OfferShowsOnceEveryDisplayOfferFrequencyMatchesAndBuyingItGivesItsChestAndOfferTime()
    {
        StartOnMap();
        GameObject offer = (GameObject)Inspector.Get(UnityEngine.Object.FindObjectOfType<OfferPanel>(), "_panel");
        // Marked before the matches so the Buy click at the end completes its purchase.
        UnityEngine.Purchasing.UnityPurchasing.MarkPaid("starter_offer");
        for (int match = 1; match <= 6; match++)
        {
            PlayLevel(0);
            EndFight(2);
            Click("Canvas/WinPanel/Continue");
            // The offer shows after matches 3 and 6 only: match % 3 == 0.
            Assert.Equal(match % 3 == 0, offer.activeSelf);
            if (match == 3)
            {
                // The offer shown after match 3 is closed so the loop can go on.
                Click("Canvas/OfferPanel/_panel/Close");
            }
            // The losses' experience levels up after the fourth: its panel holds the offer back until closed.
            if (match == 4)
            {
                Click("Canvas/LevelUpPanel/Close");
            }
        }
        int gems = Data.Gems;
        Click("Canvas/OfferPanel/_panel/Buy");
        Host.Step(1f / 60f);
        Assert.False(offer.activeSelf);
        // A chest reward was shown by the shop's reward displayer.
        Assert.NotEqual(string.Empty, ((Text)Inspector.Get(Inspector.Get(ShopManager.Instance, "_rewardDisplayer"), "_name")).text);
        // Quitting saves and the restart reads the same data folder, so the gems and purchase time
        // below come from the save.
        Restart(StartOnMap);

        Assert.Equal(gems + 50, Data.Gems);
        // The purchase time must lie within the last minute.
        Assert.InRange((DateTime.Now - Data.LastOfferPurchase).TotalMinutes, 0, 1);
    }

    [Fact]
    public void StarsFollowTheFightTimeAndEachPlaysOneSound()
    {
        StartOnMap();
        PlayLevel(0);
        // The fight lasts long enough to lose the third star, leaving two.
        Host.Run(45, 1f);
        EndFight(1);
        GameObject[] stars = (GameObject[])Inspector.Get(Win, "_stars");
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(stars, star => star.activeSelf));

        Win.StarSound();
        Win.StarSound();
        Win.StarSound();
        // Three calls give two sounds: one per earned star.
        Assert.Equal(new[] { "Star", "Star" }, Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.clip.name));
        Click("Canvas/WinPanel/Continue");
        // The map point shows the same two stars after Continue.
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll((GameObject[])Inspector.Get(Point(0), "_stars"), star => star.activeSelf));
    }

    [Fact]
    public void ATipShowsOnEveryThirdLossInARowAndAWinHidesIt()
    {
        StartOnMap();
        GameObject tip = (GameObject)Inspector.Get(Win, "_tipContainer");
        PlayLevel(0);
        for (int loss = 1; loss <= 3; loss++)
        {
            EndFight(2);
            // The tip appears on the third loss in a row only.
            Assert.Equal(loss == 3, tip.activeSelf);
            Click("Canvas/WinPanel/Replay");
            RunUntil(() => UFE.IsPlaying);
            Click("Canvas/BoostPanel/Skip");
        }
        // The tip text is one of GameSetup's tips.
        Assert.Contains(((Text)Inspector.Get(Win, "_tipText")).text, GameManager.Instance.GameSetup.Tips);
        EndFight(1);
        Assert.False(tip.activeSelf);
    }

    [Fact]
    public void TheWinPanelTakesOneOptionOnly()
    {
        StartOnMap();
        PlayLevel(0);
        EndFight(1);
        // Next Level and Continue are tapped while the replay starts.
        Click("Canvas/WinPanel/Replay");
        // Both clicks come after Replay has been taken and must change nothing.
        Click("Canvas/WinPanel/Win Options/Next Level");
        Click("Canvas/WinPanel/Continue");
        RunUntil(() => UFE.IsPlaying);

        Assert.Equal("Level 1", GameManager.Instance.CurrentLevel.Name);
        // No level was unlocked, since the map was never reached.
        Assert.False(MapManager.Instance.LevelUnlocker.gameObject.activeSelf);
        Assert.Equal(GameSetup.levels.fight, GameManager.Instance.GameLocation);
    }
}
