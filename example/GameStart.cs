using System.IO;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of starting the game, as Unity does it from the build settings: build scene 1, the title; build scene 2,
/// the game's "Global" scene (input, HUD, dialog box, player, camera, PlayerInfo, pause menu); and build scene 3, the level
/// that the savegame's location names, which PlayerInfo loads beside it; each built from the game's own classes with the
/// fields the scenes set; and the assets the game loads by path (GameAssets). Then a player's input: it
/// chooses New game on the title, walks in the world and answers the NPC's dialog. Everything else is the game's doing.
/// </summary>
public static class GameStart
{
    public const string TitleScene = "Title", WorldScene = "Global", LevelScene = "Village", StartPoint = "Start";

    private static TextWriter log = TextWriter.Null;
    private static DialogBox dialogBox;
    private static readonly Color AnswerSelected = Color.yellow;

    /// <summary>The dialog box's objects the player reads: speaker, text, continue button and answers.</summary>
    private sealed class DialogBox
    {
        public TextMeshProUGUI name, text;
        public CanvasGroup button;
        public AnswerSelectionMenu answers;
        public Image[] answerFields;
    }

    public static void Register()
    {
        EngineHost.RegisterScene(TitleScene, 1, BuildTitle);
        EngineHost.RegisterScene(WorldScene, 2, BuildWorld);
        EngineHost.RegisterScene(LevelScene, 3, BuildLevel);
        GameAssets.HandIn();
    }

    /// <summary>Starts at the title, chooses New game and runs until the game has loaded the world; false if it never does.</summary>
    public static bool StartNewGame(TextWriter output)
    {
        log = output;
        SceneManager.sceneLoaded += (scene, mode) => log.WriteLine($"[frame {Time.frameCount}] scene {scene.buildIndex} '{scene.name}' loaded");
        SceneManager.LoadScene(1);
        EngineHost.Step(40); // the title fades in; the menu waits for it
        LogSelection();
        foreach (var action in new[] { "Down", "Up", "Submit" })
        {
            Press(action);
            LogSelection();
        }
        for (var frame = 0; frame < 120 && SceneManager.GetActiveScene().buildIndex != 2; frame++)
            EngineHost.Step();
        EngineHost.Step(2); // the world's first frame: PlayerInfo spawns the player at the savegame's check point
        return SceneManager.GetActiveScene().buildIndex == 2;
    }

    /// <summary>Holds the movement stick in a direction (x: right, y: forward) for some frames, then lets go.</summary>
    public static void Walk(Vector2 direction, int frames)
    {
        Send("Movement", direction);
        EngineHost.Step(frames);
        Send("Movement", Vector2.zero);
        EngineHost.Step(30);
    }

    public static void Run(TextWriter output)
    {
        if (!StartNewGame(output))
        {
            output.WriteLine("The world was not loaded.");
            return;
        }
        var player = PlayerInfo.GetMainPlayer();
        output.WriteLine($"persistentDataPath: {Application.persistentDataPath}");
        output.WriteLine($"savegame location: {Savegame.self.location.scene}/{Savegame.self.location.point}, demo: {Settings.gameType}");
        output.WriteLine($"player at {player.transform.position} (check point '{StartPoint}' at {GameObject.Find(StartPoint).transform.position}), coins {Inventory.coinCount}");
        WalkAndTalk();
        output.WriteLine($"player at {player.transform.position}, grounded {player.isGrounded}, coins {Inventory.coinCount}");
        output.WriteLine($"script exceptions: {EngineHost.Exceptions.Count}");
    }

    /// <summary>Walks forward to the NPC, plays the dialog it starts, then walks on over the coin into the region.</summary>
    public static void WalkAndTalk()
    {
        log.WriteLine("walking forward ...");
        Send("Movement", new Vector2(0, 1));
        for (var frame = 0; frame < 120 && !PlayerInfo.blocked; frame++)
            EngineHost.Step();
        Send("Movement", Vector2.zero);
        log.WriteLine($"[frame {Time.frameCount}] player at {PlayerInfo.GetMainPlayer().transform.position}, blocked {PlayerInfo.blocked}");
        Talk();
        log.WriteLine("walking on ...");
        Walk(new Vector2(0, 1), 100);
    }

