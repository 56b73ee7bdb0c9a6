using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as a player would: a fresh data folder, the engine reset, the game
/// scene registered and loaded, and frames run until the game's start has run.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    protected GameScene Scene;

    protected static SaveManager.Data Data { get { return SaveManager.Instance.GameData; } }

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Host.Reset();
        Host.Exceptions.Clear();
        FreshAppLaunch();
    }

    /// <summary>
    /// The game's static state as a new run of the app has it (statics outlive Host.Reset).
    /// </summary>
    protected static void FreshAppLaunch()
    {
        SaveManager.SaveFileId = 0;
        WelcomeScreen.Welcomed = false;
        WelcomeScreen.FileChosen = false;
        WelcomeScreen.GamePlayed = false;
        WelcomeScreen.AutoStartNewGame = false;
        WelcomeScreen.SetFileIndex = -1;
        foreach (string field in new[] { "_storeController", "_storeExtension" })
        {
            typeof(ShopManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }

    /// <summary>
    /// Registers and loads the game scene, then runs frames until the map start has begun its
    /// first match.
    /// </summary>
    protected void StartGame()
    {
        Scene = GameScene.Register();
        SceneManager.LoadScene(GameScene.Name);
        RunUntil(() => UFE.IsPlaying);
    }

    /// <summary>
    /// A returning player (tutorial and hopeless boss passed, as the game stores it) starts the
    /// game; runs frames until the map is shown, not a fight.
    /// </summary>
    protected void StartOnMap()
    {
        PlayerPrefs.SetInt("TutorialPassedT", 1);
        PlayerPrefs.SetInt("HopelessBossPassed", 1);
        Scene = GameScene.Register();
        SceneManager.LoadScene(GameScene.Name);
        RunUntil(() => MapManager.Instance && MapManager.Instance.CurrentStage.Container.activeSelf);
        Host.Run(10);
        Assert.False(UFE.IsPlaying);
    }

    /// <summary>
    /// Registers and loads the welcome scene, then runs frames until it has welcomed the player.
    /// </summary>
    protected void OpenWelcome()
    {
        Scene = GameScene.Register();
        SceneManager.LoadScene(GameScene.WelcomeScene);
        RunUntil(() => WelcomeScreen.Welcomed);
    }

    /// <summary>
    /// The player quits (the game saves) and starts the app again on the same data folder; start
    /// opens its first scene.
    /// </summary>
    protected void Restart(Action start)
    {
        Host.Quit();
        Host.Reset();
        FreshAppLaunch();
        start();
    }

    /// <summary>
    /// The text the message box shows.
    /// </summary>
    protected static string ShownMessage { get { return GameObject.Find("MessagesManager/_panel/_messageText").GetComponent<Text>().text; } }

    /// <summary>
    /// Clicks the shown object at path (as GameObject.Find reads it).
    /// </summary>
    protected static void Click(string path)
    {
        GameObject target = GameObject.Find(path);
        Assert.True(target, path + " not shown");
        Click(target);
    }

    /// <summary>
    /// Clicks target as a player's pointer does: its click handlers run, and a button or toggle
    /// must be shown and interactable, as it ignores the click otherwise.
    /// </summary>
    protected static void Click(GameObject target)
    {
        Selectable selectable = target.GetComponent<Selectable>();
        Assert.True(!selectable || selectable.IsActive() && selectable.IsInteractable(), target.name + " cannot be clicked");
        Assert.True(ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler), target.name + " not shown");
    }

    /// <summary>
    /// A touch (and the mouse) at a screen position in the given phase for one frame.
    /// </summary>
    protected static void Touch(TouchPhase phase, Vector2 at)
    {
        Input.mousePosition = at;
        Input.touches = new Touch[] { new Touch { phase = phase, position = at } };
        Host.Step(1f / 60f);
        Input.touches = new Touch[0];
    }

    protected static void Tap(Vector2 at)
    {
        Touch(TouchPhase.Began, at);
        Touch(TouchPhase.Ended, at);
    }

    protected static MapPoint Point(int index)
    {
        return MapStageManager.Instance.Stages[index / 3].MapPoints[index % 3];
    }

    /// <summary>
    /// Taps the map point (the ray hits its collider) and plays it from the level info popup.
    /// </summary>
    protected static void PlayLevel(int index, bool skipBoost = true)
    {
        Tap(Camera.main.WorldToScreenPoint(Point(index).transform.position));
        Click("Canvas/MapInfoDisplayer/Play");
        RunUntil(() => UFE.IsPlaying);
        if (skipBoost)
        {
            Click("Canvas/BoostPanel/Skip");
            Host.Step(1f / 60f);
        }
    }

    protected static void RunUntil(Func<bool> done, int maxFrames = 600)
    {
        for (int frame = 0; frame < maxFrames && !done(); frame++)
        {
            Host.Step(1f / 60f);
        }
        Assert.True(done(), "not reached within " + maxFrames + " frames");
    }

    public virtual void Dispose()
    {
        Assert.Empty(Host.Exceptions);
        Host.Reset();
        FreshAppLaunch();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
