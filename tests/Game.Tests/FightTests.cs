/*
 * End-to-end tests that drive the game through the stubbed engine. Each test starts a game or the
 * map, advances frames through Host, and checks positions, ambient light, camera state, animator
 * calls or files written under DataPath. Fighters are read back as UFE's player 1 and 2 control
 * scripts, and private fields are read or set by name through Inspector. The report tests parse
 * PerformanceReport.txt with Fps. The reporter tests first configure FightReporter through
 * StartReporter and only then activate it, and read the text file it writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FightTests : GameTest
{
    private static ControlsScript P1 { get { return UFE.GetPlayer1ControlsScript(); } }
    private static ControlsScript P2 { get { return UFE.GetPlayer2ControlsScript(); } }

    private string ReportFile { get { return Path.Combine(DataPath, "PerformanceReport.txt"); } }

    /// <summary>
    /// Compares the length of the difference, so the 0.01 tolerance applies to the whole vector
    /// rather than to each axis.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
    }

    /// <summary>After the tutorial, the game starts the hopeless boss fight: the flying boss (player 2) on the Forest stage.</summary>
    private ControlsScript StartBossFight()
    {
        // Written before StartGame, so the game already sees the tutorial as passed when it
        // starts.
        PlayerPrefs.SetInt("TutorialPassedT", 1);
        StartGame();
        // Reference check that player 2 is built from the first boss's prefab, which lets callers
        // treat P2 as the boss.
        Assert.Same(Scene.Database.Bosses[0].Character.characterPrefab, P2.myInfo.characterPrefab);
        return P2;
    }

    [Fact]
    public void TheStageBackgroundsFollowTheCameraAndLightningFlashes()
    {
        StartBossFight();
        Color ambient = RenderSettings.ambientLight;

        // Backgrounds take the camera's place 2 s in, then follow it from there by their parallax factors.
        GameManager.Instance.Camera.transform.position = new Vector3(10f, 2f, -10f);
        Host.Run(130);
        GameManager.Instance.Camera.transform.position += new Vector3(4f, 1f, 0f);
        Host.Step(1f / 60f);
        // The camera moved from x 10 to 14: Sky's x of 14 follows the whole 4-unit move, while
        // Hills' 12 is 10 plus half of it.
        AssertNear(new Vector3(14f, 11f, 60f), GameObject.Find("Forest Stage(Clone)/Sky").transform.position);
        AssertNear(new Vector3(12f, 4.2f, 30f), GameObject.Find("Forest Stage(Clone)/Hills").transform.position);

        // Lightning flashes for 0.2 s and gives the ambient light back.
        RunUntil(() => RenderSettings.ambientLight != ambient, 300);
        Assert.Equal(new Color(0.9f, 0.9f, 1f, 1f), RenderSettings.ambientLight);
        // Thirteen frames at 1/60 s make about 0.217 s, just past the 0.2 s flash.
        Host.Run(13);
        Assert.Equal(ambient, RenderSettings.ambientLight);
    }

    [Fact]
    public void TheFightCameraRendersDepthUntilItsComponentIsReEnabledWithout()
    {
        StartGame();
        Camera camera = GameManager.Instance.Camera;
        Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);

        TCP2_CameraDepth depth = camera.GetComponent<TCP2_CameraDepth>();
        // Clearing the flag alone is not checked; the disable/enable cycle makes the component
        // apply it again, which puts the camera's mode back to its default.
        depth.RenderDepth = false;
        depth.enabled = false;
        depth.enabled = true;
        Assert.Equal(default(DepthTextureMode), camera.depthTextureMode);
    }

    // The boss is a CPU: it rises and falls by itself within its limits, its shadow and dust on the
    // ground; it holds its height while it plays a move and lands when it loses.
    [Fact]
    public void TheHopelessBossFliesByItselfAndHoldsStillWhileItPlaysAMove()
    {
        ControlsScript boss = StartBossFight();
        // Seeding makes the boss's flight repeatable; otherwise the stub's Random is seeded from
        // the tick count.
        UnityEngine.Random.InitState(5);
        // The starting values are swapped on purpose, so the first sampled height replaces both.
        float low = 10f, high = -10f;
        for (int frame = 0; frame < 600; frame++)
        {
            Host.Step(1f / 60f);
            low = Math.Min(low, boss.transform.position.y);
            high = Math.Max(high, boss.transform.position.y);
            Vector3 at = boss.transform.position;
            AssertNear(new Vector3(at.x, 0f, at.z), boss.GetComponentInChildren<CharacterShadow>().transform.position);
            Assert.Equal(0.05f, boss.GetComponentInChildren<ForceGround>().transform.position.y, 3);
        }
        Assert.True(high - low > 0.5f, "the boss did not fly: " + low + ".." + high);
        // The boss must stay within 0 to 4, with a 0.06 margin on each side for overshoot within a
        // frame.
        Assert.InRange(low, -0.06f, 4.06f);
        Assert.InRange(high, -0.06f, 4.06f);

        // Waits for a clearly airborne height, so a hold can be told apart from landing.
        RunUntil(() => boss.transform.position.y > 0.6f, 1200);
        Assert.True(boss.Physics.ForceGroundState);
        UFE.PlayMove(2, "Orb");
        float height = boss.transform.position.y;
        Host.Run(59);
        Assert.Equal(height, boss.transform.position.y);

        // Player 1 wins the round, so the boss has lost and must stop forcing its height.
        UFE.EndRound(1);
        Host.Step(1f / 60f);
        Assert.False(boss.Physics.ForceGroundState);
    }

    [Fact]
    public void AnArrowFliesTowardTheOpponentAndPlaysItsAnimations()
    {
        StartBossFight();
        UFE.PlayMove(2, "Arrow");
        Animator arrow = GameObject.Find("Chasing Arrow(Clone)").GetComponent<Animator>();

        Host.Run(61);
        // The ±0.05 window around -4 allows float drift over the 61 frames.
        Assert.InRange(arrow.transform.position.x, -4.05f, -3.95f);
        // The stub Animator records each call as "Method:State" in order: first the spawn, then a
        // cross-fade into flight.
        Assert.Equal(new[] { "Play:Spawn", "CrossFade:Fly" }, arrow.Calls);
        Host.Run(60);
        Assert.Equal("CrossFade:Fade", arrow.Calls.Last());
    }

    [Fact]
    public void AFreezeHoldsTheStunnedFighterWhereItStood()
    {
        StartBossFight();
        // Forced by hand because the freeze only holds a stunned fighter.
        P1.currentSubState = SubStates.Stunned;
        UFE.PlayMove(2, "Freeze");
        Host.Step(1f / 60f);
        Vector3 frozenAt = P1.transform.position;
        // Moves P1 between frames; the next step must put it back where the freeze caught it.
        P1.transform.position += Vector3.left;
        Host.Step(1f / 60f);

        Assert.True(P1.Physics.freeze);
        AssertNear(frozenAt, P1.transform.position);
    }

    // The finisher pins the stunned player and the boss to its containers as its animation moves
    // them, its camera on the player, and ends with the move.
    [Fact]
    public void AFinisherPinsBothFightersWithItsCameraOnTheStunnedOne()
    {
        ControlsScript boss = StartBossFight();
        P1.currentSubState = SubStates.Stunned;
        UFE.PlayMove(2, "Finisher");
        MoveCinematic cinematic = UnityEngine.Object.FindObjectOfType<MoveCinematic>();
        Host.Step(1f / 60f);
        AssertNear(new Vector3(1.5f, 0f, 0f), P1.transform.position);
        AssertNear(new Vector3(-1.5f, 0f, 0f), boss.transform.position);

        ((Transform)Inspector.Get(cinematic, "_targetContainer")).localPosition = new Vector3(2f, 1f, 0f);
        Host.Step(1f / 60f);
        Transform follower = cinematic.GetComponentInChildren<CameraFollower>().transform;
        AssertNear(new Vector3(2f, 2.5f, -5f), follower.position);
        AssertNear(new Vector3(0f, -1.5f, 5f).normalized, follower.forward);
        Host.Run(120);
        // Uses UnityEngine.Object's bool conversion: a destroyed cinematic counts as false.
        Assert.False(cinematic);
        Assert.Null(boss.currentMove);
    }

    /// <summary>Top, bottom and average FPS of the line that follows label in the report.</summary>
    private static int[] Fps(string report, string label)
    {
        // The label must come directly before "Top FPS", which ties the numbers to that one
        // section.
        Match line = Regex.Match(report, Regex.Escape(label) + "Top FPS: (\\d+), Bottom FPS: (\\d+), Average FPS: (\\d+)");
        Assert.True(line.Success, label + " not in\n" + report);
        return new[] { int.Parse(line.Groups[1].Value), int.Parse(line.Groups[2].Value), int.Parse(line.Groups[3].Value) };
    }

    [Fact]
    public void PerformanceReportWritesTheMapAndFightFpsToItsFile()
    {
        StartOnMap();
        // Stays on the map for 80 frames at 20 fps before the fight is played at the default step.
        Host.Run(80, 1f / 20f);
        PlayLevel(0);
        Host.Run(200);
        Host.Pause(true);

        string report = File.ReadAllText(ReportFile);
        Assert.StartsWith("-----------Overall FPS:--------------\n\n--------High Quality:-----------\nTop FPS: ", report);
        int[] fight = Fps(report, "Fight FPS:--------------\n\n--------High Quality:-----------\nClear: ");
        int[] map = Fps(report, "Map FPS:--------------\n\n--------High Quality:-----------\n");
        Assert.All(fight, fps => Assert.InRange(fps, 59, 60));
        // Only the map's bottom and average are checked to be exactly 20; its top is skipped.
        Assert.Equal(new[] { 20, 20 }, map.Skip(1));
        // Overall takes the fight's top, the map's bottom, and the integer mean of the two
        // averages.
        Assert.Equal(new[] { fight[0], map[1], (map[2] + fight[2]) / 2 }, Fps(report, "Overall FPS:--------------\n\n--------High Quality:-----------\n"));
    }

    [Theory]
    [InlineData(0, "High")]
    [InlineData(1, "Medium")]
    [InlineData(2, "Low")]
    public void ReportGroupsEachQualityOptionUnderItsHeading(int quality, string heading)
    {
        PlayerPrefs.SetInt("Resolution", quality);
        StartGame();
        Host.Run(130);
        Host.Pause(true);

        string report = File.ReadAllText(ReportFile);
        Assert.Equal(new[] { 60, 60, 60 }, Fps(report, "Fight FPS:--------------\n\n--------" + heading + " Quality:-----------\nClear: "));
        Assert.EndsWith("Map FPS:--------------", report);
        // Only the Overall and Fight sections get a quality heading, since the map was never
        // shown; that is also why the report ends on the bare Map heading.
        Assert.Equal(2, Regex.Matches(report, " Quality:").Count);
    }

    [Fact]
    public void FpsAverageWeighsEachNewSampleHalf()
    {
        PerformanceReport.FpsGroup group = new PerformanceReport.FpsGroup();
        foreach (float fps in new[] { 60f, 30.9f, 30f })
        {
            group.SetFps(fps);
        }

        // Trace: 60 sets top, bottom and average to 60. Then 30.9 gives an average of (60 + 30.9)
        // / 2 = 45.45. Then 30 gives a bottom of 30 and an average of (45.45 + 30) / 2 = 37.725,
        // stored as 37.
        Assert.Equal(new[] { 60, 30, 37 }, new[] { group.TopFps, group.BottomFps, group.AverageFps });
    }

    private string StartReporter(int rounds, params object[] fields)
    {
        StartOnMap();
        // Fields are set in name/value pairs while the reporter is still inactive, so they are in
        // place before it enables.
        Inspector.Set(Scene.FightReporter, "_rounds", rounds);
        for (int i = 0; i < fields.Length; i += 2)
        {
            Inspector.Set(Scene.FightReporter, (string)fields[i], fields[i + 1]);
        }
        Scene.FightReporter.gameObject.SetActive(true);
        // The file is named after the two fighters, Sword and Archer.
        return Path.Combine(DataPath, "Sword vs Archer.txt");
    }

    [Fact]
    public void FightReporterRunsCpuSeriesAndWritesEachWinnerAndTheSummary()
    {
        string file = StartReporter(3);
        RunUntil(() => UFE.IsPlaying);
        Assert.Equal("Castle", UFE.GetStage().stageName);
        Assert.Equal(new[] { "Sword(Clone)", "Archer(Clone)" }, new[] { P1.myInfo.name, P2.myInfo.name });
        RunUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Winner:"), 1200);

        string[] lines = File.ReadAllLines(file);
        // Eight lines: one per round for the 3 rounds, the time line, "Results:", the two win
        // counts and the final winner.
        Assert.Equal(8, lines.Length);
        for (int round = 1; round <= 3; round++)
        {
            Assert.Matches("^Round " + round + " winner: (Sword|Archer) \\(Strenght 1000\\)$", lines[round - 1]);
        }
        Assert.Matches("^Simulation time: [0-9.]+, Simulation speed: 2, Simulation rounds: 3$", lines[3]);
        int swordWins = lines.Take(3).Count(line => line.Contains("winner: Sword"));
        Assert.Equal(new[] { "Results:", "Sword wins: " + swordWins, "Archer wins: " + (3 - swordWins) }, lines.Skip(4).Take(3));
        // Sword is the overall winner only with at least 2 of the 3 rounds.
        Assert.StartsWith("Winner: " + (swordWins > 1 ? "Sword" : "Archer") + ", Ratio: ", lines[7]);
        Assert.False(UFE.IsPlaying);
    }

    [Fact]
    public void StrengthGrowsAfterEachGrowthStepOfRounds()
    {
        string file = StartReporter(5, "_roundsGrowth", 2);
        RunUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Winner:"), 1500);

        int[] logged = File.ReadAllLines(file).Take(5).Select(line => int.Parse(line.Substring(line.IndexOf("Strenght ") + 9).TrimEnd(')'))).ToArray();
        // With a growth step of 2, rounds 1 to 3 log 1000 and rounds 4 and 5 log 1500.
        Assert.Equal(new[] { 1000, 1000, 1000, 1500, 1500 }, logged);
    }

    [Theory]
    [InlineData(new[] { 1, 1, 2 }, "Winner: Sword, Ratio: 50%")]
    [InlineData(new[] { 2, 2, 2, 1, 1 }, "Winner: Archer, Ratio: 33%")]
    [InlineData(new[] { 1, 2 }, "Winner: Archer, Ratio: 0%")]
    public void SummaryNamesTheWinnerAndItsLead(int[] winners, string summary)
    {
        // Ratio traces: {1,1,2} gives Sword 2, Archer 1, a lead of (2-1)/2 = 50%. {2,2,2,1,1}
        // gives Archer 3, Sword 2, so (3-2)/3 = 33%. In {1,2} the 1-1 tie goes to Archer with 0%.
        string file = StartReporter(winners.Length);
        foreach (int winner in winners)
        {
            // P1 converts through Object's bool, so this waits until player 1 exists in the new
            // round.
            RunUntil(() => UFE.IsPlaying && P1);
            UFE.EndRound(winner);
        }

        Assert.EndsWith(summary, File.ReadAllText(file));
    }
}