    /// <summary>
    /// Reads the dialog as a player does: when the box shows its continue button, the line is complete and Submit goes on;
    /// when it offers answers, Down, Up and Submit choose one. Runs until the dialog releases the player.
    /// </summary>
    private static void Talk()
    {
        for (var frame = 0; frame < 1200 && PlayerInfo.blocked; frame++)
        {
            if (dialogBox.answers.gameObject.activeSelf)
            {
                var offered = System.Array.FindAll(dialogBox.answerFields, field => field.gameObject.activeSelf);
                log.WriteLine($"[frame {Time.frameCount}] answers: {string.Join(" | ", System.Array.ConvertAll(offered, field => field.GetComponentInChildren<TextMeshProUGUI>().text))}");
                foreach (var action in new[] { "Down", "Up", "Submit" })
                {
                    Press(action);
                    if (dialogBox.answers.gameObject.activeSelf)
                        log.WriteLine($"[frame {Time.frameCount}] answer '{SelectedAnswer()}' selected");
                }
            }
            else if (dialogBox.button.alpha > 0)
            {
                log.WriteLine($"[frame {Time.frameCount}] {dialogBox.name.text}: {dialogBox.text.text.Split("<color=#0000>")[0].TrimEnd().Replace("\n", " / ")}");
                Press("Submit");
            }
            else
                EngineHost.Step();
        }
    }

    private static string SelectedAnswer() =>
        System.Array.Find(dialogBox.answerFields, field => field.color == AnswerSelected).GetComponentInChildren<TextMeshProUGUI>().text;

    private static void LogSelection()
    {
        foreach (var slot in Object.FindObjectsOfType<FileMenuButton>())
            if (slot.waveSwitcher.open)
                log.WriteLine($"[frame {Time.frameCount}] title menu: '{slot.text.text}' selected");
    }

    public static void Press(string action)
    {
        Send(action, true);
        EngineHost.Step();
        Send(action, false);
        EngineHost.Step(5);
    }

    public static void Send(string action, object value)
    {
        log.WriteLine($"[frame {Time.frameCount}] input {action} = {value}");
        if (!Object.FindObjectOfType<PlayerInput>().Send(action, value))
            log.WriteLine($"input '{action}' went to no enabled action");
    }

    private static UltEvent Logged(string text)
    {
        var ultEvent = new UltEvent();
        ultEvent.DynamicCalls += () => log.WriteLine($"[frame {Time.frameCount}] {text}");
        return ultEvent;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    private static Sprite NewSprite() => Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), Vector2.zero);

    #region Both scenes

    /// <summary>The input rig: the player input with the project's action maps, read by the player controller and the menus.</summary>
    private static PlayerController BuildInput()
    {
        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        var player = actions.AddActionMap("Default");
        foreach (var name in new[] { "Movement", "SmoothMovement", "CameraMovement", "CameraDirectMovement", "Jump", "Attack", "Throw", "Talk", "Special", "Run", "Scan", "Apply", "Pause", "Map", "Quests" })
            player.AddAction(name);
        var menu = actions.AddActionMap("Menu");
        foreach (var name in new[] { "Up", "Down", "Left", "Right", "TabLeft", "TabRight", "Submit", "Cancel", "Start", "ExitPad", "Draw", "Mouse", "Zoom", "Move" })
            menu.AddAction(name);

        var input = new GameObject("Input");
        var controller = input.AddComponent<PlayerController>();
        var playerInput = input.GetComponent<PlayerInput>();
        playerInput.actions = actions;
        playerInput.defaultActionMap = "Default";
        input.AddComponent<MenuUpdater>();
        return controller;
    }

    private static Fader BuildFader()
    {
        var fader = new GameObject("Fader");
        fader.AddComponent<Canvas>();
        return fader.AddComponent<Fader>();
    }

