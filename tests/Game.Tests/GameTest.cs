using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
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
