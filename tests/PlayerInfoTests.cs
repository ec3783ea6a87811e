/*
 * Drives the hub scene's pieces end to end: savegame loading and its flags, walking, jumps, stun
 * and respawn, target jumps, coins and paying, scene switches through the fader, cutscenes, the
 * settings menu, camera inversion and regions, speech and the dialog lock, reload on death and
 * translation fallback. The nested World class puts together what a world scene carries, from HUD,
 * speech, compass, fader, inventory, floor and PlayerInfo to an optional player with input and
 * camera. Tests build it inside EngineHost.Build or a registered scene. NewGame runs first,
 * because Savegame.self and Settings.self are static and shared between tests.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayerInfoTests
{
    // The world scene as the game's objects join it: the hub with its player, camera and fader, the HUD, a floor.
    private sealed class World
    {
        /// <summary>
        /// References kept for the assertions: PlayerInfo, the player, its input, camera controller
        /// and fader.
        /// </summary>
        public PlayerInfo info;
        public DefaultPlayer player;
        public PlayerInput input;
        public PlayerCameraController camera;
        public Fader fader;

        /// <summary>
        /// PlayerInfo gets its fader whether or not a player is built; with withPlayer false
        /// construction stops there and players stays unset.
        /// </summary>
        public World(bool withPlayer = true)
        {
            PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            new GameObject("CollectIcon").AddComponent<CollectIcon>();
            var speech = new GameObject("Speech").AddComponent<SpeechManager>();
            EngineHost.Set(speech, "bubblePrefab", EngineHost.CreatePrefab("Bubble").AddComponent<TextMeshProUGUI>());
            var compass = new GameObject("Compass", typeof(RectTransform));
            compass.transform.SetParent(canvas.transform);
            compass.AddComponent<Compass>();
            fader = new GameObject("Fader").AddComponent<Fader>();
            Hud();
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>();
            floor.transform.localScale = new Vector3(100, 1, 100);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            info = new GameObject("PlayerInfo").AddComponent<PlayerInfo>();
            EngineHost.Set(info, "fader", fader);
            if (!withPlayer) return;
            Player();
            var cam = new GameObject("Camera");
            cam.AddComponent<AudioListener>();
            camera = cam.AddComponent<PlayerCameraController>();
            // A single PlayerInfo entry pairs the player with this camera and its controller.
            EngineHost.Set(info, "players", new[] { new PlayerInfo.Data { player = player, camera = cam.AddComponent<Camera>(), cameraController = camera } });
        }

        /// <summary>
        /// Builds the inventory with its faders, endurance bars, coin image and count, shortcuts
        /// and essence UI, each on its own UI object.
        /// </summary>
        private static void Hud()
        {
            var inventory = new GameObject("Inventory").AddComponent<Inventory>();
            inventory.gameObject.AddComponent<CanvasGroup>();
            EngineHost.Set(inventory, "inventoryGroup", inventory.GetComponent<CanvasGroup>());
            EngineHost.Set(inventory, "enduranceFader", Ui("Endurance").AddComponent<CanvasGroupFader>());
            EngineHost.Set(inventory, "coinFader", Ui("Coins").AddComponent<CanvasGroupFader>());
            EngineHost.Set(inventory, "enduranceDisplay", Ui("EnduranceBar").AddComponent<Image>());
            EngineHost.Set(inventory, "extraEnduranceDisplay", Ui("ExtraBar").AddComponent<Image>());
            EngineHost.Set(inventory, "coinImage", Ui("Coin").AddComponent<Image>());
            EngineHost.Set(inventory, "coinCountText", Ui("CoinCount").AddComponent<TextMeshProUGUI>());
            EngineHost.Set(inventory, "shortcuts", Ui("Shortcuts"));
            EngineHost.Set(inventory, "essenceUI", Ui("Essence").AddComponent<EssenceUI>());
        }

        private static GameObject Ui(string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.AddComponent<CanvasGroup>();
            return go;
        }

        /// <summary>
        /// A capsule 0.8 high at y 0.4 has its bottom at y 0, the top of the floor; input uses a
        /// Default map with Movement, Jump, CameraMovement and Pause, plus an empty Menu map that
        /// the settings test fills.
        /// </summary>
        private void Player()
        {
            var p = new GameObject("Player");
            p.transform.position = new Vector3(0, 0.4f, 0);
            p.AddComponent<Rigidbody>();
            var capsule = p.AddComponent<CapsuleCollider>();
            capsule.height = 0.8f;
            capsule.radius = 0.3f;
            p.AddComponent<DynamicBody>();
            input = p.AddComponent<PlayerInput>();
            var actions = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = actions.AddActionMap("Default");
            foreach (var action in new[] { "Movement", "Jump", "CameraMovement", "Pause" })
                map.AddAction(action);
            actions.AddActionMap("Menu");
            input.actions = actions;
            input.defaultActionMap = "Default";
            p.AddComponent<PlayerController>();
            var sprite = new Material(Shader.Find("Riverside/Sprite"));
            var visuals = new GameObject("Visuals");
            visuals.transform.SetParent(p.transform, false);
            visuals.AddComponent<MeshRenderer>().material = sprite;
            var shadow = new GameObject("Shadow");
            shadow.transform.SetParent(p.transform, false);
            shadow.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            player = p.AddComponent<DefaultPlayer>();
            EngineHost.Set(player, "shadow", shadow.transform);
            player.jumpLandingSmoke = EngineHost.CreatePrefab("Smoke");
            EngineHost.Set(player, "stunStars", new GameObject("Stars"));
            var looks = visuals.AddComponent<FlipSpritePlayerVisuals>();
            looks.animationInfo = ScriptableObject.CreateInstance<PlayerAnimationInfo>();
            var set = ScriptableObject.CreateInstance<FlipSpritesAnimationSet>();
            foreach (var side in new[] { "front", "sideFront", "side", "sideBack", "back" })
                EngineHost.Set(set, side, sprite);
            // Reflection fills every FlipSpritesAnimationSet field of the animation info with the
            // one set and every AnimationSettings field with a new instance, so no such field
            // stays null.
            foreach (var f in typeof(PlayerAnimationInfo).GetFields())
                if (f.FieldType == typeof(FlipSpritesAnimationSet)) f.SetValue(looks.animationInfo, set);
                else if (f.FieldType == typeof(AnimationSettings)) f.SetValue(looks.animationInfo, new AnimationSettings());
            player.visuals = looks;
        }
    }

    /// <summary>
    /// Each call makes a new folder under the temp path named with a fresh GUID and points
    /// UNITY_PERSISTENT_DATA_PATH at it, so tests do not share save files.
    /// </summary>
    private static string SaveFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "h5-save-" + System.Guid.NewGuid());
        Directory.CreateDirectory(dir);
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        return dir;
    }

    /// <summary>
    /// Engine reset, then a savegame for the given scene and spawn point with pixel mode off, and
    /// default settings.
    /// </summary>
    private static void NewGame(string scene = "", string point = "Start")
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("", new SaveLocation { scene = scene, point = point }) { pixelmodeActive = false };
        Settings.self = new Settings();
    }

    /// <summary>
    /// Strings go into the file as plain ASCII bytes.
    /// </summary>
    private static byte[] Text(string s) => System.Text.Encoding.ASCII.GetBytes(s);

    [Fact]
    public void SavegameFileIsAppliedAndItsFlagsReachTheirEvents()
    {
        NewGame();
        var path = Path.Combine(SaveFolder(), "savegame.dat");
        // The file is built byte by byte; the assertions after Savegame.Load state what loading
        // must make of it.
        var file = new List<byte> { 1, 4, 5 };
        file.AddRange(Text("World"));
        file.Add(4);
        file.AddRange(Text("Gate"));
        file.Add(6);
        file.AddRange(System.BitConverter.GetBytes(42u));
        file.AddRange(new byte[] { 2, 30, 0, 0, 0, 2 });
        file.AddRange(new byte[26]);
        file.AddRange(new byte[] { 1, 24 });
        file.AddRange(new byte[20]);
        file.AddRange(System.BitConverter.GetBytes(1u << 1));
        file.Add(0);
        File.WriteAllBytes(path, file.ToArray());

        ContextEvent flag = null;
        ContextCountEvent count = null;
        var loads = 0;
        // Scene World is registered under build index 2; loads counts how often it is built.
        EngineHost.RegisterScene("World", 2, () =>
        {
            loads++;
            // No player here: only the two listeners on context 5 matter.
            new World(false);
            flag = new GameObject("Flag").AddComponent<ContextEvent>();
            // The flag listens to index 2 of context 5; count listens to context 5 as a whole.
            flag.index = new ActivationIndex(5, 2);
            count = new GameObject("Count").AddComponent<ContextCountEvent>();
            count.context = 5;
        });
        // Load reads the file and loads its scene; two steps let the scene build.
        Savegame.Load();
        EngineHost.Step(2);

        Assert.Equal(1, loads);
        Assert.Equal("World", Savegame.self.location.scene);
        Assert.Equal("Gate", Savegame.self.location.point);
        Assert.Equal(42u, Savegame.self.coinCount);
        Assert.Equal(2, Savegame.self.progress[3]);
        Assert.True(Savegame.self.activated.Contains(5, 1));

        // Activating (5, 2) must fire the flag's activationEvent once and report 2 for context 5:
        // index 1 from the file plus this one.
        var activated = TestScene.CountCalls(flag.gameObject, TestScene.Field<UltEvent>(flag, "activationEvent"));
        uint counted = 0;
        TestScene.Field<UltEvent<uint>>(count, "changeEvent").DynamicCalls += c => counted = c;
        Savegame.Activate(5, 2);
        Assert.Equal(1, activated.calls);
        Assert.Equal(2u, counted);

        // With the file deleted, a save scheduled one step earlier is expected to leave it absent.
        File.Delete(path);
        PlayerInfo.ScheduleSave();
        EngineHost.Step(1);
        Assert.False(File.Exists(path));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PlayerWalksJumpsIsStunnedAndRespawnsAtTheCheckPointWithTheCameraFollowing()
    {
        // Spawn point Gate: after forty steps the player must stand at the CheckPoint's x of 5,
        // with the camera behind on z.
        NewGame("", "Gate");
        World world = null;
        Transform gate = null;
        EngineHost.Build(() =>
        {
            world = new World();
            gate = new GameObject("Gate").AddComponent<CheckPoint>().transform;
            gate.position = new Vector3(5, 0.4f, 5);
        });
        EngineHost.Step(40);
        Assert.Equal(5, world.player.transform.position.x, 2);
        Assert.True(world.camera.transform.position.z < world.player.transform.position.z);

        // Three seconds of forward input must carry the player past z 6.
        world.input.Send("Movement", new Vector2(0, 1));
        EngineHost.Step(180);
        var walked = world.player.transform.position.z;
        Assert.True(walked > 6f);

        // Jump with no movement gives upward velocity on the next step.
        world.input.Send("Movement", Vector2.zero);
        world.input.Send("Jump", true);
        EngineHost.Step(1);
        Assert.True(world.player.GetComponent<Rigidbody>().velocity.y > 0);

        // Respawn blocks the player at once and frees it within sixty steps, at least half a unit
        // back from the end of the walk.
        PlayerInfo.Respawn();
        Assert.True(PlayerInfo.blocked);
        EngineHost.Step(60);
        Assert.False(PlayerInfo.blocked);
        Assert.True(world.player.transform.position.z < walked - 0.5f);

        // During a one-second stun, forward input may move the player under 0.2 units in thirty
        // steps; by 150 steps the stun is over.
        world.player.Stun(1f);
        var stunned = world.player.transform.position.z;
        world.input.Send("Movement", new Vector2(0, 1));
        EngineHost.Step(30);
        Assert.True(world.player.isStunned);
        Assert.True(world.player.transform.position.z < stunned + 0.2f);
        EngineHost.Step(120);
        Assert.False(world.player.isStunned);
        Assert.Empty(EngineHost.Exceptions);
    }

    // A detector on the player marks a target ahead, the jump carries the player to it, and leaving the target gives the jump back.
    [Fact]
    public void TargetDetectorMarksTheTargetAheadJumpsThePlayerToItAndGivesTheJumpBack()
    {
        NewGame();
        World world = null;
        EngineHost.Build(() => world = new World());
        EngineHost.Step(40);
        // The detector's reach is a four-unit trigger sphere on the player itself.
        var reach = world.player.gameObject.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 4;
        var detector = world.player.gameObject.AddComponent<ObjectsDetector>();
        EngineHost.Set(detector, "players", new Player[] { world.player });
        EngineHost.Set(detector, "duration", 6f);
        EngineHost.Step(2);                               // the floor enters the detector first
        var start = world.player.transform.position;
        var post = new GameObject("Post");
        post.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        var target = new GameObject("Target");
        target.transform.SetParent(post.transform);
        // The target sits three units ahead as a child of a rendered post, with an inactive Mark
        // child that the detector is expected to switch on.
        target.transform.position = start + new Vector3(0, 0, 3);
        target.AddComponent<BoxCollider>();
        target.AddComponent<TargetObject>();
        var mark = new GameObject("Mark");
        mark.SetActive(false);
        mark.transform.SetParent(target.transform);
        EngineHost.Step(2);
        Assert.True(mark.activeSelf);

        // Jumping must carry the player more than two units toward the target within 25 steps.
        world.input.Send("Jump", true);
        EngineHost.Step(25);
        Assert.True(world.player.transform.position.z > start.z + 2);
        EngineHost.Step(10);
        // Twenty units away the target is out of reach; a fresh release and press then gives an
        // ordinary upward jump.
        target.transform.position += new Vector3(0, 0, 20);
        EngineHost.Step(60);
        world.input.Send("Jump", false);
        world.input.Send("Jump", true);
        EngineHost.Step(1);
        Assert.True(world.player.GetComponent<Rigidbody>().velocity.y > 0);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CoinsPickedUpRaiseTheSavegameAndDisplayAndPayingTakesThem()
    {
        NewGame();
        World world = null;
        PayEvent pay = null;
        AudioSource audio = null;
        EngineHost.Build(() =>
        {
            world = new World();
            // The SimpleCoin trigger at the origin already overlaps the player at y 0.4; the
            // spinning Coin is half a unit ahead.
            var simple = new GameObject("SimpleCoin");
            simple.AddComponent<SphereCollider>().isTrigger = true;
            simple.AddComponent<SimpleCoin>();
            var coin = new GameObject("Coin");
            coin.transform.position = new Vector3(0, 0.4f, 0.5f);
            var trigger = coin.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            var spinning = coin.AddComponent<Coin>();
            EngineHost.Set(spinning, "trigger", trigger);
            EngineHost.Set(spinning, "animator", coin.AddComponent<Animator>());
            EngineHost.Set(spinning, "collectCoinEffect", EngineHost.CreatePrefab("Sparkle"));
            pay = new GameObject("Pay").AddComponent<PayEvent>();
            // Paying requires two coins.
            pay.requiredCoins = 2;
            audio = world.info.gameObject.AddComponent<AudioSource>();
            EngineHost.Set(world.info, "audioSource", audio);
            // A one-second mono clip at 44100 Hz is played when money is missing.
            EngineHost.Set(world.info, "missingMoneyClip", AudioClip.Create("no", 44100, 1, 44100, false));
        });
        // Within 90 steps both coins must be taken: 2 in the savegame and "2" on the HUD.
        EngineHost.Step(90);
        Assert.Equal(2u, Savegame.self.coinCount);
        Assert.Equal("2", TestScene.Field<TextMeshProUGUI>(Inventory.self, "coinCountText").text);

        var paid = TestScene.CountCalls(new GameObject("Paid"), TestScene.Field<UltEvent>(pay, "onPay"));
        var missing = TestScene.CountCalls(new GameObject("Missing"), TestScene.Field<UltEvent>(pay, "onMissingMoney"));
        // The first TryPay spends both coins; the second finds none, so it fires onMissingMoney
        // and the missing-money clip plays.
        pay.TryPay();
        pay.TryPay();
        Assert.Equal(1, paid.calls);
        Assert.Equal(1, missing.calls);
        Assert.Equal(0u, Savegame.self.coinCount);
        Assert.True(audio.isPlaying);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ScenesSwitchThroughTheFaderAndTheWorldWaitsForItsAdditiveScene()
    {
        // The savegame points at Forest's Gate, so loading World must pull Forest in after it.
        NewGame("Forest", "Gate");
        var loads = new List<string>();
        World world = null;
        Counter waited = null;
        EngineHost.RegisterScene("Title", 1, () => loads.Add("Title"));
        EngineHost.RegisterScene("World", 2, () =>
        {
            loads.Add("World");
            world = new World();
            var waiter = new GameObject("Waiter").AddComponent<WaitUntilSceneLoaded>();
            EngineHost.Set(waiter, "sceneName", "Forest");
            waited = TestScene.CountCalls(waiter.gameObject, TestScene.Field<UltEvent>(waiter, "onFinishWaiting"));
            // The waiter starts waiting for Forest while World is being built.
            waiter.Wait();
        });
        EngineHost.RegisterScene("Forest", 3, () =>
        {
            loads.Add("Forest");
            new GameObject("Gate").AddComponent<CheckPoint>().transform.position = new Vector3(3, 0.4f, 0);
            new GameObject("Cave").AddComponent<TriggerSceneLoaded>();
        });
        // Loading World by index 2 must load Forest next, end the wait once, leave time at normal
        // speed and put the player at Forest's gate, x 3.
        SceneManager.LoadScene(2);
        EngineHost.Step(40);
        Assert.Equal(new[] { "World", "Forest" }, loads);
        Assert.Equal(1, waited.calls);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(3, world.player.transform.position.x, 1);
        // TriggerSceneLoaded is expected to be gone after the load.
        Assert.Null(Object.FindObjectOfType<TriggerSceneLoaded>());

        var lever = new GameObject("Lever").AddComponent<ManualEventcounter>();   // an action with fade fires behind one fade
        EngineHost.Set(lever, "fade", true);
        // Each event field gets an empty UltEvent so none of them is null.
        foreach (var ev in new[] { "triggerEvent", "activateEvent", "deactivateEvent" })
            EngineHost.Set(lever, ev, new UltEvent());
        var pulled = TestScene.CountCalls(lever.gameObject, TestScene.Field<UltEvent>(lever, "triggerEvent"));
        lever.CallTrigger();
        EngineHost.Step(40);
        Assert.Equal(1, pulled.calls);
        // Thirty more steps let the fade finish before the next switch.
        EngineHost.Step(30);

        var switcher = new GameObject("Switcher").AddComponent<SceneSwitcher>();
        // Switch fades first: ten steps in, the fade runs and no scene has loaded; by forty steps
        // World has loaded again.
        switcher.Switch();
        EngineHost.Step(10);
        Assert.True(PlayerInfo.isFading);
        Assert.Equal(2, loads.Count);
        EngineHost.Step(30);
        Assert.Equal(new[] { "World", "Forest", "World" }, loads.GetRange(0, 3));

        EngineHost.Step(40);
        // DirectSceneSwitcher loads within one step, with World second last in the load list.
        new GameObject("Door").AddComponent<DirectSceneSwitcher>().Switch();
        EngineHost.Step(1);
        Assert.Equal("World", loads[^2]);

        // BackToTitle listens on its own PlayerInput with a Menu map; Submit must load Title.
        var title = new GameObject("Back");
        var back = title.AddComponent<PlayerInput>();
        var menu = ScriptableObject.CreateInstance<InputActionAsset>();
        menu.AddActionMap("Menu").AddAction("Submit");
        back.defaultActionMap = "Menu";
        back.actions = menu;
        title.AddComponent<BackToTitle>();
        // One step so BackToTitle has started before Submit is sent.
        EngineHost.Step(1);
        back.Send("Submit", true);
        EngineHost.Step(1);
        Assert.Equal("Title", loads[^1]);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CutsceneBlocksAndHidesThePlayerAndCameraForItsDuration()
    {
        NewGame();
        World world = null;
        TimelinePlayer cutscene = null;
        PlayableDirector director = null;
        PlayableTrigger trigger = null;
        EngineHost.Build(() =>
        {
            world = new World();
            var go = new GameObject("Cutscene");
            director = go.AddComponent<PlayableDirector>();
            // A two-second timeline; TimelinePlayer is set to hide the player and switch off the
            // camera while it runs.
            director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
            director.playableAsset.duration = 2;
            cutscene = go.AddComponent<TimelinePlayer>();
            EngineHost.Set(cutscene, "hidePlayer", ActionTiming.On);
            EngineHost.Set(cutscene, "disableCamera", ActionTiming.On);
            trigger = new GameObject("Trigger").AddComponent<PlayableTrigger>();
            trigger.transform.position = new Vector3(0, 0, 20);
            var region = new GameObject("Region");
            region.AddComponent<SphereCollider>().isTrigger = true;
            var activator = region.AddComponent<PlayableActivator>();
            // The activator hands its director to the trigger, which two steps must complete.
            EngineHost.Set(activator, "activated", trigger);
            EngineHost.Set(activator, "playable", director);
        });
        EngineHost.Step(2);
        Assert.Same(director, trigger.playable);

        var camera = PlayerInfo.mainCamera;
        var finished = TestScene.CountCalls(cutscene.gameObject, TestScene.Field<UltEvent>(cutscene, "finished"));
        // StartTimeline must at once block the player, hide its renderer, switch off the camera
        // object and its listener and fade the inventory to 0.
        cutscene.StartTimeline();
        Assert.True(PlayerInfo.blocked);
        Assert.False(world.player.GetComponentInChildren<Renderer>().enabled);
        Assert.False(camera.gameObject.activeSelf);
        Assert.False(camera.GetComponent<AudioListener>().enabled);
        Assert.Equal(0f, Inventory.self.GetComponent<CanvasGroup>().alpha);

        // Still blocked at 90 steps (1.5 s); by 130 steps, past the two seconds, all is back and
        // finished has fired once.
        EngineHost.Step(90);
        Assert.True(PlayerInfo.blocked);
        EngineHost.Step(40);
        Assert.False(PlayerInfo.blocked);
        Assert.True(world.player.GetComponentInChildren<Renderer>().enabled);
        Assert.True(camera.gameObject.activeSelf);
        Assert.True(camera.GetComponent<AudioListener>().enabled);
        Assert.Equal(1f, Inventory.self.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, finished.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Builds one settings row with its image, texts, slider, dot and default-marker images, arrows
    /// and selection marker; sliderValues is set only when values are given.
    /// </summary>
    private static SettingsField Slot(Transform list, int index, params float[] values)
    {
        var row = new GameObject("Row" + index, typeof(RectTransform));
        row.transform.SetParent(list);
        var field = row.AddComponent<SettingsField>();
        field.image = Child<Image>(row, "Image");
        field.parameter = Child<TextMeshProUGUI>(row, "Parameter");
        field.status = Child<TextMeshProUGUI>(row, "Status");
        foreach (var image in new[] { "slider", "dot", "defaultMarker" })
            EngineHost.Set(field, image, Child<Image>(row, image));
        EngineHost.Set(field, "arrows", new GameObject("Arrows"));
        EngineHost.Set(field, "selectionMarker", new GameObject("Marker"));
        if (values.Length > 0)
            EngineHost.Set(field, "sliderValues", values);
        return field;
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Each repetition sends a press and a release on Menu/action, so every one counts as a
    /// separate press.
    /// </summary>
    private static void Press(PlayerInput input, string action, int times = 1)
    {
        for (var i = 0; i < times; i++)
        {
            input.Send("Menu/" + action, true);
            input.Send("Menu/" + action, false);
        }
    }

    [Fact]
    public void SettingsMenuChangesTheSettingsAndTheyReachLanguageVolumesAndTexts()
    {
        NewGame();
        Settings.self.language = SupportedLanguage.English;
        var mixer = new UnityEngine.Audio.AudioMixer();
        // A mixer reached through the default snapshot lets the test read the volumes back.
        PlayerInfo.settings.audio = new GlobalSettings.GlobalAudio { defaultSnapshot = new UnityEngine.Audio.AudioMixerSnapshot { audioMixer = mixer } };
        World world = null;
        TextMeshProUGUI label = null;
        EngineHost.Build(() =>
        {
            world = new World();
            // Navigation and Submit actions are added to the Menu map for MenuUpdater.
            foreach (var action in new[] { "Up", "Down", "Left", "Right", "Submit" })
                world.input.actions.FindActionMap("Menu").AddAction(action);
            world.input.gameObject.AddComponent<AudioSource>();
            world.input.gameObject.AddComponent<MenuUpdater>();
            label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
            var text = label.gameObject.AddComponent<TranslatedTextPro>();
            EngineHost.Set(text, "textFile", "Settings");
            EngineHost.Set(text, "textKey", "Camera");

            var go = new GameObject("Settings", typeof(RectTransform));
            var list = new GameObject("List", typeof(RectTransform));
            list.transform.SetParent(go.transform);
            new GameObject("Header", typeof(RectTransform)).transform.SetParent(list.transform);
            var slots = new List<SettingsField>();
            // Fourteen rows after a header: row 4 a slider over 0.5, 1 and 1.5, rows 6 to 8
            // sliders over -10, -5 and 0, the rest plain.
            for (var i = 0; i < 14; i++)
                slots.Add(i == 4 ? Slot(list.transform, i, 0.5f, 1f, 1.5f) : i >= 6 && i <= 8 ? Slot(list.transform, i, -10f, -5f, 0f) : Slot(list.transform, i));
            // Language is a non-public nested type, so the list is built by reflection: English,
            // then Deutsch, with codes 0 and 1 cast to SupportedLanguage.
            var languageType = typeof(SettingsMenu).GetNestedType("Language", System.Reflection.BindingFlags.NonPublic);
            var languages = System.Array.CreateInstance(languageType, 2);
            for (var i = 0; i < 2; i++)
            {
                var language = System.Activator.CreateInstance(languageType);
                languageType.GetField("name").SetValue(language, i == 0 ? "English" : "Deutsch");
                languageType.GetField("code").SetValue(language, (SupportedLanguage)i);
                languages.SetValue(language, i);
            }
            var menu = go.AddComponent<SettingsMenu>();
            EngineHost.Set(menu, "entryContainer", list.GetComponent<RectTransform>());
            EngineHost.Set(menu, "slots", slots);
            EngineHost.Set(menu, "languages", languages);
            EngineHost.Set(menu, "translationFile", "Settings");
            // Keys come out capitalised: "On", "Off", "Horizontal", "Vertical", "Camera".
            foreach (var key in new[] { "on", "off", "horizontal", "vertical", "camera" })
                EngineHost.Set(menu, key + "Key", char.ToUpper(key[0]) + key.Substring(1));
        });
        EngineHost.Step(2);
        // Before any change the English text for Camera shows.
        Assert.Equal("Camera", label.text);

        // Right on row 0, then on rows 4, 6 and 11 after moving down 4, 2 and 5; the four changes
        // must set horizontal inversion, sensitivity 1.5, German and a general volume of 0.
        Press(world.input, "Right");
        Press(world.input, "Down", 4);
        Press(world.input, "Right");
        Press(world.input, "Down", 2);
        Press(world.input, "Right");
        Press(world.input, "Down", 5);
        Press(world.input, "Right");
        EngineHost.Step(1);
        Assert.Equal(CameraInvertType.Horizontal, Settings.self.invertCamera);
        Assert.Equal(1.5f, Settings.self.cameraSensitivityFactor);
        Assert.Equal(SupportedLanguage.German, Settings.self.language);
        Assert.True(mixer.GetFloat("GeneralVolume", out var general) && general == 0f);
        // The label follows the new language.
        Assert.Equal("Kamera", label.text);

        // Apply is expected to push the effect volume to the mixer.
        Settings.self.Apply();
        Assert.True(mixer.GetFloat("EffectVolume", out var effects) && effects == Settings.self.effectVolume);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CameraOrbitTurnsTheOtherWayWhenInverted()
    {
        NewGame();
        World world = null;
        EngineHost.Build(() => world = new World());
        EngineHost.Step(30);
        // Turns the camera with input for twenty steps, lets it settle twenty more and returns the
        // signed yaw change about world up.
        float Orbit()
        {
            var before = world.camera.transform.forward;
            world.input.Send("CameraMovement", new Vector2(1, 0));
            EngineHost.Step(20);
            world.input.Send("CameraMovement", Vector2.zero);
            EngineHost.Step(20);
            return Vector3.SignedAngle(before, world.camera.transform.forward, Vector3.up);
        }
        var plain = Orbit();
        Settings.self.invertCamera = CameraInvertType.Horizontal;
        var inverted = Orbit();
        Assert.True(System.Math.Abs(plain) > 5f);
        // Opposite turns give a negative product of the two angles.
        Assert.True(plain * inverted < 0);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ACameraSetterRegionAppliesToThePlayer()
    {
        NewGame();
        World world = null;
        PlayerCameraSettings data = null;
        EngineHost.Build(() =>
        {
            world = new World();
            var region = new GameObject("Region");
            // A 4 x 2 x 4 trigger region centred six units ahead.
            region.transform.position = new Vector3(0, 0.5f, 6);
            region.transform.localScale = new Vector3(4, 2, 4);
            region.AddComponent<BoxCollider>().isTrigger = true;
            data = region.AddComponent<PlayerCameraSettings>();
            data.fov = 70f;
            data.midDistance = 12f;
            EngineHost.Set(region.AddComponent<CameraSetter>(), "data", data);
        });
        EngineHost.Step(30);
        // Outside the region the player's fov is 45.
        Assert.Equal(45f, world.player.cameraSettings.fov);
        world.input.Send("Movement", new Vector2(0, 1));
        // 150 steps forward carry the player into the region, whose data must replace the player's
        // camera settings and reach the camera's field of view.
        EngineHost.Step(150);
        Assert.Equal(70f, world.player.cameraSettings.fov);
        Assert.Equal(12f, world.player.cameraSettings.midDistance);
        Assert.Equal(70f, world.camera.GetComponent<Camera>().fieldOfView, 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SpeechShowsNearThePlayerAndTheDialogLockHidesItAndKeepsThePauseClosed()
    {
        NewGame();
        World world = null;
        Speech speech = null;
        AbstractMenu pause = null;
        EngineHost.Build(() =>
        {
            world = new World();
            speech = new GameObject("Npc").AddComponent<Speech>();
            speech.transform.position = new Vector3(0, 0, 2);
            EngineHost.Set(speech, "textFile", "Npc");
            EngineHost.Set(speech, "textKey", "Hello");
            var menu = new GameObject("Pause");
            menu.SetActive(false);
            pause = menu.AddComponent<PauseSelectionMenu>();
            EngineHost.Set(pause, "buttonFields", new[] { new GameObject("Resume").AddComponent<Image>() });
            EngineHost.Set(world.info, "pauseMenus", new[] { pause });
        });
        var appeared = TestScene.CountCalls(new GameObject("Appeared"), speech.onAppear);
        var grown = TestScene.CountCalls(new GameObject("Grown"), speech.onGrown);
        // With the Npc two units away, thirty steps must show the speech, firing onAppear and
        // onGrown once each.
        EngineHost.Step(30);
        Assert.True(speech.shown);
        Assert.Equal(1, appeared.calls);
        Assert.Equal(1, grown.calls);

        // With the dialog lock on, speech hides and Pause must not open the pause menu.
        TimedActions.Start(ActionTiming.On, ActionTiming.Off, ActionTiming.Off);
        EngineHost.Step(1);
        Assert.False(speech.shown);
        world.input.Send("Pause", true);
        Assert.False(pause.gameObject.activeSelf);

        // Ending the lock shows the speech again and lets Pause open the menu.
        TimedActions.End(ActionTiming.On, ActionTiming.Off, ActionTiming.Off);
        EngineHost.Step(1);
        Assert.True(speech.shown);
        world.input.Send("Pause", true);
        Assert.True(pause.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ADeadPlayerGetsTheSavegameReloaded()
    {
        NewGame("World", "Start");
        var loads = 0;
        World world = null;
        EngineHost.RegisterScene("World", 2, () =>
        {
            loads++;
            world = new World();
            new GameObject("Start").AddComponent<CheckPoint>();
        });
        SceneManager.LoadScene(2);
        EngineHost.Step(40);
        // Kill is expected to reload the savegame: World builds a second time and world now holds
        // the rebuilt scene, whose player is alive.
        world.player.Kill();
        EngineHost.Step(40);
        Assert.Equal(2, loads);
        Assert.False(world.player.dead);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TextsFallBackToEnglishAndThenToTheirKey()
    {
        NewGame();
        // The German text exists, Spanish is expected to fall back to English, and a key with no
        // text comes back as itself.
        Translation.ChangeLanguage(SupportedLanguage.German);
        Assert.Equal("Quest aktualisiert!", Translation.Text("UI/Quests", "Refresh", false));
        Translation.ChangeLanguage(SupportedLanguage.Spanish);
        Assert.Equal("Quest updated!", Translation.Text("UI/Quests", "Refresh", false));
        Assert.Equal("Nothing", Translation.Text("UI/Quests", "Nothing", false));
    }
}