    /// <summary>
    /// The settings menu, as the title and the pause menu hold it: a header, then its fourteen entries in the container that
    /// scrolls to the selected one (camera and target invert, the camera and volume sliders with their steps, shortcuts, compass,
    /// language, reset, exit), and the languages it offers.
    /// </summary>
    private static SettingsMenu BuildSettingsMenu(bool pause)
    {
        var settings = new GameObject("Settings Menu");
        settings.SetActive(false);
        var settingsMenu = settings.AddComponent<SettingsMenu>();
        EngineHost.Set(settingsMenu, "pause", pause);
        EngineHost.Set(settingsMenu, "translationFile", "Settings");
        foreach (var key in new[] { "on", "off", "horizontal", "vertical", "camera" })
            EngineHost.Set(settingsMenu, key + "Key", char.ToUpper(key[0]) + key.Substring(1));
        var container = Child(settings, "Entries").AddComponent<RectTransform>();
        EngineHost.Set(settingsMenu, "entryContainer", container);
        Child(container.gameObject, "Header").AddComponent<RectTransform>();
        var cameraFactors = new[] { 0.5f, 0.75f, 1, 1.25f, 1.5f };
        var volumes = new[] { -80f, -20, -10, -5, -2, 0 }; // decibels, with the defaults -5, 0 and -2
        var fields = new System.Collections.Generic.List<SettingsField>();
        for (var i = 0; i < 14; i++) // camera and target invert, four camera sliders, three volume sliders, shortcuts, compass, language, reset, exit
        {
            var entry = Child(container.gameObject, "Entry " + i);
            entry.AddComponent<RectTransform>();
            var field = Child(entry, "Field").AddComponent<SettingsField>();
            field.image = field.gameObject.AddComponent<Image>();
            field.parameter = Child(entry, "Parameter").AddComponent<TextMeshProUGUI>();
            field.status = Child(entry, "Status").AddComponent<TextMeshProUGUI>();
            foreach (var image in new[] { "slider", "dot", "defaultMarker" })
                EngineHost.Set(field, image, Child(entry, image).AddComponent<Image>());
            EngineHost.Set(field, "arrows", Child(entry, "Arrows"));
            EngineHost.Set(field, "selectionMarker", Child(entry, "Selection"));
            if (i >= 2 && i <= 8)
                EngineHost.Set(field, "sliderValues", i < 6 ? cameraFactors : volumes);
            fields.Add(field);
        }
        EngineHost.Set(settingsMenu, "slots", fields);

        var names = new[] { "English", "Deutsch", "Español", "Português", "日本語", "Français", "한국어", "简体中文", "繁體中文" };
        var languageType = typeof(SettingsMenu).GetNestedType("Language", System.Reflection.BindingFlags.NonPublic);
        var languages = System.Array.CreateInstance(languageType, names.Length);
        for (var i = 0; i < names.Length; i++) // in the order of SupportedLanguage
        {
            var language = System.Activator.CreateInstance(languageType);
            languageType.GetField("name").SetValue(language, names[i]);
            languageType.GetField("code").SetValue(language, (SupportedLanguage)i);
            languages.SetValue(language, i);
        }
        EngineHost.Set(settingsMenu, "languages", languages);
        return settingsMenu;
    }

    #endregion

    #region Scene 1: the title

    private static void BuildTitle()
    {
        BuildInput();
        var fader = BuildFader();
        var initialState = new Savegame("", new SaveLocation { scene = LevelScene, point = StartPoint }) { name = "Initial State" };
        var defaultSprite = NewSprite();
        var selectedSprite = NewSprite();

        var settingsMenu = BuildSettingsMenu(false);

        var security = new GameObject("Security Menu");
        security.SetActive(false);
        var securityMenu = security.AddComponent<SecurityMenu>();
        EngineHost.Set(securityMenu, "fader", fader);
        EngineHost.Set(securityMenu, "initialState", initialState);
        foreach (var answer in new[] { "yes", "no" })
        {
            var button = Child(security, answer);
            EngineHost.Set(securityMenu, answer + "Selection", Child(button, "Selection"));
            EngineHost.Set(securityMenu, answer + "Switcher", button.AddComponent<WaveSwitcher>());
            if (answer == "yes")
                EngineHost.Set(securityMenu, "yesText", button.AddComponent<TextMeshProUGUI>());
        }

        var menuObject = new GameObject("File Menu");
        var menu = menuObject.AddComponent<FileSelectionMenu>();
        var slots = new FileMenuButton[4];
        var keys = new[] { "Resume", "New", "Settings", "Jump" };
        for (var i = 0; i < slots.Length; i++)
        {
            var slot = Child(menuObject, keys[i], new Vector3(0, -i, 0));
            slots[i] = slot.AddComponent<FileMenuButton>();
            slots[i].selection = Child(slot, "Selection").AddComponent<Image>();
            var label = slot.AddComponent<TranslatedTextPro>();
            EngineHost.Set(label, "textFile", "Title");
            EngineHost.Set(label, "textKey", keys[i]);
            slots[i].text = slot.GetComponent<TextMeshProUGUI>();
            slots[i].waveSwitcher = slot.AddComponent<WaveSwitcher>();
        }
        slots[3].gameObject.SetActive(false); // no level selection (the Jump submenu) in this start
        EngineHost.Set(menu, "fader", fader);
        EngineHost.Set(menu, "slots", slots);
        EngineHost.Set(menu, "settingsMenu", settingsMenu);
        EngineHost.Set(menu, "securityMenu", securityMenu);
        EngineHost.Set(menu, "initialState", initialState);
        EngineHost.Set(menu, "defaultSprite", defaultSprite);
        EngineHost.Set(menu, "selectedSprite", selectedSprite);
    }

