/*
 * Builds a small scene with a player, a camera, input with a menu map and a dialog box, then
 * drives the engine frame by frame and checks how dialogs, choices, speech bubbles and dialog
 * selectors behave. Every fact except the parsing one calls EngineHost.Reset first, creates its
 * objects inside EngineHost.Build, attaches its call counters before the first Step, and ends by
 * asserting that the engine collected no exceptions. The parsing fact calls
 * DialogManager.ParseDialog directly and needs no scene. NewWorld writes static state
 * (Settings.self, Savegame.self, PlayerInfo.settings), so each world replaces the one a previous
 * fact left.
 */
using System.IO;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class DialogTests
{
    // The world a dialog needs: the player with its trigger, camera and input (menu map for the dialog), and the dialog box.
    internal sealed class World
    {
        public Player player;
        public PlayerInput input;
        public DialogManager manager;
        /// <summary>
        /// The manager writes the speaker into name and the line into text; the facts read text
        /// back through Shown.
        /// </summary>
        public TextMeshProUGUI name, text;
        public AnswerSelectionMenu answers;
    }

    /// <summary>
    /// Meant to run inside EngineHost.Build, as every caller does; fields that are not assigned
    /// directly are filled through EngineHost.Set by their name strings, so renaming such a field
    /// breaks this setup.
    /// </summary>
    internal static World NewWorld()
    {
        var w = new World();
        Settings.self.language = SupportedLanguage.English;
        Savegame.self = new Savegame("Test", new SaveLocation());
        PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
        PlayerInfo.settings.audio.defaultSnapshot = new UnityEngine.Audio.AudioMixerSnapshot();
        w.player = new GameObject("Player").AddComponent<FloatingPlayer>();
        // A kinematic Rigidbody is not moved by gravity, so only the positions the facts assign
        // move the player, and it gives the child trigger collider a body for Unity to report
        // trigger contacts.
        w.player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var trigger = new GameObject("Player Trigger");
        trigger.transform.SetParent(w.player.transform);
        trigger.AddComponent<SphereCollider>().isTrigger = true;
        trigger.AddComponent<PlayerTrigger>();
        var camera = new GameObject("Camera");
        camera.transform.position = new Vector3(0, 1, -5);
        var controller = camera.AddComponent<PlayerCameraController>();
        // A disabled MonoBehaviour gets no Update calls, so the controller does not run its
        // per-frame logic.
        controller.enabled = false;
        // PlayerInfo gets exactly one players entry, which links this player to its camera and
        // controller.
        EngineHost.Set(new GameObject("Player Info").AddComponent<PlayerInfo>(), "players",
            new[] { new PlayerInfo.Data { player = w.player, camera = camera.AddComponent<Camera>(), cameraController = controller } });

        // The action names must match the ones the facts send by name: Submit and Down on the Menu
        // map.
        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        actions.AddActionMap("Default").AddAction("Jump");
        var menu = actions.AddActionMap("Menu");
        menu.AddAction("Submit");
        menu.AddAction("Down");
        var inputObject = new GameObject("Input");
        w.input = inputObject.AddComponent<PlayerInput>();
        w.input.actions = actions;
        inputObject.AddComponent<PlayerController>();
        inputObject.AddComponent<AudioSource>();
        inputObject.AddComponent<MenuUpdater>();

        var box = new GameObject("Dialog Box");
        box.AddComponent<CanvasGroup>();
        var fader = box.AddComponent<CanvasGroupFader>();
        fader.duration = 0.25f;
        var nameBox = new GameObject("Name Box");
        nameBox.transform.SetParent(box.transform);
        w.name = NewText("Name", nameBox.transform);
        w.text = NewText("Text", box.transform);
        var answerObject = new GameObject("Answers");
        // The answer menu starts inactive; the choice fact expects it to become active when the
        // answers are offered and inactive again once one is confirmed.
        answerObject.SetActive(false);
        w.answers = answerObject.AddComponent<AnswerSelectionMenu>();
        // Two fields match the two answers of the choice dialog; each holds a child text that the
        // choice fact reads with GetComponentInChildren.
        var fields = new Image[2];
        for (int i = 0; i < fields.Length; i++)
        {
            // The answer fields stand outside the (inactive) menu object, where Activate finds their texts.
            fields[i] = new GameObject("Answer " + i).AddComponent<Image>();
            fields[i].transform.SetParent(box.transform);
            NewText("Answer Text", fields[i].transform);
        }
        EngineHost.Set(w.answers, "buttonFields", fields);
        w.manager = box.AddComponent<DialogManager>();
        EngineHost.Set(w.manager, "nameText", w.name);
        EngineHost.Set(w.manager, "text", w.text);
        EngineHost.Set(w.manager, "button", new GameObject("Button").AddComponent<CanvasGroup>());
        EngineHost.Set(w.manager, "fader", fader);
        EngineHost.Set(w.manager, "answerSelectionMenu", w.answers);
        // Shown drops the untyped rest of a line, so a short letter time lets whole lines be typed
        // within the frames each fact steps.
        EngineHost.Set(w.manager, "letterTime", 0.01f);
        EngineHost.Set(w.manager, "musicSource", box.AddComponent<AudioSource>());
        EngineHost.Set(w.manager, "buttonSource", box.AddComponent<AudioSource>());
        w.manager.speakSource = box.AddComponent<AudioSource>();
        // An empty voice set means no character is voiced.
        w.manager.voicedCharacters = new DialogVoiceSet[0];
        return w;
    }

    /// <summary>
    /// Creates a bare TextMeshProUGUI object under parent and returns it to the caller, which keeps
    /// it where a reference is needed.
    /// </summary>
    private static TextMeshProUGUI NewText(string name, Transform parent)
    {
        var text = new GameObject(name).AddComponent<TextMeshProUGUI>();
        text.transform.SetParent(parent);
        return text;
    }

    // A dialog as the inspector makes it: its file, the named events the file calls, and (for a choice) its answers' events;
    // it hides neither player nor inventory (that needs a Compass and an Inventory in the world).
    internal static ParsingDialogData NewDialog(string path, NamedEvent[] namedEvents, params UltEvent[] answerEvents)
    {
        // choiceEvents holds a single ChoiceEvents carrying every answerEvent, so
        // choiceEvents[0].events[i] belongs to answer i; the remaining lists are empty arrays
        // rather than null.
        return new ParsingDialogData
        {
            path = path,
            data = new DialogData
            {
                namedEvents = namedEvents,
                characterRenderers = new CharacterRenderer[0],
                cameras = new Transform[0],
                events = new UltEvent[0],
                startEvent = new UltEvent(),
                finishEvent = new UltEvent(),
                choiceEvents = new[] { new ChoiceEvents { events = answerEvents } },
                nameMappings = new NameMapping[0],
                music = new DialogMusic(),
                hidePlayer = ActionTiming.Off,
                hideInventory = ActionTiming.Off
            }
        };
    }

    /// <summary>
    /// The NPC stands at (10, 0, 0) with a trigger box; the player starts at the origin and only
    /// enters it when moved onto that point. The dialogs keep their order, which StartDialogIndex
    /// and the selector index into.
    /// </summary>
    private static MultiDialog NewNpc(string name, params ParsingDialogData[] dialogs)
    {
        var npc = new GameObject(name);
        npc.transform.position = new Vector3(10, 0, 0);
        npc.AddComponent<BoxCollider>().isTrigger = true;
        var multiDialog = npc.AddComponent<MultiDialog>();
        EngineHost.Set(multiDialog, "dialogs", dialogs);
        return multiDialog;
    }

    // The text the box shows: the letters not yet typed stand behind an invisible colour tag.
    private static string Shown(TextMeshProUGUI text) => text.text.Split("<color=#0000>")[0].TrimEnd();

    /// <summary>
    /// Presses and releases Submit and then steps three frames so the press is handled; callers
    /// step further before reading the box.
    /// </summary>
    private static void Submit(World w)
    {
        w.input.Send("Submit", true);
        w.input.Send("Submit", false);
        EngineHost.Step(3);
    }

    [Fact]
    public void DialogTriggerPlaysItsDialogLineByLineWhileThePlayerIsBlocked()
    {
        EngineHost.Reset();
        World w = null;
        MultiDialog npc = null;
        var wave = new NamedEvent { name = "Wave", dialogEvent = new UltEvent() };
        var dialog = NewDialog("Village/OddoGreeting", new[] { wave });
        // Because autoNext is set on the greeting, the second meeting plays the quest dialog
        // instead of the greeting again.
        dialog.autoNext = true;
        EngineHost.Build(() =>
        {
            w = NewWorld();
            npc = NewNpc("Oddo", dialog, NewDialog("Village/OddoQuest", new NamedEvent[0]));
            npc.gameObject.AddComponent<DialogTrigger>().autoPlay = true;
        });
        // The counters are attached after Build and before any Step, so they count every call made
        // during the scenario.
        var waved = TestScene.CountCalls(npc.gameObject, wave.dialogEvent);
        var finished = TestScene.CountCalls(w.player.gameObject, dialog.data.finishEvent);
        // The player is still at the origin, outside the NPC's trigger, so autoPlay has started
        // nothing yet.
        EngineHost.Step(5);
        Assert.False(PlayerInfo.blocked);

        // The player walks into the NPC's trigger: the dialog starts and the first line shows with its speaker's name.
        w.player.transform.position = new Vector3(10, 0, 0);
        EngineHost.Step(120);
        Assert.True(PlayerInfo.blocked);
        Assert.Equal("Old Oddo", w.name.text);
        Assert.Equal("Hello, traveller!\nWelcome to our village.", Shown(w.text));
        // Wave fires once with the first line; the check after the dialog ends shows it did not
        // fire again.
        Assert.Equal(1, waved.calls);

        // The menu input goes on to the next line, by another speaker.
        Submit(w);
        EngineHost.Step(60);
        Assert.Equal("Ruffy", w.name.text);
        Assert.Equal("Hello! I am Ruffy.", Shown(w.text));
        Assert.Equal(0, finished.calls);

        Submit(w);
        EngineHost.Step(60);
        // The finish event fires only after the last line is submitted, and the player is
        // unblocked at that point.
        Assert.Equal(1, finished.calls);
        Assert.False(PlayerInfo.blocked);
        Assert.Equal(1, waved.calls);

        // Met again, the NPC goes on with its next dialog (the greeting was autoNext).
        w.player.transform.position = Vector3.zero;
        EngineHost.Step(5);
        w.player.transform.position = new Vector3(10, 0, 0);
        EngineHost.Step(120);
        Assert.True(PlayerInfo.blocked);
        // StartsWith is used because the quest line goes on past this sentence.
        Assert.StartsWith("The essences of the old mill are lost.", Shown(w.text));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AChoiceRunsTheChosenAnswersEventsAndGoesOnAtItsLine()
    {
        EngineHost.Reset();
        World w = null;
        MultiDialog npc = null;
        var quest = new NamedEvent { name = "Quest", dialogEvent = new UltEvent() };
        // Two answer events give the single choice its two answers, in order.
        var dialog = NewDialog("Village/OddoQuest", new[] { quest }, new UltEvent(), new UltEvent());
        EngineHost.Build(() =>
        {
            w = NewWorld();
            npc = NewNpc("Oddo", dialog);
        });
        var yes = TestScene.CountCalls(npc.gameObject, dialog.data.choiceEvents[0].events[0]);
        var no = TestScene.CountCalls(w.player.gameObject, dialog.data.choiceEvents[0].events[1]);
        var questGiven = TestScene.CountCalls(w.manager.gameObject, quest.dialogEvent);
        EngineHost.Step(5);
        // StartDialogIndex starts dialog 0 directly, without the trigger; one Submit after the
        // first line brings up the answers.
        npc.StartDialogIndex(0);
        EngineHost.Step(150);
        Submit(w);

        // The answers are offered; moving down and confirming takes "Not now.".
        Assert.True(w.answers.gameObject.activeSelf);
        var fields = TestScene.Field<Image[]>(w.answers, "buttonFields");
        Assert.Equal(new[] { "Yes, gladly!", "Not now." }, System.Array.ConvertAll(fields, f => f.GetComponentInChildren<TextMeshProUGUI>().text));
        // Down moves the selection from the first answer to the second, so the next Submit
        // confirms "Not now.".
        w.input.Send("Down", true);
        w.input.Send("Down", false);
        Submit(w);
        EngineHost.Step(60);
        Assert.False(w.answers.gameObject.activeSelf);
        // Only the second answer's event ran: yes 0, no 1.
        Assert.Equal((0, 1), (yes.calls, no.calls));
        Assert.Equal("Maybe another time, then.", Shown(w.text));

        Submit(w);
        EngineHost.Step(60);
        // On this branch the Quest named event never fires, even though the dialog declares it.
        Assert.Equal(0, questGiven.calls);
        Assert.False(PlayerInfo.blocked);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SpeechBubblesCycleNearThePlayerAndHideAwayFromIt()
    {
        EngineHost.Reset();
        World w = null;
        SpeechManager manager = null;
        Speech speech = null;
        EngineHost.Build(() =>
        {
            w = NewWorld();
            var bubble = EngineHost.CreatePrefab("Bubble").AddComponent<TextMeshProUGUI>();
            manager = new GameObject("Speeches").AddComponent<SpeechManager>();
            EngineHost.Set(manager, "bubblePrefab", bubble);
            var npc = new GameObject("Oddo");
            // At (3, 0, 0) the speaker is close to the player at the origin; moving the player to
            // (-10, 0, 0) puts them 13 units apart.
            npc.transform.position = new Vector3(3, 0, 0);
            speech = npc.AddComponent<Speech>();
            EngineHost.Set(speech, "textFile", "Village");
            var cycler = npc.AddComponent<SpeechCycler>();
            EngineHost.Set(cycler, "speech", speech);
            // With repeat on and two one-second lines, the bubble shows Hello, then Mill, then
            // Hello again, each change after a further 60 frames.
            EngineHost.Set(cycler, "repeat", true);
            EngineHost.Set(cycler, "lines", new[]
            {
                new SpeechCycler.LineInfo { textKey = "Hello", duration = 1f },
                new SpeechCycler.LineInfo { textKey = "Mill", duration = 1f }
            });
        });
        EngineHost.Step(10);
        // Returns null once no bubble text is left under the manager, which the hiding check
        // relies on.
        TextMeshProUGUI Bubble() => manager.GetComponentInChildren<TextMeshProUGUI>();
        Assert.True(speech.shown);
        Assert.Equal("Hello there!", Bubble().text);
        EngineHost.Step(60);
        Assert.Equal("Have you seen the old mill?", Bubble().text);
        EngineHost.Step(60);
        Assert.Equal("Hello there!", Bubble().text);

        w.player.transform.position = new Vector3(-10, 0, 0);
        EngineHost.Step(2);
        Assert.False(speech.shown);
        Assert.Null(Bubble());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AMissingDialogFileIsReportedAndStartsNothing()
    {
        EngineHost.Reset();
        World w = null;
        MultiDialog npc = null;
        // Console.Error is redirected into a StringWriter to capture the report; the finally block
        // restores it even if Build or Step throws, so later facts write to the real stream again.
        var errors = new StringWriter();
        var console = System.Console.Error;
        System.Console.SetError(errors);
        try
        {
            EngineHost.Build(() =>
            {
                w = NewWorld();
                npc = NewNpc("Nobody", NewDialog("Village/Nobody", new NamedEvent[0]));
            });
            EngineHost.Step(5);
            npc.StartDialog();
            EngineHost.Step(30);
        }
        finally
        {
            System.Console.SetError(console);
        }
        // The report names the missing path in single quotes.
        Assert.Contains("'Village/Nobody'", errors.ToString());
        Assert.False(PlayerInfo.blocked);
        // No line was ever written to the box, so its text stays null or empty.
        Assert.True(string.IsNullOrEmpty(w.text.text));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SpecialLinesGiveTheEntriesTheirEventsAnswersOffsetsAndContinueType()
    {
        // The argument "Test" and default speaker "Lux" are passed as they stand. The 13 lines
        // yield 3 entries: [Pause 1] sets the first entry's start delay to 1, [Event Paid] adds to
        // its end events, [Continue manual] sets its continue type, and "\Note: a colon" and "\"
        // add text lines instead of starting a new speaker.
        var entries = DialogManager.ParseDialog(new[]
        {
            "[Pause 1]", "Lux: Pay {0} coins?", "\\Note: a colon", "\\", "[Event Paid]", "[Continue manual]",
            "> 1: Yes.", "> 2 1: Only with coins.", "", "Lux: Thanks.", "> 2", "", "Lux: Bye."
        }, "Test", "Lux");
        Assert.Equal(3, entries.Length);
        Assert.Equal("Pay {0} coins?\nNote: a colon\n\n", entries[0].text);
        Assert.Equal(1f, entries[0].eventStart.delay);
        Assert.Equal(new[] { "Paid" }, entries[0].eventEnd.eventNames);
        Assert.Equal(DialogContinueType.Manual, entries[0].continueType);
        // "> 2 1: ..." carries a second number, which becomes the answer's third value of 1; "> 1:
        // ..." gives 0.
        Assert.Equal(new[] { new ChoiceEntry(1, "Yes.", 0), new ChoiceEntry(2, "Only with coins.", 1) }, entries[0].choices);
        Assert.Equal((2, 1), (entries[1].offset, entries[1].choiceIndex));
        // The manual continue type stays with the entry it was set on; the last entry falls back
        // to Default.
        Assert.Equal(DialogContinueType.Default, entries[2].continueType);
    }

    [Fact]
    public void ContextDialogueAndStartDialogSelectorStartTheDialogTheirRulesChoose()
    {
        EngineHost.Reset();
        World w = null;
        ContextDialogue context = null;
        MultiDialog selected = null;
        StartDialogSelector selector = null;
        EngineHost.Build(() =>
        {
            w = NewWorld();
            context = NewNpc("Oddo", NewDialog("Village/OddoAreas", new NamedEvent[0])).gameObject.AddComponent<ContextDialogue>();
            // Context 7 is the one whose activated indices the line counts; progress is set to 3
            // before any call.
            EngineHost.Set(context, "context", 7u);
            EngineHost.Set(context, "progress", 3);
            // Four dialogs, at indices 0 to 3; the selector is expected to choose index 1
            // (greeting) or 3 (quest).
            selected = NewNpc("Ruffy", NewDialog("Village/OddoAreas", new NamedEvent[0]), NewDialog("Village/OddoGreeting", new NamedEvent[0]),
                NewDialog("Village/OddoAreas", new NamedEvent[0]), NewDialog("Village/OddoQuest", new NamedEvent[0]));
            selector = selected.gameObject.AddComponent<StartDialogSelector>();
            EngineHost.Set(selector, "dialog", selected);
        });
        var activated = TestScene.CountCalls(context.gameObject, TestScene.Field<UltEvent>(context, "activateEvent"));
        EngineHost.Step(5);

        // ContextDialogue starts only at its progress, filling in how many of its context's indices are activated.
        context.StartDialogIf(1);
        EngineHost.Step(60);
        Assert.False(PlayerInfo.blocked);
        Assert.Equal(0, activated.calls);
        context.IncreaseProgress();
        // Two indices, 0 and 4, are added under context 7; this gives the 2 in the expected line.
        Savegame.self.activated.Add(7, 0);
        Savegame.self.activated.Add(7, 4);
        context.StartDialogIf(1);
        EngineHost.Step(60);
        Assert.True(PlayerInfo.blocked);
        Assert.Equal(1, activated.calls);
        Assert.Equal("2 of my hideouts are still hidden.", Shown(w.text));
        Submit(w);
        EngineHost.Step(60);
        Assert.False(PlayerInfo.blocked);

        // StartDialogSelector: the town stars (0-5) alone choose dialog 1; with the level stars (6-11) too, dialog 3.
        for (uint i = 0; i < 6; i++) Savegame.self.activated.Add(StartDialogSelector.context, i);
        selector.Refresh();
        selected.StartDialog();
        EngineHost.Step(120);
        Assert.Equal("Hello, traveller!\nWelcome to our village.", Shown(w.text));
        // The greeting has two lines, so ending it takes two Submits.
        Submit(w);
        EngineHost.Step(60);
        Submit(w);
        EngineHost.Step(60);
        Assert.False(PlayerInfo.blocked);
        // Adding indices 6 to 11 makes twelve in all, so the next Refresh chooses the quest
        // dialog.
        for (uint i = 6; i < 12; i++) Savegame.self.activated.Add(StartDialogSelector.context, i);
        selector.Refresh();
        selected.StartDialog();
        EngineHost.Step(150);
        Assert.StartsWith("The essences of the old mill are lost.", Shown(w.text));
        Assert.Empty(EngineHost.Exceptions);
    }
}
