/*
 * Starts the game with no save and checks that it loads slot 0 into the tutorial phase, level and
 * map selection. On quit, the slot file and the PlayerPrefs text file are written to DataPath.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FreshStartLoadsSlotZeroAndRunsTheTutorial()
    {
        StartGame();

        Assert.Equal(0, SaveManager.SaveFileId);
        Assert.Equal(GameManager.historyPhase.Tutorial, SaveManager.Instance.GameData.HistoryPhase);
        Assert.Equal("Tutorial", GameManager.Instance.CurrentLevel.Name);
        Assert.Equal(MapPoint.MapPointInfo.levelType.Tutorial, MapManager.Instance.SelectedLevel.Type);
        Host.Quit();
        Assert.True(File.Exists(Path.Combine(DataPath, "banana.dat0")));
        Assert.True(File.Exists(Path.Combine(DataPath, "PlayerPrefs.txt")));
    }
}
