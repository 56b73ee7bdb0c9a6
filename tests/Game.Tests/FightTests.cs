using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FightTests : GameTest
{
    private static ControlsScript P1 { get { return UFE.GetPlayer1ControlsScript(); } }
    private static ControlsScript P2 { get { return UFE.GetPlayer2ControlsScript(); } }

    private string ReportFile { get { return Path.Combine(DataPath, "PerformanceReport.txt"); } }

    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
    }

    [Fact]
    public void FightBehavioursMoveTheFightersTheStageAndTheCameraFrameByFrame()
    {
        // After the tutorial, the game starts the hopeless boss fight: the flying boss on the Forest stage.
        PlayerPrefs.SetInt("TutorialPassedT", 1);
        StartGame();
        Camera camera = GameManager.Instance.Camera;
        Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
        ControlsScript boss = P2;
        Assert.Same(Scene.Database.Bosses[0].Character.characterPrefab, boss.myInfo.characterPrefab);

        // Backgrounds take the camera's place 2 s in, then follow it by their parallax factors.
        Color ambient = RenderSettings.ambientLight;
        Host.Run(130);
        camera.transform.position += new Vector3(4f, 1f, 0f);
        Host.Step(1f / 60f);
        AssertNear(new Vector3(4f, 9f, 60f), GameObject.Find("Forest Stage(Clone)/Sky").transform.position);
        AssertNear(new Vector3(2f, 2.2f, 30f), GameObject.Find("Forest Stage(Clone)/Hills").transform.position);

        // Lightning flashes for 0.2 s and gives the ambient light back.
        RunUntil(() => RenderSettings.ambientLight != ambient, 300);
        Assert.Equal(new Color(0.9f, 0.9f, 1f, 1f), RenderSettings.ambientLight);
        Host.Run(13);
        Assert.Equal(ambient, RenderSettings.ambientLight);

        // A pooled arrow cast at the boss flies toward its side, replaying its animations on each use.
        GameObject arrow = UnityEngine.Object.Instantiate(Scene.ChasingProjectile);
        arrow.GetComponent<ProjectileMoveScript>().opControlsScript = boss;
        Host.Run(61);
        Assert.InRange(arrow.transform.position.x, 5.8f, 6f);
        Assert.Equal(new[] { "Play:Spawn", "CrossFade:Fly" }, arrow.GetComponent<Animator>().Calls);
        Host.Run(60);
        Assert.Equal("CrossFade:Fade", arrow.GetComponent<Animator>().Calls.Last());
        arrow.SetActive(false);
        arrow.SetActive(true);
        Host.Run(31);
        Assert.InRange(arrow.transform.position.x, 8.9f, 9.5f);
        Assert.Equal("Play:Spawn", arrow.GetComponent<Animator>().Calls[3]);
        // The homing orb's chaser only takes its target (its FixedUpdate is empty in the game): it stays put.
        GameObject orb = UnityEngine.Object.Instantiate(Scene.HomingProjectile);
        orb.GetComponent<ProjectileMoveScript>().opControlsScript = boss;
        orb.SetActive(false);
        orb.SetActive(true);
        Host.Run(2);
        AssertNear(Vector3.zero, orb.transform.position);

        // The boss stuns the player: the freeze effect holds the player where it stood.
        P1.currentSubState = SubStates.Stunned;
        GameObject freeze = UnityEngine.Object.Instantiate(Scene.FreezeEffect);
        Host.Step(1f / 60f);
        Vector3 frozenAt = P1.transform.position;
        P1.transform.position += Vector3.left;
        Host.Step(1f / 60f);
        Assert.True(P1.Physics.freeze);
        AssertNear(frozenAt, P1.transform.position);
        UnityEngine.Object.Destroy(freeze);

        // The finisher pins the player and the boss to its containers, its camera on the player.
        MoveCinematic cinematic = UnityEngine.Object.Instantiate(Scene.FinisherCinematic).GetComponent<MoveCinematic>();
        Host.Step(1f / 60f);
        AssertNear(new Vector3(1.5f, 0f, 0f), P1.transform.position);
        AssertNear(new Vector3(-1.5f, 0f, 0f), boss.transform.position);
        ((Transform)Inspector.Get(cinematic, "_targetContainer")).localPosition = new Vector3(2f, 1f, 0f);
        Host.Step(1f / 60f);
        Transform follower = cinematic.GetComponentInChildren<CameraFollower>().transform;
        AssertNear(new Vector3(2f, 2.5f, -5f), follower.position);
        AssertNear(new Vector3(0f, -1.5f, 5f).normalized, follower.forward);
        cinematic.Finish();
        Host.Step(1f / 60f);
        Assert.False(cinematic);

        // The boss flies up on held Up to its top limit, its shadow and dust staying on the ground.
        boss.inputHeldDown[ButtonPress.Up] = 1f;
        Host.Run(120);
        Assert.InRange(boss.transform.position.y, 4f, 4.06f);
        Assert.True(boss.Physics.ForceGroundState);
        AssertNear(new Vector3(-1.5f, 0f, 0f), boss.GetComponentInChildren<CharacterShadow>().transform.position);
        AssertNear(new Vector3(-1.5f, 0.05f, 0f), boss.GetComponentInChildren<ForceGround>().transform.position);
        boss.inputHeldDown[ButtonPress.Up] = 0f;
        boss.inputHeldDown[ButtonPress.Down] = 1f;
        Host.Run(120);
        Assert.InRange(boss.transform.position.y, 0.44f, 0.5f);

        // With auto control ticked, random bursts move it within its limits.
        boss.inputHeldDown[ButtonPress.Down] = 0f;
        UnityEngine.Random.InitState(5);
        Inspector.Set(boss.GetComponentInChildren<FlyingCharacter>(), "_autoControl", true);
        float low = 10f, high = -10f;
        for (int frame = 0; frame < 600; frame++)
        {
            Host.Step(1f / 60f);
            low = Math.Min(low, boss.transform.position.y);
            high = Math.Max(high, boss.transform.position.y);
        }
        Assert.True(high - low > 0.5f, "no burst moved the boss: " + low + ".." + high);
        Assert.InRange(low, -0.06f, 4.06f);
        Assert.InRange(high, -0.06f, 4.06f);

        boss.isDead = true;
        Host.Step(1f / 60f);
        Assert.False(boss.Physics.ForceGroundState);

        // The depth texture flag is cleared again when the camera's component is re-enabled without it.
        Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
        TCP2_CameraDepth depth = camera.GetComponent<TCP2_CameraDepth>();
        depth.RenderDepth = false;
        depth.enabled = false;
        depth.enabled = true;
        Assert.Equal(default(DepthTextureMode), camera.depthTextureMode);
    }

    /// <summary>A player past the story (tutorial and hopeless boss): the game starts on the map.</summary>
    private void StartOnMap()
    {
        PlayerPrefs.SetInt("TutorialPassedT", 1);
        PlayerPrefs.SetInt("HopelessBossPassed", 1);
        Scene = GameScene.Register();
        SceneManager.LoadScene(GameScene.Name);
        Host.Run(10);
        Assert.False(UFE.IsPlaying);
    }

    /// <summary>Top, bottom and average FPS of the line that follows label in the report.</summary>
    private static int[] Fps(string report, string label)
    {
        Match line = Regex.Match(report, Regex.Escape(label) + "Top FPS: (\\d+), Bottom FPS: (\\d+), Average FPS: (\\d+)");
        Assert.True(line.Success, label + " not in\n" + report);
        return new[] { int.Parse(line.Groups[1].Value), int.Parse(line.Groups[2].Value), int.Parse(line.Groups[3].Value) };
    }

    [Fact]
    public void PerformanceReportWritesTheMapAndFightFpsToItsFile()
    {
        StartOnMap();
        Host.Run(80, 1f / 20f);
        MapManager.Instance.SelectLevel(Scene.Levels[1].Info);
        RunUntil(() => GameObject.Find("BoostPanel/Skip"));
        GameObject.Find("BoostPanel/Skip").GetComponent<Button>().onClick.Invoke();
        Host.Run(200);
        Host.Pause(true);

        string report = File.ReadAllText(ReportFile);
        Assert.StartsWith("-----------Overall FPS:--------------\n\n--------High Quality:-----------\nTop FPS: ", report);
        int[] fight = Fps(report, "Fight FPS:--------------\n\n--------High Quality:-----------\nClear: ");
        int[] map = Fps(report, "Map FPS:--------------\n\n--------High Quality:-----------\n");
        Assert.All(fight, fps => Assert.InRange(fps, 59, 60));
        Assert.Equal(new[] { 20, 20 }, map.Skip(1));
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

        Assert.Equal(new[] { 60, 30, 37 }, new[] { group.TopFps, group.BottomFps, group.AverageFps });
    }

    private string StartReporter(int rounds, params object[] fields)
    {
        StartOnMap();
        Inspector.Set(Scene.FightReporter, "_rounds", rounds);
        for (int i = 0; i < fields.Length; i += 2)
        {
            Inspector.Set(Scene.FightReporter, (string)fields[i], fields[i + 1]);
        }
        Scene.FightReporter.gameObject.SetActive(true);
        return Path.Combine(DataPath, "Sword vs Archer.txt");
    }

    [Fact]
    public void FightReporterRunsCpuSeriesAndWritesEachWinnerAndTheSummary()
    {
        UFE.RoundDuration = 1f;
        string file = StartReporter(3);
        RunUntil(() => UFE.IsPlaying);
        Assert.Equal("Castle", UFE.GetStage().stageName);
        Assert.Equal(new[] { "Sword(Clone)", "Archer(Clone)" }, new[] { P1.myInfo.name, P2.myInfo.name });
        RunUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Winner:"), 1200);

        string[] lines = File.ReadAllLines(file);
        Assert.Equal(8, lines.Length);
        for (int round = 1; round <= 3; round++)
        {
            Assert.Matches("^Round " + round + " winner: (Sword|Archer) \\(Strenght 1000\\)$", lines[round - 1]);
        }
        Assert.Matches("^Simulation time: [0-9.]+, Simulation speed: 2, Simulation rounds: 3$", lines[3]);
        int swordWins = lines.Take(3).Count(line => line.Contains("winner: Sword"));
        Assert.Equal(new[] { "Results:", "Sword wins: " + swordWins, "Archer wins: " + (3 - swordWins) }, lines.Skip(4).Take(3));
        Assert.StartsWith("Winner: " + (swordWins > 1 ? "Sword" : "Archer") + ", Ratio: ", lines[7]);
        Assert.False(UFE.IsPlaying);
    }

    [Fact]
    public void StrengthGrowsAfterEachGrowthStepOfRounds()
    {
        UFE.RoundDuration = 0.5f;
        string file = StartReporter(5, "_roundsGrowth", 2);
        RunUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("Winner:"), 1500);

        int[] logged = File.ReadAllLines(file).Take(5).Select(line => int.Parse(line.Substring(line.IndexOf("Strenght ") + 9).TrimEnd(')'))).ToArray();
        Assert.Equal(new[] { 1000, 1000, 1500, 1500, 2000 }, logged);
        Assert.Equal(150f, GameManager.Instance.PlayerUpgrade.Health, 3);
    }

    [Theory]
    [InlineData(new[] { 1, 1, 2 }, "Winner: Sword, Ratio: 50%")]
    [InlineData(new[] { 2, 2, 2, 1, 1 }, "Winner: Archer, Ratio: 33%")]
    [InlineData(new[] { 1, 2 }, "Winner: Archer, Ratio: 0%")]
    public void SummaryNamesTheWinnerAndItsLead(int[] winners, string summary)
    {
        UFE.RoundDuration = 1000f;
        string file = StartReporter(winners.Length);
        foreach (int winner in winners)
        {
            RunUntil(() => UFE.IsPlaying && P1);
            UFE.EndRound(winner);
        }

        Assert.EndsWith(summary, File.ReadAllText(file));
    }
}
