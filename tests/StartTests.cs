using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    // The example's start: the title's New game, chosen with the menu input, loads the world at the initial savegame's check point.
    [Fact]
    public void NewGameOnTheTitleLoadsTheWorldWithThePlayerAtTheSavegamesLocation()
    {
        EngineHost.Reset();
        var dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        try
        {
            GameStart.Register();
            Assert.True(GameStart.StartNewGame(TextWriter.Null));

            Assert.Equal(GameStart.WorldScene, SceneManager.GetActiveScene().name);
            Assert.Equal(new SaveLocation { scene = GameStart.WorldScene, point = GameStart.StartPoint }, Savegame.self.location);
            var checkPoint = GameObject.Find(Savegame.self.location.point).transform.position;
            Assert.True(Vector3.Distance(checkPoint, PlayerInfo.GetMainPlayer().transform.position) < 0.01f);
            Assert.Equal(GameType.Demo, Settings.gameType);
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        }
    }
}