    #endregion

    #region Scene 2: Global

    private static void BuildWorld()
    {
        var input = BuildInput();
        var fader = BuildFader();
        var hud = BuildHud();
        BuildDialogBox();
        var player = BuildPlayer(input);

        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        var camera = cameraObject.AddComponent<Camera>();
        var cameraController = cameraObject.AddComponent<PlayerCameraController>();

        var info = new GameObject("Player Info").AddComponent<PlayerInfo>();
        EngineHost.Set(info, "players", new[] { new PlayerInfo.Data { player = player, camera = camera, cameraController = cameraController, crossHair = hud.crossHair, actionButton = hud.actionButton } });
        EngineHost.Set(info, "fader", fader);
        EngineHost.Set(info, "pauseMenus", new AbstractMenu[] { BuildPauseMenu() });
    }

    /// <summary>The pause menu, opened with Pause and closed with Start: its submenu, the settings, then Reload.</summary>
    private static PauseSelectionMenu BuildPauseMenu()
    {
        var pause = new GameObject("Pause Menu");
        pause.SetActive(false);
        var menu = pause.AddComponent<PauseSelectionMenu>();
        EngineHost.Set(menu, "menus", new AbstractMenu[] { BuildSettingsMenu(true) });
        EngineHost.Set(menu, "buttonFields", new[] { Child(pause, "Settings").AddComponent<Image>(), Child(pause, "Reload").AddComponent<Image>() });
        return menu;
    }

    /// <summary>
    /// The player prefab: its trigger, shadow and billboarded sprite (child 2), its attack hitboxes, stun stars and cursor,
    /// and the animation info of the outfit it wears, switched by the outfit setter.
    /// </summary>
    private static DefaultPlayer BuildPlayer(PlayerController input)
    {
        var playerObject = new GameObject("Player") { tag = "Player" };
        playerObject.transform.position = new Vector3(0, 0.5f, -6);
        var capsule = playerObject.AddComponent<CapsuleCollider>();
        capsule.height = 1;
        capsule.radius = 0.3f;
        var player = playerObject.AddComponent<DefaultPlayer>();
        player.device = input;
        player.onLand = Logged("the player lands");
        playerObject.AddComponent<Attackable>();
        player.damageable = playerObject.AddComponent<Damageable>();

        var trigger = Child(playerObject, "Trigger");
        trigger.AddComponent<SphereCollider>().isTrigger = true;
        trigger.AddComponent<PlayerTrigger>();

        var shadow = Child(playerObject, "Shadow");
        shadow.AddComponent<MeshRenderer>();
        EngineHost.Set(player, "shadow", shadow.transform);
        player.jumpLandingSmoke = EngineHost.CreatePrefab("Landing Smoke");

        var visualsObject = Child(playerObject, "Visuals");
        visualsObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        var visuals = visualsObject.AddComponent<FlipSpritePlayerVisuals>();
        visuals.animationInfo = GameAssets.AnimationInfo(GameAssets.GreenOutfit);
        visualsObject.AddComponent<FlipSpritePlayerVisualsOutfitSetter>();
        player.visuals = visuals;

        // The hitboxes: the punch before the player, the spin and the stomp around it; each on while its attack lasts.
        var hitboxes = new[]
        {
            ("Punch", "punchAttacker", new Vector3(0, 0, 0.5f), 0.4f),
            ("Spin", "spinAttacker", Vector3.zero, 0.9f),
            ("Stomp Range", "stompAttackerRange", Vector3.zero, 1.5f),
            ("Stomp Ground", "stompAttackerGround", new Vector3(0, -0.4f, 0), 0.5f)
        };
        foreach (var (name, field, position, radius) in hitboxes)
        {
            var hitbox = Child(playerObject, name, position);
            var collider = hitbox.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            collider.radius = radius;
            var attacker = hitbox.AddComponent<Attacker>();
            attacker.enabled = false;
            EngineHost.Set(player, field, attacker);
        }
        var attackRange = Child(playerObject, "Attack Range");
        attackRange.SetActive(false);
        EngineHost.Set(player, "attackRangeVisual", attackRange);
        var stunStars = Child(playerObject, "Stun Stars", new Vector3(0, 0.8f, 0));
        stunStars.SetActive(false);
        EngineHost.Set(player, "stunStars", stunStars);

        var cursorObject = new GameObject("Cursor");
        cursorObject.transform.position = playerObject.transform.position + new Vector3(0, 1.2f, -1);
        cursorObject.AddComponent<Rigidbody>().isKinematic = true;
        player.cursor = cursorObject.AddComponent<PlayerCursor>();
        EngineHost.Set(player.cursor, "looker", Child(cursorObject, "Looker").transform);
        return player;
    }

