using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    // The example's start: the title's New game, chosen with the menu input, loads the world at the initial savegame's check point;
    // the walk then reaches Oddo, whose dialog takes the chosen answer and runs its event, and goes on over the coin.
    [Fact]
    public void NewGameOnTheTitleLoadsTheWorldWithThePlayerAtTheSavegamesLocation()
    {
        EngineHost.Reset();
        var dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        try
        {
            GameStart.Register();
            var log = new StringWriter();
            Assert.True(GameStart.StartNewGame(log));

            Assert.Equal(GameStart.WorldScene, SceneManager.GetActiveScene().name);
            Assert.Equal(new SaveLocation { scene = GameStart.WorldScene, point = GameStart.StartPoint }, Savegame.self.location);
            var checkPoint = GameObject.Find(Savegame.self.location.point).transform.position;
            Assert.True(Vector3.Distance(checkPoint, PlayerInfo.GetMainPlayer().transform.position) < 0.01f);
            Assert.Equal(GameType.Demo, Settings.gameType);
            GameStart.WalkAndTalk();
            Assert.Matches("(?s)answer 1 taken: 'Yes, gladly!'.*event 'Quest' runs.*dialog ends.*a coin is collected", log.ToString());
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        }
    }
}
