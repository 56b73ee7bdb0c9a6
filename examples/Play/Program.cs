using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part: registers the game scene, loads it and runs frames until the game's start
/// has run (the map start has set up and begun its first match), then quits.
/// </summary>
public static class Program
{
    public static int Main()
    {
        GameScene.Register();
        SceneManager.LoadScene(GameScene.Name);
        for (int frame = 0; frame < 600 && !UFE.IsPlaying; frame++)
        {
            Host.Step(1f / 60f);
        }
        Console.WriteLine("Slot " + SaveManager.SaveFileId + ": level " + (SaveManager.Instance.GameData.PlayerLevel + 1)
            + ", phase " + SaveManager.Instance.GameData.HistoryPhase + ", playing " + GameManager.Instance.CurrentLevel.Name);
        Host.Quit();
        return Host.Exceptions.Count == 0 ? 0 : 1;
    }
}