    /// <summary>
    /// The world's display: coins, endurance and essence, held by the inventory; the collect icon, the compass and the cross
    /// hair; and the action button over what the player can do.
    /// </summary>
    private static (CrossHair crossHair, PseudoParent actionButton) BuildHud()
    {
        var hud = new GameObject("HUD");
        hud.AddComponent<Canvas>();
        var group = hud.AddComponent<CanvasGroup>();
        var inventory = hud.AddComponent<Inventory>();
        EngineHost.Set(inventory, "inventoryGroup", group);
        EngineHost.Set(inventory, "onCoinCollected", Logged("a coin is collected"));

        var endurance = Child(hud, "Endurance");
        EngineHost.Set(inventory, "enduranceFader", endurance.AddComponent<CanvasGroupFader>());
        EngineHost.Set(inventory, "enduranceDisplay", Child(endurance, "Display").AddComponent<Image>());
        EngineHost.Set(inventory, "extraEnduranceDisplay", Child(endurance, "Extra").AddComponent<Image>());

        var coins = Child(hud, "Coins");
        EngineHost.Set(inventory, "coinFader", coins.AddComponent<CanvasGroupFader>());
        var coinImage = Child(coins, "Icon").AddComponent<Image>();
        coinImage.sprite = NewSprite();
        EngineHost.Set(inventory, "coinImage", coinImage);
        EngineHost.Set(inventory, "blinkCoinSprite", NewSprite());
        EngineHost.Set(inventory, "coinCountText", Child(coins, "Count").AddComponent<TextMeshProUGUI>());

        var essence = Child(hud, "Essence");
        essence.AddComponent<CanvasGroupFader>();
        var essenceUI = essence.AddComponent<EssenceUI>();
        EngineHost.Set(essenceUI, "powerBar", Child(essence, "Power").AddComponent<RectMask2D>());
        EngineHost.Set(essenceUI, "highlight", Child(essence, "Highlight").AddComponent<CanvasGroup>());
        EngineHost.Set(inventory, "essenceUI", essenceUI);
        EngineHost.Set(inventory, "shortcuts", Child(hud, "Shortcuts"));

        // A collect (Savegame.Activate) of a collectible's context flies in its icon and counts it.
        var news = Child(hud, "Quest News").AddComponent<QuestlogUpdater>();
        var iconAnimations = new RuntimeAnimatorController();
        iconAnimations.AddState("collect_icon");
        var iconAnimator = Child(news.gameObject, "Collect").AddComponent<Animator>();
        iconAnimator.runtimeAnimatorController = iconAnimations;
        EngineHost.Set(news, "iconAnimator", iconAnimator);
        EngineHost.Set(news, "iconImage", Child(news.gameObject, "Icon").AddComponent<Image>());
        EngineHost.Set(news, "animatedImage", Child(news.gameObject, "Flying Icon").AddComponent<Image>());
        EngineHost.Set(news, "iconText", Child(news.gameObject, "Count").AddComponent<TextMeshProUGUI>());
        EngineHost.Set(news, "iconFader", Child(news.gameObject, "Icon Fader").AddComponent<CanvasGroupFader>());
        var collectIcon = Child(hud, "Collect Icon").AddComponent<CollectIcon>();
        var infoType = typeof(CollectIcon).GetNestedType("Info", System.Reflection.BindingFlags.NonPublic);
        EngineHost.Set(collectIcon, "infos", System.Array.ConvertAll(new[] { Pixelbear.collectContext, Fuchs.collectContext }, context =>
        {
            var info = System.Activator.CreateInstance(infoType);
            EngineHost.Set(info, "icon", NewSprite());
            EngineHost.Set(info, "context", context);
            return EngineHost.Set(info, "onCollect", Logged($"the collect icon shows context {context}"));
        }));

        var compass = Child(hud, "Compass").AddComponent<Compass>();
        EngineHost.Set(compass, "directionText", Child(compass.gameObject, "Direction").AddComponent<TextMeshProUGUI>());

        // The cross hair shows while the player scans or applies; a shot sends the essence lines, and an apply leaves its hit
        // and marks each target with a cross.
        var crossHair = Child(hud, "Cross Hair");
        crossHair.SetActive(false);
        var crossHairScript = crossHair.AddComponent<CrossHair>();
        EngineHost.Set(crossHairScript, "cross", BuildCross(Child(crossHair, "Cross")));
        EngineHost.Set(crossHairScript, "multiCross", BuildCross(EngineHost.CreatePrefab("Multi Cross")));
        foreach (var (field, name) in new[] { ("scanLine", "Scan Line"), ("damageLine", "Damage Line"), ("applyLine", "Apply Line") })
        {
            var line = EngineHost.CreatePrefab(name);
            line.AddComponent<ParticleSystem>();
            EngineHost.Set(crossHairScript, field, line);
        }
        EngineHost.Set(crossHairScript, "applyHit", EngineHost.CreatePrefab("Apply Hit"));

        var actionButton = new GameObject("Action Button");
        actionButton.SetActive(false);
        return (crossHairScript, actionButton.AddComponent<PseudoParent>());
    }

