/*
 * Exercises the menus, questlog, compass, map, collectibles, music, sound players and visual
 * helpers by building small scenes and stepping them frame by frame. Each test resets EngineHost,
 * builds its objects inside EngineHost.Build, and assigns serialized fields by name with
 * EngineHost.Set. It then steps frames and sends input through PlayerInput.Send, mostly via Press.
 * Shared builders (World, Page, Tab, UI, Slot, Levels, Region, Music, Clip) keep the setup short.
 * Static state such as Savegame.self, Time.timeScale and ChangeTexturesInScene.pixelmodeActive
 * outlives a test, so tests that read it assign it before building. Timings assume 60 steps a
 * second: the day test's quarter of a four-second day takes Step(60).
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

// Menus, quests, the map and compass, music and the visual helpers.
public class MenuMusicTests
{
    /// <summary>
    /// Creates a silent mono clip at 1000 samples a second, so the sample count is seconds times
    /// 1000 and the length in seconds equals the argument: 0.5f gives 500 samples, half a second.
    /// The int cast drops any fraction of a sample.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    /// <summary>
    /// The music test expects this 0.8 volume on the source once a region's music plays. A null
    /// start, as for the town and the wind, plays only the loop clip.
    /// </summary>
    static MusicSettings Music(AudioClip start, AudioClip loop)
    {
        var settings = ScriptableObject.CreateInstance<MusicSettings>();
        settings.start = start;
        settings.loop = loop;
        settings.volume = 0.8f;
        return settings;
    }

    /// <summary>
    /// The BoxCollider is unit-sized, so localScale sets the region's extent: size 40 at the origin
    /// spans -20 to 20 on each axis, and size 4 at (10, 0, 0) spans 8 to 12 in x. The cave
    /// therefore sits inside the town and wind regions.
    /// </summary>
    static TriggerMusicRegion Region(string name, int priority, bool ambient, MusicSettings settings, Vector3 position, float size)
    {
        var region = new GameObject(name).AddComponent<TriggerMusicRegion>();
        region.transform.position = position;
        region.transform.localScale = Vector3.one * size;
        // The collider is a trigger so the player's sphere passes through and raises enter and
        // exit events instead of being stopped.
        region.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        EngineHost.Set(region, "priority", priority);
        EngineHost.Set(region, "isAmbient", ambient);
        EngineHost.Set(region, "settings", settings);
        return region;
    }

    // The world as the menus see it: a player listed by PlayerInfo, with the pause menus, and one input object
    // with the PlayerController (its "Default" map) and the MenuUpdater (the "Menu" map).
    static PlayerInput World(params AbstractMenu[] pauseMenus)
    {
        // PlayerInfo.settings is static, so this ground option stays in place for later tests
        // until another World call replaces it.
        PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
        var player = new GameObject("Player").AddComponent<FloatingPlayer>();
        var camera = new GameObject("Camera");
        var cameraController = camera.AddComponent<PlayerCameraController>();
        // A disabled controller gets no Update calls, so the camera stays where it was created, at
        // the origin. The compass test reads distances from that point.
        cameraController.enabled = false;
        var info = new GameObject("Player Info").AddComponent<PlayerInfo>();
        // The single Data entry binds the player to its camera and controller. The pauseMenus
        // array is what the Pause action opens, as the pause test shows.
        EngineHost.Set(info, "players", new[] { new PlayerInfo.Data { player = player, camera = camera.AddComponent<Camera>(), cameraController = cameraController } });
        EngineHost.Set(info, "pauseMenus", pauseMenus);
        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        // Press asserts that Send reports true for the press, so every action a test presses must
        // exist in one of these maps: Pause in "Default", the rest in "Menu".
        actions.AddActionMap("Default").AddAction("Pause");
        var menu = actions.AddActionMap("Menu");
        foreach (var action in new[] { "Up", "Down", "Left", "Right", "TabLeft", "TabRight", "Submit", "Cancel", "Start", "Draw", "Move", "Mouse", "Zoom" })
            menu.AddAction(action);
        var input = new GameObject("Input").AddComponent<PlayerInput>();
        input.actions = actions;
        // The PlayerController becomes the player's device on the same object as PlayerInput and
        // the MenuUpdater, so one input object serves both the game and the menus.
        player.device = input.gameObject.AddComponent<PlayerController>();
        input.gameObject.AddComponent<MenuUpdater>();
        return input;
    }

    /// <summary>
    /// The object is deactivated before the component is added, so Unity runs the page's Awake and
    /// OnEnable only when the page is opened, after isMainMenu is set. Tests read
    /// gameObject.activeSelf to tell which page is showing.
    /// </summary>
    static T Page<T>(string name, bool main) where T : AbstractMenu
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var page = go.AddComponent<T>();
        EngineHost.Set(page, "isMainMenu", main);
        return page;
    }

    /// <summary>
    /// With inDemo false the tab is skipped while cycling tabs. In the pause test the map tab is
    /// built this way, and a second TabRight wraps back to the first tab.
    /// </summary>
    static TabInfo Tab(AbstractMenu page, bool inDemo = true)
    {
        var tab = new GameObject(page.name + " Tab").AddComponent<TabInfo>();
        EngineHost.Set(tab, "menu", page);
        EngineHost.Set(tab, "gameModes.isDemo", inDemo);
        return tab;
    }

    /// <summary>
    /// Sends the press and the release, then one frame so handlers run before the caller asserts.
    /// Only the press must report true; the release's result is ignored.
    /// </summary>
    static void Press(PlayerInput input, string action)
    {
        Assert.True(input.Send(action, true));
        input.Send(action, false);
        EngineHost.Step();
    }

    [Fact]
    public void PauseMenuOpensPausedMovesBetweenItsTabsAndEntriesAndClosesAgain()
    {
        EngineHost.Reset();
        PlayerInput input = null;
        TabMenu pause = null;
        PauseSelectionMenu selection = null;
        BasicMenu controls = null, options = null;
        Image[] entries = null;
        EngineHost.Build(() =>
        {
            pause = Page<TabMenu>("Pause", true);
            selection = Page<PauseSelectionMenu>("Selection", false);
            controls = Page<BasicMenu>("Controls", false);
            options = Page<BasicMenu>("Options", true);
            // The three entries follow the selection: the selected entry turns green and the
            // others black, as the asserts after Down show.
            entries = new[] { new GameObject("Options").AddComponent<Image>(), new GameObject("Load").AddComponent<Image>(), new GameObject("Title").AddComponent<Image>() };
            EngineHost.Set(selection, "buttonFields", entries);
            // Only entry 0 has a menu. Options is built as a main menu, and Submit on entry 0
            // opens it in place of the pause menu.
            EngineHost.Set(selection, "menus", new AbstractMenu[] { options });
            var map = Page<MapMenu>("Map", false);
            EngineHost.Set(pause, "tabInfos", new[] { Tab(selection), Tab(controls), Tab(map, false) });
            input = World(pause);
        });
        // One frame runs before any input, so the components start up before Pause is sent.
        EngineHost.Step();

        Press(input, "Pause");
        Assert.Same(pause, AbstractMenu.current);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(selection.gameObject.activeSelf);

        // Down moves the selection from entry 0 to entry 1, which turns green while entry 0 goes
        // black.
        Press(input, "Down");
        Assert.Equal(Color.green, entries[1].color);
        Assert.Equal(Color.black, entries[0].color);
        Press(input, "TabRight");
        Assert.True(controls.gameObject.activeSelf);
        Assert.False(selection.gameObject.activeSelf);
        Press(input, "TabRight"); // the demo has no map tab: back to the first
        Assert.True(selection.gameObject.activeSelf);
        // Up returns to entry 0, the only entry with a menu, so Submit has a page to open.
        Press(input, "Up");
        Press(input, "Submit"); // the first entry opens its menu in place of the pause menu
        Assert.Same(options, AbstractMenu.current);
        Assert.False(pause.gameObject.activeSelf);

        Press(input, "Start"); // closes all
        Assert.Null(AbstractMenu.current);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(options.gameObject.activeSelf);
        // Once every menu is closed, a Down press is no longer reported as handled, so this
        // asserts false where Press would assert true.
        Assert.False(input.Send("Down", true));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EndAndEventMenusConfirmThroughTheMenuInput()
    {
        EngineHost.Reset();
        PlayerInput input = null;
        EndMenu end = null;
        EventMenu question = null;
        Counter ended = null, answered = null;
        EngineHost.Build(() =>
        {
            input = World();
            end = Page<EndMenu>("End", true);
            question = Page<EventMenu>("Event", true);
            // The counters count invocations of each menu's onConfirm event, so the asserts can
            // tell which presses confirmed.
            ended = TestScene.CountCalls(end.gameObject, TestScene.Field<UltEvents.UltEvent>(end, "onConfirm"));
            answered = TestScene.CountCalls(question.gameObject, TestScene.Field<UltEvents.UltEvent>(question, "onConfirm"));
        });
        EngineHost.Step();

        question.SetActive(true); // as an event opens it
        Assert.Equal(1f, Time.timeScale); // an event menu pauses only when told to
        // TabLeft confirms the open question once, as answered.calls reaching 1 shows.
        Press(input, "TabLeft");
        Assert.Equal(1, answered.calls);
        Press(input, "Cancel"); // not closeable: closing it confirms
        Assert.Equal(2, answered.calls);
        Assert.Same(question, AbstractMenu.current);

        // The question is closed before the end menu opens, so the following presses reach only
        // the end menu.
        question.CloseAll();
        end.SetActive(true);
        // Submit and Start together bring ended.calls to only 1, and the menu stays current
        // afterwards.
        Press(input, "Submit");
        Press(input, "Start");
        Assert.Equal(1, ended.calls);
        Assert.Same(end, AbstractMenu.current); // the end menu cannot be closed
        end.CloseAll();
        Assert.Empty(EngineHost.Exceptions);
    }

    static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A 2x2 texture is enough for a sprite; the tests compare the sprite by reference, never by
    /// its pixels.
    /// </summary>
    static Sprite Icon() => Sprite.Create(new Texture2D(2, 2, TextureFormat.RGB24, false), new Rect(0, 0, 2, 2), Vector2.zero);

    /// <summary>
    /// The slot's private fields are set by name, the dotted names reaching into its
    /// mainCollectible and firstCollectible parts. The compass and selection images are public
    /// fields, assigned directly.
    /// </summary>
    internal static QuestlogSlot Slot(string name, Transform parent)
    {
        var slot = UI<Image>(name, parent).gameObject.AddComponent<QuestlogSlot>();
        EngineHost.Set(slot, "questionMarker", new GameObject("?"));
        EngineHost.Set(slot, "icon", UI<Image>("Icon", slot.transform));
        foreach (var text in new[] { "questTitle", "missionTitle", "mainCollectible.name", "mainCollectible.progress", "firstCollectible.name", "firstCollectible.progress" })
            EngineHost.Set(slot, text, UI<TextMeshProUGUI>(text, slot.transform));
        slot.compassOff = UI<Image>("Compass Off", slot.transform);
        slot.compassOn = UI<Image>("Compass On", slot.transform);
        slot.selectionMarker = UI<Image>("Selected", slot.transform);
        return slot;
    }

    [Fact]
    public void QuestProgressShowsInTheQuestlogItsUpdaterAndCounterAndTrackingShowsOnCompassAndMap()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation());
        // Two hidden areas, 0 and 3, are marked found. Against the mission's count of 6, the slot
        // later shows "2 / 6".
        Savegame.self.activated.Add(HideableArea.Type.Hidden, 0);
        Savegame.self.activated.Add(HideableArea.Type.Hidden, 3);
        PlayerInput input = null;
        Questlog questlog = null;
        QuestlogSlot slot = null;
        QuestCounter counter = null;
        TextMeshProUGUI news = null;
        Compass compass = null;
        CompassObject mill = null;
        GameObject flare = null;
        // The quest state starts at progress 1. SetProgress later writes that value into
        // Savegame.self.progress under the quest's index.
        var oddo = ScriptableObject.CreateInstance<QuestState>();
        oddo.quest = (byte)QuestCase.Oddo;
        oddo.progress = 1;
        EngineHost.Build(() =>
        {
            var canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            questlog = Page<Questlog>("Questlog", true);
            questlog.transform.SetParent(canvas);
            EngineHost.Set(questlog, "parent", UI<RectTransform>("Slots", questlog.transform));
            EngineHost.Set(questlog, "mainquestSlot", Slot("Main Quest", questlog.transform));
            EngineHost.Set(questlog, "slots", new[] { slot = Slot("Slot", questlog.transform) });
            // One quest with two missions. Only the first has a context and a count, which are
            // what the slot's "Hidden areas" line and its "2 / 6" progress come from.
            EngineHost.Set(questlog, "quests", new[] { new Questlog.Quest { textFile = "Oddo", questIndex = oddo.quest, missions = new[] {
                new Questlog.Mission { context = HideableArea.Type.Hidden, count = 6 }, new Questlog.Mission() } } });

            var updater = UI<QuestlogUpdater>("Quest News", canvas);
            EngineHost.Set(updater, "questlog", questlog);
            EngineHost.Set(updater, "animator", UI<Animator>("Scroll", updater.transform));
            EngineHost.Set(updater, "text", news = UI<TextMeshProUGUI>("News", updater.transform));
            EngineHost.Set(updater, "textFader", UI<CanvasGroup>("News Fader", updater.transform).gameObject.AddComponent<CanvasGroupFader>());

            counter = UI<TextMeshProUGUI>("Oddo Counter", canvas).gameObject.AddComponent<QuestCounter>();
            // With max 2 and the quest at progress 1, the counter's text reads "1/2".
            EngineHost.Set(counter, "quest", (uint)oddo.quest);
            EngineHost.Set(counter, "max", 2u);
            // The counter stays inactive until after the news, and its text is read right after it
            // is activated.
            counter.gameObject.SetActive(false);

            compass = UI<Compass>("Compass", canvas);
            var marker = EngineHost.CreatePrefab("Marker");
            marker.AddComponent<RectTransform>();
            UI<Image>("Frame", marker.transform);
            UI<Image>("Icon", marker.transform);
            UI<TextMeshProUGUI>("Distance", marker.transform);
            EngineHost.Set(compass, "QuestMarkerPrefab", marker);
            EngineHost.Set(compass, "directionText", UI<TextMeshProUGUI>("Direction", compass.transform));
            // The mill stands 20 units along z from the origin camera, so its marker reads "20"
            // and the compass direction reads "N".
            mill = new GameObject("Oddo's Mill").AddComponent<CompassObject>();
            mill.transform.position = new Vector3(0, 0, 20);
            EngineHost.Set(mill, "icon", Icon());
            EngineHost.Set(mill, "index", (int)oddo.quest);

            var mapIcon = new GameObject("Mill Icon").AddComponent<MapMinimap.MapIcon>();
            // The map icon's id is the quest index as text, the same number the compass object
            // carries as its index. Tracking the quest flares this icon.
            EngineHost.Set(mapIcon, "id", $"{oddo.quest}");
            EngineHost.Set(mapIcon, "flare", flare = new GameObject("Flare"));
            flare.SetActive(false);

            input = World();
            // The tag makes this camera the one Camera.main returns, the camera that compass
            // distances and directions are measured from.
            Object.FindObjectOfType<Camera>().tag = "MainCamera";
        });
        EngineHost.Step();

        oddo.SetProgress(); // as a scene's event: the quest starts and the news tell it
        Assert.Equal(1, Savegame.self.progress[oddo.quest]);
        EngineHost.Step(70); // after the scroll's appearing (a second)
        Assert.Equal("Quest updated!", news.text);
        // The news text changes from "Quest updated!" to the first mission's title 190 frames
        // later.
        EngineHost.Step(190);
        Assert.Equal("Find Oddo's hidden areas", news.text);
        counter.gameObject.SetActive(true);
        Assert.Equal("1/2", counter.GetComponent<TextMeshProUGUI>().text);

        questlog.SetActive(true);
        Assert.Equal("Oddo's hideouts", TestScene.Field<TextMeshProUGUI>(slot, "questTitle").text);
        var areas = TestScene.Field<object>(slot, "mainCollectible");
        Assert.Equal("Hidden areas:", TestScene.Field<TextMeshProUGUI>(areas, "name").text);
        Assert.Equal("2 / 6", TestScene.Field<TextMeshProUGUI>(areas, "progress").text);
        Assert.False(slot.compassOn.gameObject.activeSelf);
        // Child 0 of the compass is the direction text, so the first marker made from the prefab
        // is child 1. It starts hidden while no quest is tracked.
        var marker = compass.transform.GetChild(1).gameObject;
        Assert.False(marker.activeSelf);

        Press(input, "Submit"); // track the quest: its compass marker shows and its map icon flares
        Assert.True(slot.compassOn.gameObject.activeSelf);
        Assert.True(marker.activeSelf && flare.activeSelf);
        EngineHost.Step();
        Assert.Equal("20", marker.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal("N", TestScene.Field<TextMeshProUGUI>(compass, "directionText").text);
        mill.gameObject.SetActive(false); // the place goes away and comes back: its marker shows again
        EngineHost.Step();
        mill.gameObject.SetActive(true);
        EngineHost.Step();
        // Still two children after the mill was hidden and shown again, so its marker is reused
        // rather than made a second time.
        Assert.Equal(2, compass.transform.childCount);
        Assert.True(compass.transform.GetChild(1).gameObject.activeSelf);
        questlog.CloseAll();
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MapPageOpensOnItsIconsAndPansDragsAndZoomsTheMap()
    {
        EngineHost.Reset();
        PlayerInput input = null;
        CanvasGroup mapGroup = null;
        RectTransform map = null;
        EngineHost.Build(() =>
        {
            var pause = Page<TabMenu>("Pause", true);
            var mapPage = Page<MapMenu>("Map Page", false);
            // The map tab is second and allowed in the demo, so one TabRight from the first tab
            // opens it.
            EngineHost.Set(pause, "tabInfos", new[] { Tab(Page<BasicMenu>("Controls", false)), Tab(mapPage) });
            input = World(pause);

            var manager = new GameObject("Map").AddComponent<MapMinimap.MapManager>();
            mapGroup = UI<CanvasGroup>("Map UI", manager.transform);
            // The map UI starts hidden; after the first frame its alpha is 0.
            mapGroup.blocksRaycasts = false; // hidden
            manager.mapUI = mapGroup.gameObject.AddComponent<MapMinimap.MapUI>();
            EngineHost.Set(manager.mapUI, "fader", mapGroup.gameObject.AddComponent<CanvasGroupFader>());
            var controls = mapGroup.gameObject.AddComponent<MapMinimap.MapControls>();
            EngineHost.Set(controls, "map", map = UI<RectTransform>("World Map", mapGroup.transform));
            var icon = UI<MapMinimap.MapIcon>("Mill", map);
            EngineHost.Set(icon, "id", "12");
            EngineHost.Set(icon, "flare", new GameObject("Flare"));
        });
        EngineHost.Step();
        Assert.Equal(0f, mapGroup.alpha);

        Press(input, "Pause");
        Press(input, "TabRight"); // the map opens at once, though the game is paused
        Assert.Equal(1f, mapGroup.alpha);
        // Icons are looked up by their id string, so only the registered "12" is found.
        Assert.NotNull(MapMinimap.MapIcon.Get("12"));
        Assert.Null(MapMinimap.MapIcon.Get("13"));

        // At 800 units a second, 30 frames (half a second) move the map by about 400. The stick to
        // the right shifts the map left, so x lands near -400, inside the -420 to -380 range.
        input.Send("Move", new Vector2(1, 0)); // the stick pans (800 a second)
        EngineHost.Step(30);
        input.Send("Move", Vector2.zero);
        Assert.InRange(map.anchoredPosition.x, -420f, -380f);
        // While Draw is held, the pointer moves from (100, 100) to (150, 80), a change of (50,
        // -20), so y moves to about -20. The later pointer move to (300, 300) comes after Draw is
        // released and leaves the map in place.
        input.Send("Mouse", new Vector2(100, 100));
        input.Send("Draw", true); // dragging moves the map with the pointer
        input.Send("Mouse", new Vector2(150, 80));
        EngineHost.Step();
        input.Send("Draw", false);
        input.Send("Mouse", new Vector2(300, 300));
        EngineHost.Step();
        Assert.InRange(map.anchoredPosition.y, -21f, -19f);
        // Zoom held for 60 frames, one second, grows the map's scale into the 2.5 to 2.8 range.
        input.Send("Zoom", 1f);
        EngineHost.Step(60);
        input.Send("Zoom", 0f);
        Assert.InRange(map.localScale.x, 2.5f, 2.8f);

        // TabLeft leaves the map for the controls tab and hides the map UI again, alpha 0.
        Press(input, "TabLeft");
        Assert.Equal(0f, mapGroup.alpha);
        Press(input, "Start");
        Assert.Empty(EngineHost.Exceptions);
    }

    static LevelSelectionMenu Levels(string name, Transform parent, params string[] levels)
    {
        var menu = UI<LevelSelectionMenu>(name, parent);
        EngineHost.Set(menu, "isMainMenu", false);
        EngineHost.Set(menu, "title", UI<TextMeshProUGUI>("Title", menu.transform));
        EngineHost.Set(menu, "upArrow", new GameObject("Up"));
        EngineHost.Set(menu, "downArrow", new GameObject("Down"));
        // Each list has two visible slots, so a three-level list such as the village scrolls to
        // show its last level.
        var slots = new FileMenuButton[2];
        for (var i = 0; i < slots.Length; i++)
        {
            slots[i] = UI<FileMenuButton>("Slot", menu.transform);
            slots[i].selection = UI<Image>("Selection", slots[i].transform);
            slots[i].text = UI<TextMeshProUGUI>("Text", slots[i].transform);
        }
        EngineHost.Set(menu, "levelSlots", slots);
        // The element type of sceneLists is read from the field's array by reflection and
        // instantiated, because this file never names that type.
        var list = System.Activator.CreateInstance(TestScene.Field<System.Array>(menu, "sceneLists").GetType().GetElementType());
        EngineHost.Set(list, "title", name);
        // Each level becomes a Savegame whose location is that scene at point "Start". Its
        // description is the level name that the slots number, as in "1. Square".
        EngineHost.Set(list, "scenes", System.Array.ConvertAll(levels, level => new Savegame("Tester", new SaveLocation { scene = level, point = "Start" }) { description = level }));
        EngineHost.Set(menu, "sceneLists", new[] { list });
        return menu;
    }

    [Fact]
    public void MultiMenuMovesOverItsLevelListsAndLoadsTheChosenLevel()
    {
        EngineHost.Reset();
        var loaded = false;
        // The callback marks that scene "World", build index 2, as loaded. The test then checks
        // the active scene's index and the Savegame location of the chosen level.
        EngineHost.RegisterScene("World", 2, () => loaded = true);
        MultiMenu multi = null;
        LevelSelectionMenu village = null, mill = null;
        PlayerInput input = null;
        EngineHost.Build(() =>
        {
            multi = Page<MultiMenu>("Levels", true);
            village = Levels("Village", multi.transform, "Square", "Well", "Bridge");
            mill = Levels("Mill", multi.transform, "Wheel");
            EngineHost.Set(multi, "topLeft", village);
            EngineHost.Set(multi, "bottomLeft", mill);
            EngineHost.Set(multi, "topRight", Levels("Forest", multi.transform, "Clearing"));
            EngineHost.Set(multi, "bottomRight", Levels("Cave", multi.transform, "Lake"));
            input = World();
            // The MenuEnter's Menu field points at the multi menu, so EnterMenu opens it the way a
            // sign's event would.
            EngineHost.Set(multi.gameObject.AddComponent<MenuEnter>(), "Menu", multi);
        });
        EngineHost.Step();

        multi.GetComponent<MenuEnter>().EnterMenu(); // as a sign's event
        var slots = TestScene.Field<FileMenuButton[]>(village, "levelSlots");
        Assert.Equal("1. Square", slots[0].text.text);
        Assert.Equal(Color.green, slots[0].selection.color);
        Press(input, "Up"); // above the first list: the last level of the shorter list below
        Assert.Equal(Color.green, TestScene.Field<FileMenuButton[]>(mill, "levelSlots")[0].selection.color);
        Press(input, "Down"); // past its end: back to the first list
        Assert.Equal(Color.green, slots[0].selection.color);
        Press(input, "Down");
        Press(input, "Down"); // the list scrolls on
        Assert.Equal("3. Bridge", slots[1].text.text);
        // From Bridge, the village list's last level, Down goes on to the mill list, whose one
        // slot turns green while the village slot turns black.
        Press(input, "Down"); // past its end: on to the list below
        Assert.Equal(Color.green, TestScene.Field<FileMenuButton[]>(mill, "levelSlots")[0].selection.color);
        Assert.Equal(Color.black, slots[1].selection.color);

        // Submit on the mill's only level starts the load and sets Savegame.self's location to
        // "Wheel".
        Press(input, "Submit");
        Assert.True(loaded);
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Wheel", Savegame.self.location.scene);
        AudioListener.pause = false; // the menu's pause is the loaded world's to end
        Assert.Empty(EngineHost.Exceptions);
    }

    static GameObject[] Objects(string name, int count)
    {
        var objects = new GameObject[count];
        for (var i = 0; i < count; i++) objects[i] = new GameObject(name);
        return objects;
    }

    [Fact]
    public void CollectibleMenuListsTheSavegamesButterfliesOutfitsQuestsHeartsAndLives()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation());
        // One Fuchs butterfly is both collected and delivered, so the first butterfly entry shows
        // its texture and the second shows the hidden icon.
        Savegame.self.activated.Add(Fuchs.collectContext, 1);
        Savegame.self.activated.Add(Fuchs.deliveredContext, 1);
        // Oddo at progress 1 is why the quest entry's text reads "Find Oddo's hidden areas".
        Savegame.self.progress[(int)QuestCase.Oddo] = 1;
        PlayerInput input = null;
        CollectibleMenu menu = null;
        ButterflyEntry[] butterflies = null;
        OutfitEntry[] outfits = null;
        // Ten hearts and ten lives are built. Opening the menu activates only as many as the save
        // and the player call for: three hearts and four lives here.
        GameObject[] hearts = Objects("Heart", 10), lives = Objects("Life", 10);
        var butterfly = new Texture2D(1, 1, TextureFormat.RGB24, false);
        var hidden = new Texture2D(1, 1, TextureFormat.RGB24, false);
        EngineHost.Build(() =>
        {
            menu = Page<CollectibleMenu>("Collection", true);
            butterflies = new[] { UI<ButterflyEntry>("Lemon", menu.transform), UI<ButterflyEntry>("Peacock", menu.transform) };
            foreach (var entry in butterflies)
            {
                entry.background = UI<Image>("Background", entry.transform);
                entry.icon = UI<RawImage>("Icon", entry.transform);
                entry.texture = butterfly;
            }
            outfits = new[] { UI<OutfitEntry>("Farmer", menu.transform), UI<OutfitEntry>("Knight", menu.transform) };
            foreach (var entry in outfits)
            {
                // The key is the entry's name, and the menu's text shows it for an unlocked
                // outfit, so "Farmer" appears while the first outfit is selected.
                entry.key = entry.name;
                entry.selected = UI<Image>("Selected", entry.transform);
                entry.active = UI<Image>("Active", entry.transform);
                entry.icon = UI<Image>("Icon", entry.transform);
                EngineHost.Set(entry, "container", new GameObject("Stars"));
                foreach (var bars in new[] { "healingBars", "staminaBars" })
                    EngineHost.Set(entry, bars, System.Array.ConvertAll(Objects(bars, 10), bar => bar.AddComponent<Image>()));
            }
            var quest = UI<QuestEntry>("Oddo", menu.transform);
            quest.background = UI<Image>("Background", quest.transform);
            EngineHost.Set(quest, "icon", UI<Image>("Icon", quest.transform));
            EngineHost.Set(quest, "quest", (uint)QuestCase.Oddo);
            EngineHost.Set(quest, "path", "Oddo");
            EngineHost.Set(menu, "butterflies", butterflies);
            EngineHost.Set(menu, "skip", 2u);
            EngineHost.Set(menu, "outfits", outfits);
            EngineHost.Set(menu, "centerQuests", new[] { quest });
            EngineHost.Set(menu, "heartContainers", hearts);
            EngineHost.Set(menu, "lives", lives);
            EngineHost.Set(menu, "hiddenIcon", hidden);
            EngineHost.Set(menu, "text", UI<TextMeshProUGUI>("Text", menu.transform));
            EngineHost.Set(menu, "textButton", new GameObject("More"));
            input = World();
            EngineHost.Set(menu.gameObject.AddComponent<MenuEnter>(), "Menu", menu);
        });
        EngineHost.Step();
        var player = PlayerInfo.GetMainPlayer();
        // The Damageable is added after the first frame, before the menu opens. Its currentLives
        // of 4 decides how many life objects show.
        player.damageable = player.gameObject.AddComponent<Damageable>();
        player.damageable.currentLives = 4;
        var text = TestScene.Field<TextMeshProUGUI>(menu, "text");

        menu.GetComponent<MenuEnter>().EnterMenu();
        Assert.Equal(3, System.Array.FindAll(hearts, heart => heart.activeSelf).Length);
        Assert.Equal(4, System.Array.FindAll(lives, life => life.activeSelf).Length);
        Assert.Same(butterfly, butterflies[0].icon.texture); // the one brought back shows
        Assert.Same(hidden, butterflies[1].icon.texture);
        Assert.Equal("Farmer", text.text);
        Assert.Equal(Color.red, outfits[0].active.color); // worn

        // The second outfit has no info yet, so its text is "???" and Submit leaves currentOutfit
        // at 0.
        Press(input, "Right");
        Assert.Equal("???", text.text); // not unlocked: not to be worn
        Press(input, "Submit");
        Assert.Equal(0, Savegame.self.currentOutfit);
        // Once outfit 1 has an info, the same Submit wears it: currentOutfit becomes 1 and its
        // active image turns red.
        Savegame.self.outfitInfos[1] = new OutfitInfo(17);
        Press(input, "Submit");
        Assert.Equal(1, Savegame.self.currentOutfit);
        Assert.Equal(Color.red, outfits[1].active.color);

        // Two Lefts from the second outfit reach the quest entry, whose text is the Oddo mission.
        Press(input, "Left");
        Press(input, "Left");
        Assert.Equal("Find Oddo's hidden areas", text.text);
        menu.CloseAll();
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CollectibleQuestBringsBackTheFoundPixelBearsAndCollectIconShowsThem()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation());
        // Three of the bears are marked found: 0, 2 and 3.
        foreach (byte bear in new byte[] { 0, 2, 3 })
            Savegame.self.activated.Add(Pixelbear.collectContext, bear);
        CollectibleQuest quest = null;
        Image icon = null;
        TextMeshProUGUI count = null;
        Counter shown = null;
        var bearIcon = Icon();
        EngineHost.Build(() =>
        {
            World();
            var canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            var updater = UI<QuestlogUpdater>("Quest News", canvas);
            EngineHost.Set(updater, "iconAnimator", UI<Animator>("Collect", updater.transform));
            EngineHost.Set(updater, "iconImage", icon = UI<Image>("Icon", updater.transform));
            EngineHost.Set(updater, "animatedImage", UI<Image>("Flying Icon", updater.transform));
            EngineHost.Set(updater, "iconText", count = UI<TextMeshProUGUI>("Count", updater.transform));
            EngineHost.Set(updater, "iconFader", UI<CanvasGroup>("Icon Fader", updater.transform).gameObject.AddComponent<CanvasGroupFader>());
            var collectIcon = new GameObject("Collect Icon").AddComponent<CollectIcon>();
            // Info is a non-public nested type of CollectIcon, so it is created by reflection and
            // its fields are set by name.
            var info = System.Activator.CreateInstance(typeof(CollectIcon).GetNestedType("Info", System.Reflection.BindingFlags.NonPublic));
            EngineHost.Set(info, "icon", bearIcon);
            EngineHost.Set(info, "context", 25u);
            EngineHost.Set(info, "onCollect", new UltEvents.UltEvent());
            EngineHost.Set(collectIcon, "infos", new[] { info });
            shown = TestScene.CountCalls(collectIcon.gameObject, TestScene.Field<UltEvents.UltEvent>(info, "onCollect"));
            quest = new GameObject("Bear Collector").AddComponent<CollectibleQuest>();
        });
        EngineHost.Step();

        quest.Finish(); // as the collector's dialog event
        // All three found bears are recorded under context 25, the same context as the collect
        // icon's info. onCollect runs once for each, so shown.calls is 3.
        Assert.Equal(3, Savegame.self.activated.Count(25, 5));
        Assert.True(Savegame.self.activated.Contains(25, 3));
        Assert.Equal(3, shown.calls);
        Assert.Same(bearIcon, icon.sprite);
        Assert.Equal("2", count.text); // the last one flies in, then is counted
        EngineHost.Step(70);
        Assert.Equal("3", count.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DayCycleFlipSpriteFramesAndPixelModeHoldTheirState()
    {
        EngineHost.Reset();
        // The pixel-mode switch is static and starts off here, so the later assignment of true is
        // a real change for this test.
        ChangeTexturesInScene.pixelmodeActive = false;
        Savegame.self = new Savegame("Test", new SaveLocation());
        Savegame.self.activated.Add(Pixelbear.collectContext, 0); // one pixel bear found: the first texture can turn pixelated
        Savegame.self.activated.Add(18, 0);
        // The Skybox/Blend material gives the day cycle a _Blend value to drive between day and
        // night.
        RenderSettings.skybox = new Material(Shader.Find("Skybox/Blend"));
        var grass = new Texture2D(64, 64, TextureFormat.RGB24, false);
        var field = new Material(Shader.Find("Riverside/Standard"));
        field.SetTexture("_MainTex", grass);
        // The walk uses frames 4 to 7: start 4, count 4.
        var walk = new AnimationSettings { material = new Material(Shader.Find("Riverside/Sprite")), range = new IntRange { start = 4, count = 4 } };
        FlipSprites sprite = null;
        Light sun = null;
        EngineHost.Build(() =>
        {
            sun = new GameObject("Sun").AddComponent<Light>();
            var sky = sun.gameObject.AddComponent<SkyboxChanger>();
            var settings = TestScene.Field<System.Array>(sky, "settings").GetType().GetElementType();
            var dayAndNight = System.Array.CreateInstance(settings, 2);
            for (var i = 0; i < 2; i++)
                dayAndNight.SetValue(EngineHost.Set(EngineHost.Set(System.Activator.CreateInstance(settings), "intensity", 1f - i * 0.8f), "rotation", Quaternion.identity), i);
            EngineHost.Set(sky, "settings", dayAndNight);
            var cycle = sun.gameObject.AddComponent<DayCycleManager>();
            EngineHost.Set(cycle, "skyboxChanger", sky);
            // A four-second day makes 60 frames a quarter day. The sun sits halfway between 1 and
            // 0.2, about 0.6, and the skybox blend about 0.5.
            EngineHost.Set(cycle, "dayDuration", 4f);

            sprite = new GameObject("Farmer").AddComponent<MeshRenderer>().gameObject.AddComponent<FlipSprites>();

            new GameObject("Field").AddComponent<MeshRenderer>().sharedMaterial = field;
            var inventory = new GameObject("Inventory").AddComponent<Inventory>();
            inventory.enabled = false; // its texture sets only
            EngineHost.Set(inventory, "shortcuts", new GameObject("Shortcuts"));
            EngineHost.Set(inventory, "customTextures", new[] { new CustomTexture { name = "Grass", texture = grass, alternative = new Texture[0] } });
        });

        sprite.Animate(walk);
        EngineHost.Step(60); // a quarter day: between day and night; the walk's second frame
        Assert.InRange(sun.intensity, 0.55f, 0.65f);
        Assert.InRange(RenderSettings.skybox.GetFloat("_Blend"), 0.45f, 0.55f);
        Assert.Same(walk.material.shader, sprite.renderer.sharedMaterial.shader);
        Assert.Equal(4 + 3, sprite.renderer.material.GetInt("_Index"));

        // Turning pixel mode on swaps the field's grass texture for the first texture set's pixel
        // version, 8 pixels wide against the grass's 64.
        ChangeTexturesInScene.pixelmodeActive = true;
        var fieldMaterial = GameObject.Find("Field").GetComponent<Renderer>().sharedMaterial;
        Assert.Same(Inventory.textureSets[0].pixel, fieldMaterial.GetTexture("_MainTex"));
        Assert.Equal(8, fieldMaterial.GetTexture("_MainTex").width);
        // Toggling switches pixel mode off again and puts the original grass texture back on the
        // field.
        ChangeTexturesInScene.TogglePixelmode();
        Assert.Same(grass, fieldMaterial.GetTexture("_MainTex"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MusicManagerPlaysTheMusicOfTheRegionsThePlayerIsInByPriorityAndFadesBetweenThem()
    {
        EngineHost.Reset();
        // The cave's start clip lasts half a second before its loop follows; the 30-second clips
        // outlast every wait in the test.
        AudioClip town = Clip("town", 30), caveStart = Clip("caveStart", 0.5f), cave = Clip("cave", 30), wind = Clip("wind", 30);
        AudioSource music = null, ambience = null;
        Transform player = null;
        EngineHost.Build(() =>
        {
            var manager = new GameObject("Music").AddComponent<MusicManager>();
            music = new GameObject("MusicSource").AddComponent<AudioSource>();
            ambience = new GameObject("AmbientSource").AddComponent<AudioSource>();
            EngineHost.Set(manager, "music", music.gameObject.AddComponent<MusicSwitcher>());
            EngineHost.Set(manager, "ambient", ambience.gameObject.AddComponent<MusicSwitcher>());
            Region("Town", 0, false, Music(null, town), Vector3.zero, 40);
            Region("Cave", 1, false, Music(caveStart, cave), new Vector3(10, 0, 0), 4);
            Region("Wind", 0, true, Music(null, wind), Vector3.zero, 40);
            player = new GameObject("Player").transform;
            // The player starts at x = 100, outside every region, so no music plays before it
            // moves.
            player.position = new Vector3(100, 0, 0);
            // Unity raises trigger events only when one of the two colliders has a Rigidbody. A
            // kinematic one lets the test move the player by setting its position.
            player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var trigger = new GameObject("Player Trigger");
            trigger.transform.SetParent(player, false);
            trigger.AddComponent<SphereCollider>().isTrigger = true;
            trigger.AddComponent<PlayerTrigger>();
        });
        EngineHost.Step();

        player.position = Vector3.zero; // into the town, with its music and the wind's ambience
        EngineHost.Step(5);
        Assert.Same(town, music.clip);
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal(0.8f, music.volume);
        Assert.Same(wind, ambience.clip);

        player.position = new Vector3(10, 0, 0); // into the cave, of higher priority: the town music fades out, then the cave's start and loop
        // After 30 frames (half a second) the town music is still on, its volume partly faded from
        // 0.8 into the 0.3 to 0.5 range.
        EngineHost.Step(30);
        Assert.Same(town, music.clip);
        Assert.InRange(music.volume, 0.3f, 0.5f);
        // By 70 frames the fade has ended and the cave's start clip plays once without looping.
        EngineHost.Step(40);
        Assert.Same(caveStart, music.clip);
        Assert.False(music.loop);
        // 40 frames later the half-second start clip has ended and the cave loop plays with loop
        // set.
        EngineHost.Step(40);
        Assert.Same(cave, music.clip);
        Assert.True(music.loop);

        player.position = Vector3.zero; // out of the cave: back to the town's music
        EngineHost.Step(75);
        Assert.Same(town, music.clip);
        Assert.True(music.isPlaying);
        player.position = new Vector3(100, 0, 0); // out of all: music and ambience fade out
        EngineHost.Step(75);
        Assert.False(music.isPlaying || ambience.isPlaying);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SoundPlayersPlayTheirClips()
    {
        EngineHost.Reset();
        // A fixed seed makes the random clip choices and the ambiance's timing repeat from run to
        // run.
        Random.InitState(11);
        PlayAudio impact = null, ambiance = null;
        SimpleRandomSoundPlayer steps = null;
        AudioClip[] stepClips = { Clip("step0", 1), Clip("step1", 1), Clip("step2", 1) };
        EngineHost.Build(() =>
        {
            impact = new GameObject("Impact").AddComponent<PlayAudio>();
            impact.source = impact.gameObject.AddComponent<AudioSource>();
            EngineHost.Set(impact, "audioClipArray", new[] { Clip("bump", 1), Clip("bonk", 1) });
            ambiance = new GameObject("Birds").AddComponent<PlayAudio>();
            ambiance.source = ambiance.gameObject.AddComponent<AudioSource>();
            EngineHost.Set(ambiance, "audioClipArray", new[] { Clip("birds", 2) });
            EngineHost.Set(ambiance.gameObject.AddComponent<AmbiancePlayer>(), "audio1", ambiance);
            var source = new GameObject("Steps").AddComponent<AudioSource>();
            steps = source.gameObject.AddComponent<SimpleRandomSoundPlayer>();
            EngineHost.Set(steps, "sounds", stepClips);
        });
        EngineHost.Step();

        impact.PlayClip(); // a random clip of its array, as Kugelsound's impact
        Assert.True(impact.source.isPlaying);
        impact.StartCoroutine(PlayAudio.FadeOut(impact.source, 0.5f, impact)); // as BaleAnimationController: no wait
        // 15 frames are a quarter second of the half-second fade, so the volume sits near 0.5 and
        // cr_running is still true.
        EngineHost.Step(15);
        Assert.True(impact.cr_running);
        Assert.InRange(impact.source.volume, 0.4f, 0.6f);
        EngineHost.Step(20);
        // After 35 frames the fade has ended. The source is stopped and its volume is back at 1
        // for the next play.
        Assert.False(impact.cr_running || impact.source.isPlaying);
        Assert.Equal(1f, impact.source.volume);
        impact.MuteAudio(); // as BaleAnimationController on a crash, and unmuted again at its next start
        Assert.True(impact.source.mute);
        impact.UnMuteAudio();
        Assert.False(impact.source.mute);

        var stepSource = steps.GetComponent<AudioSource>();
        var first = stepSource.clip;
        steps.Play(); // another clip than the last
        Assert.NotSame(first, stepSource.clip);
        Assert.True(stepSource.isPlaying);

        var played = 0; // about every 12 seconds the ambiance plays its clip, never over itself
        // 2400 frames are 40 seconds, so about three plays of the birds clip are expected; the
        // range 2 to 5 leaves room for the random timing.
        for (var frame = 0; frame < 60 * 40; frame++)
        {
            var wasPlaying = ambiance.source.isPlaying;
            EngineHost.Step();
            // Only the frames where the source goes from silent to playing are counted, so a clip
            // that keeps playing across frames counts once.
            if (!wasPlaying && ambiance.source.isPlaying) played++;
        }
        Assert.InRange(played, 2, 5);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void VisualHelpersHoldTheirStateAsSet()
    {
        EngineHost.Reset();
        var riverside = Shader.Find("Riverside/Standard");
        var swapped = new Material(riverside);
        RenderSettings.skybox = new Material(Shader.Find("Skybox/Blend"));
        MeshRenderer glow = null, tv = null, wall = null;
        MaterialSetter setter = null;
        Focusable focusable = null;
        SkyboxChange sky = null;
        EngineHost.Build(() =>
        {
            glow = new GameObject("Glow").AddComponent<MeshRenderer>();
            glow.sharedMaterials = new[] { new Material(riverside) };
            glow.gameObject.AddComponent<PulseParameter>(); // _Bringhtness between 0.5 and 1.5, once a second
            focusable = glow.gameObject.AddComponent<Focusable>();

            wall = new GameObject("Wall").AddComponent<MeshRenderer>();
            setter = wall.gameObject.AddComponent<MaterialSetter>();
            EngineHost.Set(setter, "materials", new[] { swapped });

            var sheet = new GameObject("TV").AddComponent<MeshSpritesheet>();
            tv = sheet.GetComponent<MeshRenderer>();
            tv.sharedMaterial = new Material(riverside);
            EngineHost.Set(sheet, "data", new MeshSpritesheetData(1f, 1, 0f, (byte)4));
            // A zero random offset starts the sheet on frame 0, so the frame index depends on
            // elapsed time alone.
            EngineHost.Set(sheet, "randomOffset", 0f);

            sky = new GameObject("Sun").AddComponent<SkyboxChange>();
            // These are the special light's target values; intensity 3 is what the sun's light
            // reaches after the change.
            EngineHost.Set(sky, "specialLight.intensity", 3f);
            EngineHost.Set(sky, "specialLight.rotation", Quaternion.identity);
        });

        // With a frame every quarter second, 20 frames (a third of a second) show frame 1.
        EngineHost.Step(20);
        Assert.Equal(1, tv.material.GetInt("_Index")); // a frame each quarter second
        setter.SetMaterials();
        Assert.Same(swapped, wall.sharedMaterial);
        focusable.Focus();
        Assert.Equal(1f, glow.sharedMaterial.GetFloat("_Light3"));
        // SetSpecial(true) starts moving the sky and the light toward the special setting; the
        // skybox blend rises over the following frames.
        sky.SetSpecial(true);

        EngineHost.Step(10);
        // 30 frames into the test the pulse's _Bringhtness is near its low end, 0.5.
        Assert.InRange(glow.sharedMaterial.GetFloat("_Bringhtness"), 0.5f, 0.52f);
        Assert.InRange(RenderSettings.skybox.GetFloat("_Blend"), 0.1f, 0.2f);
        EngineHost.Step(20);
        // 50 frames, about 0.83 seconds, show frame 3 at four frames a second.
        Assert.Equal(3, tv.material.GetInt("_Index"));
        EngineHost.Step(40);
        // 70 frames after SetSpecial the change has ended: the light's intensity is 3 and the
        // skybox blend is 1.
        Assert.Equal(3f, sky.GetComponent<Light>().intensity);
        Assert.Equal(1f, RenderSettings.skybox.GetFloat("_Blend"));
        sky.SetSpecial(false);
        // After SetSpecial(false), FinishChange applies the change right away, so the light's
        // intensity is back at 1 without stepping.
        sky.FinishChange();
        Assert.Equal(1f, sky.GetComponent<Light>().intensity);
        focusable.Unfocus();
        Assert.Equal(0f, glow.sharedMaterial.GetFloat("_Light"));
        Assert.Empty(EngineHost.Exceptions);
    }
}
