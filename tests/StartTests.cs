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
            Assert.Equal(new SaveLocation { scene = GameStart.LevelScene, point = GameStart.StartPoint }, Savegame.self.location);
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

    // The start's player prefab punches with Attack: a crate in its reach loses a life.
    [Fact]
    public void AttackFromTheStartsPlayerHurtsADestructibleInReach()
    {
        InNewDataPath(() =>
        {
            Assert.True(GameStart.StartNewGame(TextWriter.Null));
            var player = PlayerInfo.GetMainPlayer().transform;
            Destructible crate = null;
            EngineHost.Build(() =>
            {
                var box = new GameObject("Crate");
                box.transform.position = player.position + player.forward * 0.9f;
                box.AddComponent<BoxCollider>();
                box.AddComponent<Attackable>();
                crate = box.AddComponent<Destructible>();
                EngineHost.Set(crate, "lifes", (byte)2);
            });
            GameStart.Press("Attack");
            Assert.Equal(1, TestScene.Field<byte>(crate, "lifes"));
        });
    }

    // The assets the start hands in: wearing outfit 1 (as the collectible menu does) switches the player's animation info
    // and a dialog portrait to the outfit's; an essence region starts its border from the global settings and grows.
    [Fact]
    public void WearingOutfit1SwitchesTheLooksAndPortraitAndABorderedEssenceRegionStarts()
    {
        InNewDataPath(() =>
        {
            Assert.True(GameStart.StartNewGame(TextWriter.Null));
            Renderer portrait = null;
            SphereCollider region = null;
            EngineHost.Build(() =>
            {
                portrait = new GameObject("Portrait").AddComponent<MeshRenderer>();
                portrait.gameObject.SetActive(false);
                portrait.sharedMaterial = Resources.Load<CharacterSprites>("Characters/Ruffy").sprites[0].material;
                portrait.gameObject.AddComponent<DialogOutfitHandler>();
                region = new GameObject("Region").AddComponent<SphereCollider>();
                region.isTrigger = true;
                var properties = region.gameObject.AddComponent<RegionProperties>();
                properties.updateColliderScale = true;
                properties.growSpeed = 1;
                region.gameObject.AddComponent<EssenceRegion>().kinds = new[] { new GameObject("Fire").AddComponent<Essence>() };
            });
            Savegame.self.currentOutfit = 1;
            Inventory.RefreshOutfit();
            portrait.gameObject.SetActive(true); // a dialog shows it
            EngineHost.Step(30);

            Assert.Same(Resources.Load<PlayerAnimationInfo>("Outfits/OutfitRot0AnimationInfo"), ((FlipSpritePlayerVisuals)PlayerInfo.GetMainPlayer().visuals).animationInfo);
            Assert.Same(Resources.Load<CharacterSprites>("Characters/OutfitRot0").sprites[0].material, portrait.sharedMaterial);
            var border = Assert.Single(TestScene.Field<Transform[]>(region.GetComponent<RegionProperties>(), "borders"));
            Assert.True(region.radius > 0.3f);
            Assert.Equal(Vector3.one * region.radius, border.localScale);
        });
    }
}