    /// <summary>A cross of the cross hair: its image, overlay and rotation, which the cross hair's sprites set.</summary>
    private static Cross BuildCross(GameObject holder)
    {
        var cross = holder.AddComponent<Cross>();
        EngineHost.Set(cross, "cross", holder.AddComponent<Image>());
        EngineHost.Set(cross, "overlay", Child(holder, "Overlay").AddComponent<Image>());
        EngineHost.Set(cross, "axisRotator", holder.AddComponent<AxisRotator>());
        return cross;
    }

    /// <summary>The dialog box: speaker, text, continue button and the answer selection, shown by the dialog manager.</summary>
    private static void BuildDialogBox()
    {
        var box = new GameObject("Dialog Box");
        box.AddComponent<Canvas>();
        box.AddComponent<CanvasGroup>();
        var fader = box.AddComponent<CanvasGroupFader>();
        fader.duration = 0.25f;
        dialogBox = new DialogBox
        {
            name = Child(Child(box, "Name Box"), "Name").AddComponent<TextMeshProUGUI>(),
            text = Child(box, "Text").AddComponent<TextMeshProUGUI>(),
            button = Child(box, "Button").AddComponent<CanvasGroup>(),
            answerFields = new Image[2]
        };
        dialogBox.button.alpha = 0; // the continue button shows once a line is complete
        var answerObject = Child(box, "Answers");
        answerObject.SetActive(false);
        dialogBox.answers = answerObject.AddComponent<AnswerSelectionMenu>();
        for (var i = 0; i < dialogBox.answerFields.Length; i++)
        {
            // The answer fields stand outside the (inactive) menu object, where Activate finds their texts.
            dialogBox.answerFields[i] = Child(box, "Answer " + i).AddComponent<Image>();
            Child(dialogBox.answerFields[i].gameObject, "Answer Text").AddComponent<TextMeshProUGUI>();
        }
        EngineHost.Set(dialogBox.answers, "buttonFields", dialogBox.answerFields);
        EngineHost.Set(dialogBox.answers, "defaultColor", Color.white);
        EngineHost.Set(dialogBox.answers, "selectedColor", AnswerSelected);

        var manager = box.AddComponent<DialogManager>();
        EngineHost.Set(manager, "nameText", dialogBox.name);
        EngineHost.Set(manager, "text", dialogBox.text);
        EngineHost.Set(manager, "button", dialogBox.button);
        EngineHost.Set(manager, "fader", fader);
        EngineHost.Set(manager, "answerSelectionMenu", dialogBox.answers);
        EngineHost.Set(manager, "letterTime", 0.01f);
        EngineHost.Set(manager, "musicSource", box.AddComponent<AudioSource>());
        EngineHost.Set(manager, "buttonSource", box.AddComponent<AudioSource>());
        manager.speakSource = box.AddComponent<AudioSource>();
        manager.voicedCharacters = new DialogVoiceSet[0];
    }

