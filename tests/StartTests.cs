using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    // The example's start: the title's New game, chosen with the menu input, loads the world at the initial savegame's check point;
    // the walk then reaches Oddo, whose dialog takes the chosen answer and runs its event, and goes on over the coin.
    [Fact]
    public void NewGameOnTheTitleLoadsTheWorldWithThePlayerAtTheSavegamesLocation()
    {
        InNewDataPath(() =>
        {
            var log = new StringWriter();
            Assert.True(GameStart.StartNewGame(log));

            Assert.Equal(GameStart.WorldScene, SceneManager.GetActiveScene().name);
            Assert.Equal(new SaveLocation { scene = GameStart.WorldScene, point = GameStart.StartPoint }, Savegame.self.location);
            var checkPoint = GameObject.Find(Savegame.self.location.point).transform.position;
            Assert.True(Vector3.Distance(checkPoint, PlayerInfo.GetMainPlayer().transform.position) < 0.01f);
            Assert.Equal(GameType.Demo, Settings.gameType);
            GameStart.WalkAndTalk();
            Assert.Matches("(?s)answer 1 taken: 'Yes, gladly!'.*event 'Quest' runs.*dialog ends.*a coin is collected", log.ToString());
        });
    }

    // The title's Settings, chosen with the menu input: its language entry switches the title's texts to German and back.
    [Fact]
    public void SettingsOnTheTitleSwitchTheLanguageOfTheTitlesTexts()
    {
        InNewDataPath(() =>
        {
            Settings.self.language = SupportedLanguage.English;
            SceneManager.LoadScene(1);
            EngineHost.Step(40);
            var newGame = GameObject.Find("New").GetComponent<TextMeshProUGUI>();
            Assert.Equal("New game", newGame.text);
            foreach (var action in new[] { "Down", "Submit" })
                GameStart.Press(action);
            for (var entry = 0; entry < 11; entry++) // camera and target invert, seven sliders, shortcuts and compass
                GameStart.Press("Down");
            GameStart.Press("Right");
            Assert.Equal("Neues Spiel", newGame.text);
            GameStart.Press("Left");
            Assert.Equal("New game", newGame.text);
        });
    }

    // Pause in the world opens the pause menu; its Reload, chosen with the menu input, gives a world that runs: not paused,
    // the input on the player's map, the player walking.
    [Fact]
    public void ReloadInThePauseMenuGivesARunningWorld()
    {
        InNewDataPath(() =>
        {
            Assert.True(GameStart.StartNewGame(TextWriter.Null));
            EngineHost.Step(30); // the world fades in from black
            GameStart.Press("Pause");
            Assert.IsType<PauseSelectionMenu>(AbstractMenu.current);
            foreach (var action in new[] { "Down", "Submit" })
                GameStart.Press(action);
            var player = PlayerInfo.GetMainPlayer();
            for (var frame = 0; frame < 120 && player; frame++) // until the reload has replaced the world
                EngineHost.Step();
            EngineHost.Step(2);

            Assert.Equal(1, Time.timeScale);
            Assert.False(AudioListener.pause);
            var input = UnityEngine.Object.FindObjectOfType<PlayerInput>();
            Assert.Equal("Default", input.currentActionMap.name);
            Assert.False(input.actions.FindActionMap("Menu").enabled);
            var start = PlayerInfo.GetMainPlayer().transform.position;
            GameStart.Walk(new Vector2(0, 1), 30);
            Assert.True(PlayerInfo.GetMainPlayer().transform.position.z > start.z + 0.5f);
        });
    }

    // Runs the start's scenes with a new, empty persistent data path (no savegame: the title offers New game first).
    private static void InNewDataPath(Action test)
    {
        EngineHost.Reset();
        var dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        try
        {
            GameStart.Register();
            test();
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        }
    }
}
