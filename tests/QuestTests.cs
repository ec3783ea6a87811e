using TMPro;
using UltEvents;
using UnityEngine;
using Xunit;

// Oddo advances his quest as the player comes to talk to him; FishFarmQuest's fish guards its pond
// (it has no quest progress of its own: a scene's events call its Flying).
public class QuestTests
{
    // The dialog world of DialogTests and the questlog slot of MenuMusicTests.

    static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    static void Dialog(Oddo oddo, string field, string file)
    {
        var dialog = UI<MultiDialog>(field, oddo.transform);
        var events = new[] { new NamedEvent { name = "Wave", dialogEvent = new UltEvent() } };
        EngineHost.Set(dialog, "dialogs", new[] { DialogTests.NewDialog("Village/" + file, events) });
        EngineHost.Set(oddo, field, dialog);
    }

    [Fact]
    public void OddoStartsHisQuestWhenMetCountsTheHiddenAreasAndEndsItOnceTheyAreFound()
    {
        EngineHost.Reset();
        DialogTests.World w = null;
        Questlog questlog = null;
        QuestlogSlot slot = null;
        Oddo oddo = null;
        EngineHost.Build(() =>
        {
            w = DialogTests.NewWorld();
            Savegame.self.activated.Add(HideableArea.Type.Hidden, 0);
            Savegame.self.activated.Add(HideableArea.Type.Hidden, 3);
            var canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            var page = new GameObject("Questlog");
            page.SetActive(false);
            page.transform.SetParent(canvas);
            questlog = page.AddComponent<Questlog>();
            EngineHost.Set(questlog, "isMainMenu", true);
            EngineHost.Set(questlog, "parent", UI<RectTransform>("Slots", page.transform));
            EngineHost.Set(questlog, "mainquestSlot", MenuMusicTests.Slot("Main Quest", page.transform));
            EngineHost.Set(questlog, "slots", new[] { slot = MenuMusicTests.Slot("Slot", page.transform) });
            EngineHost.Set(questlog, "quests", new[] { new Questlog.Quest { textFile = "Oddo", questIndex = (byte)QuestCase.Oddo, missions = new[] {
                new Questlog.Mission { context = HideableArea.Type.Hidden, count = 6 }, new Questlog.Mission() } } });
            var updater = UI<QuestlogUpdater>("Quest News", canvas);
            EngineHost.Set(updater, "questlog", questlog);
            EngineHost.Set(updater, "animator", UI<Animator>("Scroll", updater.transform));
            EngineHost.Set(updater, "text", UI<TextMeshProUGUI>("News", updater.transform));
            EngineHost.Set(updater, "textFader", UI<CanvasGroup>("News Fader", updater.transform).gameObject.AddComponent<CanvasGroupFader>());

            oddo = new GameObject("Oddo").AddComponent<Oddo>();
            oddo.transform.position = new Vector3(10, 0, 0);
            oddo.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            oddo.autoPlay = true;
            Dialog(oddo, "greeting", "OddoGreeting");
            Dialog(oddo, "areas", "OddoAreas");
            Dialog(oddo, "finishedFirst", "OddoQuest");
            Dialog(oddo, "finished", "OddoGreeting");
        });
        var player = w.player;
        var text = w.text;
        var progress = Savegame.self.progress;
        string Talk(int lines)
        {
            player.transform.position = new Vector3(10, 0, 0);
            EngineHost.Step(120);
            var shown = text.text.Split("<color=#0000>")[0].TrimEnd();
            for (var i = 0; i < lines; i++)
            {
                var input = w.input;
                input.Send("Submit", true);
                input.Send("Submit", false);
                EngineHost.Step(60);
            }
            player.transform.position = Vector3.zero;
            EngineHost.Step(5);
            return shown;
        }
        string Shown(string field)
        {
            questlog.SetActive(true);
            var shown = TestScene.Field<TextMeshProUGUI>(slot, field).text;
            questlog.CloseAll();
            return shown;
        }
        EngineHost.Step(5);
        Assert.Equal(0, progress[(int)QuestCase.Oddo]);
        Assert.Equal("???", Shown("missionTitle"));

        Assert.Equal("Hello, traveller!\nWelcome to our village.", Talk(2)); // met: the quest starts
        Assert.Equal(1, progress[(int)QuestCase.Oddo]);
        Assert.Equal("Find Oddo's hidden areas", Shown("missionTitle"));
        Assert.Equal("2 / 6", TestScene.Field<TextMeshProUGUI>(TestScene.Field<object>(slot, "mainCollectible"), "progress").text);
        Assert.Equal("4 of my hideouts are still hidden.", Talk(1)); // met again: he counts the areas left, the quest waits
        Assert.Equal(1, progress[(int)QuestCase.Oddo]);

        var found = ScriptableObject.CreateInstance<QuestState>(); // as the scene's event once all areas are found
        found.quest = (byte)QuestCase.Oddo;
        found.progress = 2;
        found.SetProgress();
        Assert.Equal("Tell Oddo about his hideouts", Shown("missionTitle"));
        Assert.StartsWith("The essences of the old mill are lost.", Talk(0)); // told: the quest ends
        Assert.Equal(3, progress[(int)QuestCase.Oddo]);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FishFarmFishAttacksThePlayerInItsPondAfterASecondSwimsBackAndFliesUpWhenTold()
    {
        EngineHost.Reset();
        DialogTests.World w = null;
        FishFarmQuest pond = null;
        Transform fish = null;
        var material = new Material(Shader.Find("Riverside/Sprite"));
        var swim = ScriptableObject.CreateInstance<FlipSpritesAnimationSet>();
        foreach (var side in new[] { "front", "sideFront", "side", "sideBack", "back" })
            EngineHost.Set(swim, side, material);
        EngineHost.Build(() =>
        {
            w = DialogTests.NewWorld();
            pond = new GameObject("Pond").AddComponent<FishFarmQuest>();
            pond.transform.position = new Vector3(20, 0, 0);
            pond.transform.localScale = Vector3.one * 10;
            pond.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            fish = new GameObject("Fish").AddComponent<MeshRenderer>().transform;
            fish.position = new Vector3(20, -1, 0);
            EngineHost.Set(pond, "fish", fish.gameObject.AddComponent<FlipSprites>());
            EngineHost.Set(pond, "animationSet", swim);
            foreach (var animation in new[] { "attack", "scan", "apply" })
                EngineHost.Set(pond, "animations." + animation, new AnimationSettings { material = material, range = new IntRange { start = 0, count = 4 } });
        });
        var player = w.player.transform;
        EngineHost.Step(5);
        player.position = new Vector3(22, -1, 0);
        EngineHost.Step(55);
        Assert.Equal(new Vector3(20, -1, 0), fish.position); // it waits a second
        EngineHost.Step(15);
        Assert.InRange(fish.position.x, 20.5f, 21.9f);
        player.position = Vector3.zero;
        EngineHost.Step(60);
        Assert.Equal(new Vector3(20, -1, 0), fish.position);

        pond.Flying(2, swim);
        EngineHost.Step(90);
        Assert.InRange(fish.position.y, 0.99f, 1.01f);
        Assert.Empty(EngineHost.Exceptions);
    }
}