    #endregion

    #region Scene 3: the level

    /// <summary>The level of the savegame's location: ground, the check point, a coin, Oddo and a trigger region.</summary>
    private static void BuildLevel()
    {
        var ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        EngineHost.Set(ground.AddComponent<Ground>(), "options", ScriptableObject.CreateInstance<GroundOptions>());

        var start = new GameObject(StartPoint);
        start.transform.position = new Vector3(0, 0.5f, 0);
        var startTrigger = start.AddComponent<BoxCollider>();
        startTrigger.isTrigger = true;
        var checkPoint = start.AddComponent<CheckPoint>();
        checkPoint.spawnEvent = Logged($"check point '{StartPoint}' spawns the player");

        var coin = new GameObject("Coin");
        coin.transform.position = new Vector3(0, 0.5f, 4);
        var coinTrigger = coin.AddComponent<SphereCollider>();
        coinTrigger.isTrigger = true;
        var coinAnimations = new RuntimeAnimatorController();
        coinAnimations.AddState("CollectCoin");
        var coinAnimator = coin.AddComponent<Animator>();
        coinAnimator.runtimeAnimatorController = coinAnimations;
        coinAnimator.enabled = false;
        var coinScript = coin.AddComponent<Coin>();
        EngineHost.Set(coinScript, "animator", coinAnimator);
        EngineHost.Set(coinScript, "renderer", coin.AddComponent<MeshRenderer>());
        EngineHost.Set(coinScript, "trigger", coinTrigger);
        EngineHost.Set(coinScript, "collectCoinEffect", EngineHost.CreatePrefab("Coin Effect"));

        BuildNpc();

        var region = new GameObject("Region");
        region.transform.position = new Vector3(0, 1, 9);
        var regionTrigger = region.AddComponent<BoxCollider>();
        regionTrigger.isTrigger = true;
        regionTrigger.size = new Vector3(6, 2, 2);
        var events = region.AddComponent<PlayerTriggerEvents>();
        EngineHost.Set(events, "enter", Logged("the player enters the region"));
        EngineHost.Set(events, "leave", Logged("the player leaves the region"));
    }

    /// <summary>Oddo on the walk's path: his dialog starts when the player walks into him (the quest dialog, with a choice and an event).</summary>
    private static void BuildNpc()
    {
        var npc = new GameObject("Oddo");
        npc.transform.position = new Vector3(0, 0.5f, 2);
        var trigger = npc.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(2, 2, 1);
        var answers = new[] { new UltEvent(), new UltEvent() };
        for (var i = 0; i < answers.Length; i++)
        {
            var answer = i + 1;
            answers[i].DynamicCalls += () => log.WriteLine($"[frame {Time.frameCount}] answer {answer} taken: '{SelectedAnswer()}'");
        }
        var dialog = new ParsingDialogData
        {
            path = "Village/OddoQuest",
            data = new DialogData
            {
                namedEvents = new[] { new NamedEvent { name = "Quest", dialogEvent = Logged("the dialog's event 'Quest' runs") } },
                characterRenderers = new CharacterRenderer[0],
                cameras = new Transform[0],
                events = new UltEvent[0],
                startEvent = Logged("Oddo's dialog starts"),
                finishEvent = Logged("Oddo's dialog ends"),
                choiceEvents = new[] { new ChoiceEvents { events = answers } },
                nameMappings = new NameMapping[0],
                music = new DialogMusic()
            }
        };
        EngineHost.Set(npc.AddComponent<MultiDialog>(), "dialogs", new[] { dialog });
        npc.AddComponent<DialogTrigger>().autoPlay = true;
    }

    #endregion
}
