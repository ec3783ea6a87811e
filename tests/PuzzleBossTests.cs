/*
 * Runs puzzle, enemy and creature components inside a simulated engine and checks them against
 * their expected behaviour. Every test follows the same order. It calls EngineHost.Reset, builds
 * its objects inside EngineHost.Build, hooks call counters onto UltEvents, advances frames with
 * EngineHost.Step, asserts on state and event counts, and finally checks that
 * EngineHost.Exceptions stayed empty. Static helpers build the shared pieces: essence kinds,
 * essence objects that can change kind, kinematic 2D walkers, a hero known to PlayerInfo,
 * animators with timed states, and a health fader. Private fields are written by name through
 * EngineHost.Set and read back through TestScene.Field. A component field that is renamed
 * therefore needs its matching string changed here as well.
 */
using UltEvents;
using UnityEngine;
using Xunit;

public class PuzzleBossTests
{
    /// <summary>
    /// The tests compare kinds by reference with Assert.Same, so keep the returned instance and
    /// reuse it instead of calling Kind again with the same name.
    /// </summary>
    static Essence Kind(string name) => EngineHost.CreatePrefab(name).AddComponent<Essence>();

    // An essence object that takes the given kinds, starting with the first.
    static EssenceObject Changeable(string name, params Essence[] kinds)
    {
        // The renderer gets a real Standard material, so the object can show a material from its
        // changes.
        var go = new GameObject(name);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        var obj = go.AddComponent<EssenceObject>();
        // The first kind given becomes defaultEssence, so the object starts as kinds[0]; calling
        // with no kinds throws on this index.
        EngineHost.Set(obj, "defaultEssence", kinds[0]);
        // The changes live on a separate holder object, one EssenceChange per kind in the given
        // order, each with a single fresh material.
        obj.changes = new GameObject(name + " changes");
        foreach (var kind in kinds)
        {
            var change = obj.changes.AddComponent<EssenceChange>();
            change.kind = kind;
            change.materials = new[] { new Material(Shader.Find("Standard")) };
        }
        return obj;
    }

    static Counter Listen(string name, Message message)
    {
        // The receiver is bound to the given Message by name, and the returned counter counts its
        // "reaction" event. The tests read that count as the number of times the message reached
        // the receiver.
        var receiver = new GameObject(name).AddComponent<EventMessageReceiver>();
        EngineHost.Set(receiver, "message", message);
        return TestScene.CountCalls(receiver.gameObject, TestScene.Field<UltEvent>(receiver, "reaction"));
    }

    static Player2D Walker(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        // The box collider and the kinematic body let the figure touch triggers while only the
        // test moves it, through its transform.
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        var looks = ScriptableObject.CreateInstance<Player2DMaterials>();
        // The chained assignment hands one material, made with a null shader, to the renderer and
        // to all three looks, so a change of look never changes what the renderer holds.
        looks.idle = looks.run = looks.jump = go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        var walker = go.AddComponent<Player2D>();
        // The renderer and the materials asset are private fields, set by name; the component
        // reads both.
        EngineHost.Set(walker, "renderer", go.GetComponent<MeshRenderer>());
        EngineHost.Set(walker, "materials", looks);
        return walker;
    }

    // The main player, a figure on the ground, as PlayerInfo knows it; the camera looks along +z.
    // No savegame: PlayerInfo then leaves the scene's textures and scenes as they are.
    static Player2D Hero(Vector3 position)
    {
        // Savegame.self is static and shared by all tests, so it is cleared before every hero is
        // built.
        Savegame.self = null;
        PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
        var ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>();
        // The ground is a 100 x 1 x 10 box centred at y -0.5, so its top lies at y 0 from x -50 to
        // 50 and from z -5 to 5. Figures placed at y 0.45 start just above it.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.transform.localScale = new Vector3(100, 1, 10);
        var hero = Walker("Hero", position);
        // The MainCamera tag is what lets Camera.main find this camera, which the wheel test uses
        // to check that the view switches back.
        var cam = new GameObject("Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 2, -20);
        // PlayerInfo gets exactly one entry, which pairs the hero with this camera and a camera
        // controller. The Walker-built stranger and quadropus are never listed, which is how the
        // wall test tells them apart from the player.
        EngineHost.Set(new GameObject("PlayerInfo").AddComponent<PlayerInfo>(), "players",
            new[] { new PlayerInfo.Data { player = hero, camera = cam.AddComponent<Camera>(), cameraController = cam.AddComponent<PlayerCameraController>() } });
        return hero;
    }

    // An animator whose states last the given seconds.
    static Animator Moves(GameObject go, params (string state, float length)[] states)
    {
        // Each state gets one clip whose length is the given number of seconds. The state names
        // have to match what the component under test plays, otherwise that state lasts no given
        // time.
        var moves = new RuntimeAnimatorController();
        foreach (var (state, length) in states)
            moves.AddState(state, new AnimationClip { length = length });
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = moves;
        return animator;
    }

    /// <summary>
    /// The CanvasGroup is added before the CanvasGroupFader on the same object, and the helper
    /// returns the fader.
    /// </summary>
    static CanvasGroupFader Fader() => new GameObject("Health").AddComponent<CanvasGroup>().gameObject.AddComponent<CanvasGroupFader>();

    /// <summary>
    /// Steps one frame at a time until the condition holds, and returns how many steps that took.
    /// The condition is checked before each step, so a condition that is already true returns 0.
    /// After 1500 steps, which is 25 seconds at the sixty steps per second the timing asserts
    /// assume, it gives up and returns 1500 without failing. Callers that need the condition to
    /// hold must therefore bound the returned count or assert afterwards.
    /// </summary>
    static int Until(System.Func<bool> done)
    {
        int n = 0;
        for (; n < 1500 && !done(); n++)
            EngineHost.Step(1);
        return n;
    }

    /// <summary>
    /// The changer drives screen 0 through the programme A, B, C. The word controller watches both
    /// screens and raises a trigger word's message when the screens spell it in order. The swapper
    /// shows one letter prefab at a time and lowers the old letter before the new one appears.
    /// </summary>
    [Fact]
    public void LetterProgramsCycleTheScreenAndTheTriggerWordFires()
    {
        EngineHost.Reset();
        var a = Kind("A"); var b = Kind("B"); var c = Kind("C");
        LetterProgramChanger changer = null;
        var displays = new LetterDisplay[3];
        var screens = new EssenceObject[2];
        LetterSwapper swapper = null;
        // This material is compared by reference at the display check, so each display gets this
        // very instance as its selected material.
        Material chosen = new Material((Shader)null);
        // The trigger word is B then C with its own Message, so it matches only when screen 0
        // shows B and screen 1 shows C.
        var word = ScriptableObject.CreateInstance<TriggerWordVarialbe>();
        word.essences = new[] { b, c };
        word.gameEvent = ScriptableObject.CreateInstance<Message>();
        var correct = ScriptableObject.CreateInstance<Message>();
        Counter wordSent = null, correctSent = null;
        EngineHost.Build(() =>
        {
            // Both screens accept A, B and C and start as A, but only screen 0 is handed to the
            // changer.
            for (int i = 0; i < 2; i++)
                screens[i] = Changeable("Screen" + i, a, b, c);
            changer = new GameObject("Changer").AddComponent<LetterProgramChanger>();
            changer.essenceScript = screens[0];
            // Next and previous step through this array and wrap at both ends. The two calls to
            // PreviousProgram further down go from B to A and then round to C.
            changer.Programme = new[] { a, b, c };
            // The switch delay of 0.5 s is why the screen still shows B after 20 steps and shows C
            // after 40: a third of a second is too early, two thirds is past the delay.
            EngineHost.Set(changer, "switchDelay", 0.5f);
            for (int i = 0; i < 3; i++)
            {
                var go = new GameObject("Letter" + i);
                go.AddComponent<SpriteRenderer>();
                displays[i] = go.AddComponent<LetterDisplay>();
                EngineHost.Set(displays[i], "changer", changer);
                // The letter is cast from the loop index, so display i stands for programme entry
                // i, and only the display for the screen's current kind is lit.
                EngineHost.Set(displays[i], "letter", (LetterSwapper.Letter)i);
                EngineHost.Set(displays[i], "anim", go.AddComponent<Animator>());
                EngineHost.Set(displays[i], "selectedMaterial", chosen);
            }
            EngineHost.Set(changer, "letterDisplays", displays);

            var words = new GameObject("Words").AddComponent<TriggerWordController>();
            EngineHost.Set(words, "tvScreens", screens);
            EngineHost.Set(words, "triggerWords", new[] { word });
            EngineHost.Set(words, "onCorrectInput", correct);
            // The default word B, B is set at start, which puts screen 0 on B. That differs from
            // the trigger word B, C, so no trigger message is sent at start.
            var start = ScriptableObject.CreateInstance<WordVariable>();
            start.essences = new[] { b, b };
            EngineHost.Set(words, "defaultWord", start);
            // The listeners are built inside Build because the messages they count exist only
            // here.
            wordSent = Listen("OnWord", word.gameEvent);
            correctSent = Listen("OnCorrect", correct);

            swapper = new GameObject("Swapper").AddComponent<LetterSwapper>();
            var letters = new GameObject[3];
            for (int i = 0; i < 3; i++)
                letters[i] = EngineHost.CreatePrefab("Letter" + (char)('A' + i));
            EngineHost.Set(swapper, "letterPrefabs", letters);
            EngineHost.Set(swapper, "anim", swapper.gameObject.AddComponent<Animator>());
            // The out animation lasts one second. That is why the new letter is still missing
            // after 30 steps and has taken the old letter's place after 70.
            EngineHost.Set(swapper, "outAnim", new AnimationClip { length = 1 });
            var spawn = new GameObject("Spawn").transform;
            spawn.SetParent(swapper.transform, false);
            EngineHost.Set(swapper, "spawn", spawn);
        });
        // A display counts as lit when its own animator's isSelected flag is set.
        bool Selected(int i) => displays[i].GetComponent<Animator>().GetBool("isSelected");

        EngineHost.Step(120);                        // the default word set screen 0 to B: its letter is lit
        Assert.Same(b, screens[0].currentEssence);
        // Only the display for B, index 1, is lit, and it wears the chosen material.
        Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(new[] { 0, 1, 2 }, Selected));
        Assert.Same(chosen, displays[1].GetComponent<SpriteRenderer>().sharedMaterial);
        Assert.Equal(0, wordSent.calls);

        changer.NextProgram();                       // B -> C after the switch delay; B, C is the trigger word
        // Twenty steps are a third of a second, less than the switch delay, so the screen still
        // shows B.
        EngineHost.Step(20);
        Assert.Same(b, screens[0].currentEssence);
        Assert.Equal(0, wordSent.calls);
        EngineHost.Step(20);
        Assert.Same(c, screens[0].currentEssence);
        // The lit display follows the screen's kind, here C at index 2.
        Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(new[] { 0, 1, 2 }, Selected));
        Assert.Equal(0, wordSent.calls);             // the word is screen 0 = B, screen 1 = C
        // The 120-step waits between calls let each switch finish before the next one starts.
        EngineHost.Step(120);
        changer.PreviousProgram();
        EngineHost.Step(40);
        Assert.Same(b, screens[0].currentEssence);
        // Screen 1 is changed directly, without the changer. Its change alone completes B, C, so
        // the word check runs on a change of either screen.
        screens[1].TryChangeEssence(c);
        // The same change raises both the word's own message and the shared correct-input message,
        // once each.
        Assert.Equal(1, wordSent.calls);
        Assert.Equal(1, correctSent.calls);
        EngineHost.Step(120);
        changer.PreviousProgram();
        // Both calls are made in the same frame, and after one delay the screen shows the result
        // of both.
        changer.PreviousProgram();                   // B -> A -> C (wrapping round)
        EngineHost.Step(40);
        Assert.Same(c, screens[0].currentEssence);

        swapper.SwapLetter(LetterSwapper.Letter.B);  // no letter yet: it stands at once
        // The first letter, with nothing to replace, is instantiated as a child of the swapper at
        // once.
        Assert.Single(swapper.GetComponentsInChildren<Transform>(), t => t.name == "LetterB(Clone)");
        swapper.SwapLetter(LetterSwapper.Letter.C);  // the old one goes down first
        Assert.True(swapper.GetComponent<Animator>().GetBool("IsDown"));
        // Half a second into the one-second out animation, the new letter has not appeared yet.
        EngineHost.Step(30);
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "LetterC(Clone)");
        EngineHost.Step(40);
        // After the animation the old letter is gone, the new one stands, and IsDown is cleared
        // again.
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "LetterB(Clone)");
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "LetterC(Clone)");
        Assert.False(swapper.GetComponent<Animator>().GetBool("IsDown"));
        // Any exception recorded while stepping would fail the test here, even when every earlier
        // assert passed.
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Two rope stations share one puzzle. Each rope's applyEvent calls its station's
    /// CheckRopeObject. The asserts expect medium to be right for both stations, heavy to fail a
    /// station until a reset, and a station solved before the one with the lower index to be
    /// undone.
    /// </summary>
    [Fact]
    public void RopeStationsAreSolvedOnlyInOrderAndATooHeavyRopeWaitsForAReset()
    {
        EngineHost.Reset();
        var light = Kind("Light"); var medium = Kind("Medium"); var heavy = Kind("Heavy");
        Ropepuzzle puzzle = null;
        var stations = new RopeStation[2];
        var ropes = new EssenceObject[2];
        EngineHost.Build(() =>
        {
            puzzle = new GameObject("Ropes").AddComponent<Ropepuzzle>();
            for (int i = 0; i < 2; i++)
            {
                // Both ropes start as light, the first kind given.
                ropes[i] = Changeable("Rope" + i, light, medium, heavy);
                var rope = new GameObject("RopeAnim" + i).AddComponent<Animator>();
                rope.gameObject.AddComponent<AnimationEvent>();
                stations[i] = new GameObject("Station" + i).AddComponent<RopeStation>();
                stations[i].ropeObject = ropes[i];
                stations[i].ropeAnimator = rope;
                EngineHost.Set(stations[i], "essences", new[] { light, medium, heavy });
                // The index is the station's place in the order. Station 1 is the second, so
                // solving it while station 0 is open counts as wrong order.
                EngineHost.Set(stations[i], "index", i);
                EngineHost.Set(stations[i], "puzzle", puzzle);
                // A persistent call, so every applied essence change on the rope runs the
                // station's check with no polling.
                ropes[i].applyEvent.AddPersistentCall(stations[i], "CheckRopeObject");
            }
            EngineHost.Set(puzzle, "ropeStations", stations);
        });
        // Counts calls of the named UltEvent on station i. The wrong-order and solve counters sit
        // on station 1, while too-heavy and reset sit on station 0.
        Counter Count(int i, string name) => TestScene.CountCalls(new GameObject(name), TestScene.Field<UltEvent>(stations[i], name));
        var wrong = Count(1, "onWrongOrder");
        var tooHeavy = Count(0, "onTooHeavy");
        var reset = Count(0, "onReset");
        var solved = Count(1, "onSolve");
        EngineHost.Step(90);                         // the check of the start is over

        ropes[1].TryChangeEssence(medium);           // the second rope before the first: it goes back
        EngineHost.Step(90);
        // The out-of-order rope first plays as solved, and only later is it undone.
        Assert.True(stations[1].ropeAnimator.GetBool("solved"));
        EngineHost.Step(180);
        Assert.Equal(1, wrong.calls);
        Assert.False(stations[1].solved);
        // Undoing wrong order also changes the rope back to its first kind, light.
        Assert.Same(light, ropes[1].currentEssence);
        Assert.False(stations[1].ropeAnimator.GetBool("solved"));

        ropes[0].TryChangeEssence(heavy);
        EngineHost.Step(90);
        Assert.Equal(1, tooHeavy.calls);
        // A too-heavy rope sets failed at once and raises onTooHeavy once.
        Assert.True(stations[0].failed);
        ropes[0].TryChangeEssence(medium);           // a failed station checks nothing more
        EngineHost.Step(300);
        Assert.False(stations[0].solved);
        // The reset is called through station 1 but clears station 0, which returns its rope to
        // light and drops the animator's tooMuch flag. The reset therefore reaches every station
        // of the puzzle.
        stations[1].ResetStations();
        Assert.Equal(1, reset.calls);
        Assert.False(stations[0].failed);
        Assert.Same(light, ropes[0].currentEssence);
        Assert.False(stations[0].ropeAnimator.GetBool("tooMuch"));

        EngineHost.Step(90);
        ropes[0].TryChangeEssence(medium);
        EngineHost.Step(240);
        // With station 0 on medium in order, it stays solved, but the puzzle waits for the last
        // station.
        Assert.True(stations[0].solved);
        Assert.False(puzzle.solved);
        ropes[1].TryChangeEssence(medium);
        EngineHost.Step(240);
        Assert.True(stations[1].solved);
        Assert.True(puzzle.solved);
        // Solving in order raises onSolve once and adds no wrong-order call.
        Assert.Equal(1, solved.calls);
        Assert.Equal(1, wrong.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Balls lighting both platforms solve the circle. Bales roll a path forward when attacked, and
    /// the Wikingerkreis completes when each path stands at its correct index.
    /// </summary>
    [Fact]
    public void VikingBallsLightTheirPlatformsAndTheWheelsCompleteTheCircle()
    {
        EngineHost.Reset();
        VikingCircle circle = null;
        var platforms = new VikingPlattform[2];
        GameObject ball = null;
        Wikingerkreis kreis = null;
        var paths = new RollPath[2];
        EventEntity bale = null;
        // An empty scene named Global is registered and loaded additively, then stepped once
        // before Build, so it is present when the components start.
        EngineHost.RegisterScene("Global", 9, () => { });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Global", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        EngineHost.Step(1);                          // where Enterables keep their holders
        EngineHost.Build(() =>
        {
            circle = new GameObject("Circle").AddComponent<VikingCircle>();
            for (int i = 0; i < 2; i++)
            {
                var go = new GameObject("Platform" + i);
                go.transform.SetParent(circle.transform, false);
                // The platforms sit at x 0 and x 10 as trigger boxes under the circle. Each has an
                // inactive effect and a stone wheel object that lighting turns on.
                go.transform.position = new Vector3(i * 10, 0, 0);
                go.AddComponent<BoxCollider>().isTrigger = true;
                platforms[i] = go.AddComponent<VikingPlattform>();
                var effect = new GameObject("Effect");
                effect.SetActive(false);
                EngineHost.Set(platforms[i], "particleEffect", effect);
                EngineHost.Set(platforms[i], "stoneWheel", new GameObject("Wheel").AddComponent<DelayedEvent>().gameObject);
            }
            // The ball is built as a kinematic walker, high above the platforms, with the
            // components that make it an enterable ball. The test moves it by teleporting it.
            ball = Walker("Ball", new Vector3(0, 10, 0)).gameObject;
            ball.AddComponent<DynamicBody>();
            ball.AddComponent<StandEnterable>();
            ball.AddComponent<VikingBall>();

            kreis = new GameObject("Kreis").AddComponent<Wikingerkreis>();
            for (int i = 0; i < 2; i++)
            {
                var go = new GameObject("Path" + i);
                go.AddComponent<Animator>();
                go.AddComponent<SimpleFollowWaypoints>().speed = 6;
                paths[i] = go.AddComponent<RollPath>();
                var points = new System.Collections.Generic.List<Transform>();
                for (int p = 0; p < 3; p++)
                {
                    points.Add(new GameObject("Point" + p).transform);
                    // Each path has three points at x 0, 2 and 4, with path 0 at z 20 and path 1
                    // at z 25, so index 2 of path 0 is (4, 0, 20).
                    points[p].position = new Vector3(p * 2, 0, 20 + i * 5);
                }
                EngineHost.Set(paths[i], "points", points);
                // Every roll of either path asks the Wikingerkreis whether all paths now match.
                paths[i].rollEvent.AddPersistentCall(kreis, "CheckIfComplete");
                paths[i].SetMoveState(true);
            }
            bale = new GameObject("Bale").AddComponent<EventEntity>();
            // Attacking the bale moves path 0 one point forward through a persistent call.
            bale.attackedEvent.AddPersistentCall(paths[0], "MoveForward");
            EngineHost.Set(kreis, "paths", paths);
            EngineHost.Set(kreis, "bales", new[] { bale });
            // Path 0 must stand at index 2 and path 1 at index 0. Path 1 is never rolled before
            // completion, so two bale hits on path 0 complete the circle.
            EngineHost.Set(kreis, "correctIndices", new[] { 2, 0 });
        });
        var lit = TestScene.CountCalls(platforms[0].gameObject, TestScene.Field<UltEvent>(platforms[0], "onSolve"));
        var reached = TestScene.CountCalls(ball, TestScene.Field<UltEvent>(ball.GetComponent<VikingBall>(), "onReachPlatform"));
        var solved = TestScene.CountCalls(circle.gameObject, TestScene.Field<UltEvent>(circle, "puzzleSolved"));
        var complete = TestScene.CountCalls(kreis.gameObject, TestScene.Field<UltEvent>(kreis, "completeEvent"));
        EngineHost.Step(5);
        // Before the ball touches it, the platform is not finished.
        Assert.False(platforms[0].finished);

        ball.transform.position = platforms[0].transform.position;
        EngineHost.Step(3);
        Assert.True(platforms[0].finished);
        Assert.True(TestScene.Field<GameObject>(platforms[0], "stoneWheel").activeSelf);
        // Teleporting into the trigger lights platform 0: its wheel turns on and the ball reports
        // reaching it. The circle still needs platform 1.
        Assert.Equal(1, reached.calls);
        Assert.Equal(0, solved.calls);
        ball.transform.position = new Vector3(0, 10, 0);
        EngineHost.Step(3);
        ball.transform.position = platforms[0].transform.position;
        EngineHost.Step(3);
        Assert.Equal(1, lit.calls);                  // a lit platform counts once
        ball.transform.position = platforms[1].transform.position;
        EngineHost.Step(3);
        // The reach count rises to 2, not 3, so re-entering a lit platform raised no second reach.
        Assert.Equal(2, reached.calls);
        Assert.Equal(1, solved.calls);

        bale.Damage(null, new Attacker.Data(1));     // the bale rolls path 0 one step; both must stand right
        // Damage acts in the same call, so the position reads 1 before any step.
        Assert.Equal(1, paths[0].position);
        EngineHost.Step(60);
        // Position 1 against a required 2 leaves the circle incomplete.
        Assert.Equal(0, complete.calls);
        bale.Damage(null, new Attacker.Data(1));
        Assert.Equal(2, paths[0].position);
        // The second roll gives positions 2 and 0, which matches the correct indices, so
        // completeEvent fires once, in the same call.
        Assert.Equal(1, complete.calls);
        EngineHost.Step(60);
        // Sixty steps later the path object stands at point 2.
        Assert.True(Vector3.Distance(paths[0].transform.position, new Vector3(4, 0, 20)) < 0.1f);
        paths[1].MoveForward();                      // after the solution no roll completes it again
        Assert.Equal(1, complete.calls);
        bale.Damage(null, new Attacker.Data(1));     // and the bales take no more part
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The wall entry takes in only the figure PlayerInfo knows as its player. It parents the
    /// figure to the wall on the Wall Riddle layer and keeps it on the wall's plane. Exits raise
    /// onLeave once per stay inside, and raise onDamage only when their damage flag is set.
    /// </summary>
    [Fact]
    public void TheWallTakesInOnlyThePlayerAndItsExitsLetTheFigureOutOnce()
    {
        EngineHost.Reset();
        Player2D hero = null, stranger = null;
        Transform wall = null, entry = null;
        WallExit soft = null, hard = null;
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(-10, 0, 0));     // a 2D figure keeps to z = 0 of its parent
            // The stranger is a walker that PlayerInfo does not list, so the entry must ignore it.
            stranger = Walker("Stranger", new Vector3(-20, 0, 0));
            wall = new GameObject("Wall").transform;
            // The wall stands at z 50, yet its entry trigger is moved to the world origin, where
            // the figures are teleported.
            wall.position = new Vector3(0, 0, 50);
            var door = new GameObject("Entry");
            door.AddComponent<BoxCollider>().isTrigger = true;
            door.transform.SetParent(wall, false);
            door.transform.position = Vector3.zero;
            entry = new GameObject("EntryPosition").transform;
            // The entry position sets where the figure appears. The assert below finds the hero at
            // its x of 3.
            entry.position = new Vector3(3, 1, 50);
            EngineHost.Set(door.AddComponent<WallEntry>(), "entryPosition", entry);

            WallExit Exit(float x)
            {
                var go = new GameObject("Exit");
                go.AddComponent<BoxCollider>().isTrigger = true;
                go.transform.position = new Vector3(x, 0, 0);
                return go.AddComponent<WallExit>();
            }
            soft = Exit(100);
            // The exit at x 100 leaves without damage, and the one at x 110 keeps its default, so
            // it also hurts.
            soft.damage = false;
            hard = Exit(110);
        });
        var hurt = TestScene.CountCalls(new GameObject("Hurt"), TestScene.Field<UltEvent>(hero, "onDamage"));
        var left = TestScene.CountCalls(new GameObject("Left"), TestScene.Field<UltEvent>(hero, "onLeave"));
        EngineHost.Step(3);

        stranger.transform.position = Vector3.zero;
        EngineHost.Step(2);
        // The stranger in the entry trigger keeps no parent.
        Assert.Null(stranger.transform.parent);
        stranger.transform.position = new Vector3(-20, 0, 0);
        hero.transform.position = Vector3.zero;
        EngineHost.Step(2);
        Assert.Same(wall, hero.transform.parent);
        Assert.Equal(LayerMask.NameToLayer("Wall Riddle"), hero.gameObject.layer);
        // Inside the wall the hero's local z is 0 and its world x is taken from the entry
        // position.
        Assert.Equal(0, hero.transform.localPosition.z);
        Assert.Equal(3, hero.transform.position.x, 3);
        hero.transform.localPosition = new Vector3(5, 1, 2);    // in the wall it stays on its plane
        EngineHost.Step(1);
        Assert.Equal(new Vector3(5, 1, 0), hero.transform.localPosition);

        // The hero is unparented and moved by hand, so the exits are tested apart from the entry.
        hero.transform.SetParent(null);
        hero.transform.position = new Vector3(100, 0, 0);
        EngineHost.Step(2);
        Assert.Equal(1, left.calls);
        // The soft exit raises onLeave without onDamage.
        Assert.Equal(0, hurt.calls);
        hero.transform.position = new Vector3(110, 0, 0);   // once outside, no exit counts
        EngineHost.Step(2);
        Assert.Equal(1, left.calls);
        // Turning the hero off, moving it and turning it back on makes it count as inside again,
        // without the entry.
        hero.gameObject.SetActive(false);                   // inside again
        hero.transform.position = new Vector3(105, 0, 0);
        hero.gameObject.SetActive(true);
        hard.enabled = false;
        // With the hard exit disabled, touching it raises nothing.
        EngineHost.Step(4);
        hero.transform.position = new Vector3(110, 0, 0);
        EngineHost.Step(2);
        Assert.Equal(1, left.calls);
        // The hero steps back to 105 before the exit is enabled again, so the next move to 110 is
        // a fresh entry into the trigger.
        hero.transform.position = new Vector3(105, 0, 0);
        hard.enabled = true;
        EngineHost.Step(2);
        hero.transform.position = new Vector3(110, 0, 0);
        EngineHost.Step(2);
        Assert.Equal(2, left.calls);
        // The enabled hard exit raises one more leave and the only damage.
        Assert.Equal(1, hurt.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// One round is started by TriggerPuzzle. The round runs for roundTime, then the plates are
    /// checked and their lights show green for a target material and red otherwise. If any plate is
    /// wrong, they turn back to stone and a new round starts. Only all three right raises onFinish,
    /// once.
    /// </summary>
    [Fact]
    public void MayaPlatesAreCheckedAfterEachRoundAndOnlyAllThreeRightFinish()
    {
        EngineHost.Reset();
        MayaPlatePuzzle puzzle = null;
        var plates = new MayaPlate[3];
        var targets = new Material[3];
        GameObject cycler = null;
        EngineHost.Build(() =>
        {
            puzzle = new GameObject("Plates").AddComponent<MayaPlatePuzzle>();
            puzzle.gameObject.AddComponent<Animator>();
            puzzle.gameObject.AddComponent<AudioSource>();
            // The times in seconds are a 5 s round, a 1 s pause between rounds and a 1 s check
            // pause. The step bounds below are these seconds times sixty.
            EngineHost.Set(puzzle, "roundTime", 5f);
            EngineHost.Set(puzzle, "roundPauseTime", 1f);
            EngineHost.Set(puzzle, "checkPause", 1f);
            // The ticking clip is 44100 samples at 44100 Hz, one second long. The puzzle plays it
            // through its AudioSource while running.
            EngineHost.Set(puzzle, "clockTicking", AudioClip.Create("Tick", 44100, 1, 44100, false));
            cycler = new GameObject("Cycler");
            cycler.AddComponent<Rigidbody>().isKinematic = true;
            cycler.AddComponent<MeshRenderer>();
            EngineHost.Set(puzzle, "cycler", cycler);
            var home = new GameObject("Home").transform;
            home.position = new Vector3(0, -5, 0);
            // The test expects the cycler to be moved to this spot at (0, -5, 0) when a round
            // ends.
            EngineHost.Set(puzzle, "disabledLocation", home);
            EngineHost.Set(puzzle, "disableParticlePrefab", EngineHost.CreatePrefab("Puff"));
            for (int i = 0; i < 3; i++)
            {
                var go = new GameObject("Plate" + i);
                plates[i] = go.AddComponent<MayaPlate>();
                var look = go.AddComponent<MeshRenderer>();
                // Every plate starts with a material named Stone and has its own target named Gold
                // plus its index.
                look.sharedMaterial = new Material((Shader)null) { name = "Stone" };
                targets[i] = new Material((Shader)null) { name = "Gold" + i };
                EngineHost.Set(plates[i], "meshRenderer", look);
                EngineHost.Set(plates[i], "targetMaterial", targets[i]);
                var spot = go.AddComponent<Light>();
                // The plate lights start off. A light turning on is how the test sees that a check
                // has begun.
                spot.enabled = false;
                EngineHost.Set(plates[i], "lightSpot", spot);
                EngineHost.Set(plates[i], "mayaPuzzle", puzzle);
            }
            EngineHost.Set(puzzle, "mayaPlates", plates);
            var spawner = new GameObject("Gems").AddComponent<GemSpawner>();
            EngineHost.Set(spawner, "gem", EngineHost.CreatePrefab("Gem"));
            EngineHost.Set(spawner, "spawnPoints", new[] { spawner.transform });
        });
        var finished = TestScene.CountCalls(puzzle.gameObject, TestScene.Field<UltEvent>(puzzle, "onFinish"));
        Light Spot(int i) => plates[i].GetComponent<Light>();
        void Paint(params int[] right)
        {
            // Assigning renderer.material sets the plate's look directly. A plate counts as right
            // when that material is its target.
            foreach (var i in right)                     // as the cycler's regions paint the plates it rolls over
                plates[i].GetComponent<MeshRenderer>().material = targets[i];
        }
        EngineHost.Step(2);

        puzzle.TriggerPuzzle();
        Assert.True(puzzle.GetComponent<AudioSource>().isPlaying);
        Paint(0, 1);
        int waited = Until(() => Spot(0).enabled);
        // The first light comes on after 300 to 480 steps, at least the five-second round and at
        // most three seconds more.
        Assert.InRange(waited, 5 * 60, 8 * 60);         // the round runs out first
        // Plates 0 and 1 were painted and read green, while unpainted plate 2 reads red.
        Assert.Equal(new[] { Color.green, Color.green, Color.red }, System.Array.ConvertAll(plates, p => p.GetComponent<Light>().color));
        Assert.True(cycler.transform.position == new Vector3(0, -5, 0));
        Until(() => !Spot(0).enabled);                  // wrong: the plates turn back and a new round starts
        // The name is checked with StartsWith because Unity's renderer.material gives an instance
        // whose name gains a suffix.
        Assert.StartsWith("Stone", plates[0].GetComponent<MeshRenderer>().material.name);
        Assert.Equal(0, finished.calls);
        puzzle.TriggerPuzzle();                         // a running puzzle is not started twice

        Paint(0, 1, 2);
        waited = Until(() => finished.calls > 0);
        // The second round finishes within 6 to 10 seconds, which covers a round plus the pauses.
        Assert.InRange(waited, 6 * 60, 10 * 60);
        Assert.Equal(1, finished.calls);
        Assert.Equal(Color.green, Spot(2).color);
        EngineHost.Step(600);
        // Ten more seconds raise no second finish, so a finished puzzle starts no new round.
        Assert.Equal(1, finished.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// While idle, the turret turns a quarter at a time with rests. A collider touching its laser
    /// trigger is attacked for the configured damage. With cooldown after a hit, the laser turns
    /// off and the turret turns back. One life means a single hit kills it, and destroyWhenKilled
    /// removes it.
    /// </summary>
    [Fact]
    public void TurretTurnsInQuarterStepsHitsWhatTouchesItsLaserThenCoolsDownAndDies()
    {
        EngineHost.Reset();
        TurretEnemy turret = null;
        GameObject laser = null;
        Transform victim = null;
        EngineHost.Build(() =>
        {
            var go = new GameObject("Turret");
            go.AddComponent<Rigidbody>().isKinematic = true;
            turret = go.AddComponent<TurretEnemy>();
            laser = new GameObject("Laser");
            laser.transform.SetParent(go.transform, false);
            // The laser trigger sits 3 units ahead of the turret and turns with it, so the victim
            // is placed at the laser's world position, not at a fixed point.
            laser.transform.localPosition = new Vector3(0, 0, 3);
            laser.AddComponent<BoxCollider>().isTrigger = true;
            EngineHost.Set(turret, "laser", laser);
            // The damage field is a byte, so the value has to be given as one. The recorded hit
            // reads 3.
            EngineHost.Set(turret, "damage", (byte)3);
            EngineHost.Set(turret, "CooldownAfterHit", true);
            EngineHost.Set(turret, "destroyWhenKilled", true);
            var lives = go.AddComponent<EnemeyDamageable>();
            lives.maxLives = 1;
            // One life, and the same component is also assigned to the turret's public damageable.
            turret.damageable = lives;
            go.AddComponent<BoxCollider>();
            go.AddComponent<Attackable>();
            victim = new GameObject("Victim").transform;
            // The victim starts 20 units behind, out of reach of the laser in every direction the
            // turret faces.
            victim.position = new Vector3(0, 0, -20);
            victim.gameObject.AddComponent<BoxCollider>();
            victim.gameObject.AddComponent<EventEntity>();
            victim.gameObject.AddComponent<Attackable>();
        });
        var hits = new System.Collections.Generic.List<int>();
        // Every attack on the victim's EventEntity appends its damage, so the list shows both the
        // count and the amount of hits.
        victim.GetComponent<EventEntity>().attackedEvent.DynamicCalls += (by, data) => hits.Add(data.attackDamage);

        EngineHost.Step(80);                          // idle: a quarter turn, a second's rest, the next quarter
        // After 80 steps the forward axis has turned from +z to +x, a quarter turn.
        Assert.True(Vector3.Angle(turret.transform.forward, Vector3.right) < 1);
        EngineHost.Step(100);
        // After 180 steps it faces -z, the next quarter.
        Assert.True(Vector3.Angle(turret.transform.forward, Vector3.back) < 1);
        Assert.Empty(hits);
        victim.position = laser.transform.position;
        EngineHost.Step(10);                          // past the hit's short time stop
        Assert.Equal(new[] { 3 }, hits);
        Assert.False(laser.activeSelf);               // cooling down: the laser is off and it turns home
        EngineHost.Step(120);
        Assert.True(Vector3.Angle(turret.transform.forward, Vector3.forward) < 1);
        // The victim still stands where the laser was, yet takes no second hit while the laser is
        // off.
        Assert.Single(hits);

        turret.GetComponent<Attackable>().Attack(null, new Attacker.Data(1));
        // One attack sets dead in the same call.
        Assert.True(turret.dead);
        EngineHost.Step(1);
        // The == null check uses Unity's overloaded equality, which is true once the object has
        // been destroyed during the step.
        Assert.True(turret == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// A RouteInput walks from route point to route point, acts and waits at each, then goes to the
    /// next. A RadialInput picks targets within a radius of its origin and picks again when it
    /// arrives. Both stop while PlayerInfo.blocked is set.
    /// </summary>
    [Fact]
    public void RouteAndRadialInputsSteerWaitActAndStopWhenBlocked()
    {
        EngineHost.Reset();
        // PlayerInfo.blocked is static, so it is cleared at the start and again at the end, and
        // another test's value cannot stop these walkers.
        PlayerInfo.blocked = false;
        Player2D walker = null, wanderer = null;
        RouteInfo[] route = null;
        RadialInput radial = null;
        EngineHost.Build(() =>
        {
            PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            var ground = new GameObject("Ground");
            ground.AddComponent<BoxCollider>();
            ground.transform.position = new Vector3(0, -0.5f, 0);
            ground.transform.localScale = new Vector3(100, 1, 10);
            walker = Walker("Walker", new Vector3(0, 0.45f, 0));
            route = new[] { new GameObject("A").AddComponent<RouteInfo>(), new GameObject("B").AddComponent<RouteInfo>() };
            route[0].transform.position = new Vector3(5, 0.45f, 0);
            route[1].transform.position = new Vector3(-5, 0.45f, 0);
            // Point A asks for a jump and half a second's wait. Point B asks for neither. Both use
            // range 1 and speed 2.
            route[0].data = new TargetInput.Data { range = 1, speed = 2, waitTime = 0.5f, action = Player.Action.Jump };
            route[1].data = new TargetInput.Data { range = 1, speed = 2 };
            EngineHost.Set(route[0], "next", new[] { route[1] });
            // The two next links form a loop, A to B to A.
            EngineHost.Set(route[1], "next", new[] { route[0] });
            var input = walker.gameObject.AddComponent<RouteInput>();
            input.routeInfo = route[0];
            // Speed 2 times the factor 1.5 gives the 3 units per second asserted toward A along
            // +x, and -3 toward B.
            EngineHost.Set(input, "speedFactor", 1.5f);

            wanderer = Walker("Wanderer", new Vector3(30, 0.45f, 0));
            radial = wanderer.gameObject.AddComponent<RadialInput>();
            var origin = new GameObject("Origin").transform;
            origin.position = new Vector3(20, 0.45f, 0);
            EngineHost.Set(radial, "origin", origin);
            EngineHost.Set(radial, "movementRadius", 3f);
            // The wanderer starts at x 30, outside the radius of 3 around the origin at x 20. Its
            // first target still lies within that radius.
            EngineHost.Set(radial, "data", new TargetInput.Data { range = 0.5f, speed = 2 });
        });
        var jumps = TestScene.CountCalls(new GameObject("Jumps"), TestScene.Field<UltEvent>(walker, "onJump"));
        Vector3 Target() => TestScene.Field<Vector3>(radial, "target");

        EngineHost.Step(3);
        Assert.True(Vector3.Distance(walker.absoluteMovement, new Vector3(3, 0, 0)) < 1e-4f);
        Assert.True(Vector3.Distance(Target(), new Vector3(20, 0.45f, 0)) <= 3);   // it stood on its first target
        // The wanderer's movement points at its target, within one degree.
        Assert.True(Vector3.Angle(wanderer.absoluteMovement, Target() - wanderer.transform.position) < 1);

        walker.transform.position = route[0].transform.position;
        EngineHost.Step(2);
        Assert.Equal(1, jumps.calls);                // at A: the jump, then half a second's wait
        EngineHost.Step(20);
        // Twenty steps into the 30-step wait, the walker stands still.
        Assert.Equal(Vector3.zero, walker.absoluteMovement);
        EngineHost.Step(20);
        // After 42 steps the wait is over and it heads for B at speed 3 along -x, without a second
        // jump.
        Assert.Equal(-3, walker.absoluteMovement.x, 3);
        Assert.Equal(1, jumps.calls);

        var first = Target();
        wanderer.transform.position = first;
        EngineHost.Step(2);
        // Reaching the target makes the wanderer pick a new one, again within 3 of the origin.
        Assert.NotEqual(first, Target());
        Assert.True(Vector3.Distance(Target(), new Vector3(20, 0.45f, 0)) <= 3);

        PlayerInfo.blocked = true;
        EngineHost.Step(2);
        // While blocked, the route walker's movement is zero.
        Assert.Equal(Vector3.zero, walker.absoluteMovement);
        PlayerInfo.blocked = false;
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The cube fight cycles through states. It fires missiles, moves to a position, lowers itself
    /// and turns its laser, and it is hurt only while its laser is on. A hit while vibrating is
    /// ignored. The last hit of a phase raises hitEvent and ends the phase, and the last phase ends
    /// in defeat, deactivating the root.
    /// </summary>
    [Fact]
    public void CubeFightShootsMovesLasersAndFallsOnlyToHitsUnderItsLaser()
    {
        EngineHost.Reset();
        CubeFight cube = null;
        GameObject root = null, laser = null, wind = null;
        RectTransform bar = null;
        Player2D hero = null;
        EngineHost.Build(() =>
        {
            hero = Hero(Vector3.zero);
            root = new GameObject("CubeRoot");
            root.transform.position = new Vector3(0, 10, 0);
            var go = new GameObject("Cube");
            go.transform.SetParent(root.transform, false);
            // Clip lengths in seconds for the states the cube plays. Rotate lasts eight seconds,
            // which gives the unhurt laser turn of phase two time to end.
            var animator = Moves(go, ("Idle", 1), ("MoveDown", 1), ("Rotate", 8), ("MoveUp", 1), ("Vibrate", 0.5f), ("Damage", 0.5f), ("OnDamage", 0.5f), ("Hit", 1));
            cube = go.AddComponent<CubeFight>();
            EngineHost.Set(cube, "animator", animator);
            // The hit count is a byte field. Two hits per phase across two phases give four hits
            // in all, which matches the bar dropping to 0.75 after the first hit and reaching 0
            // after the fourth.
            EngineHost.Set(cube, "hitsPerPhase", (byte)2);
            EngineHost.Set(cube, "moveSpeed", 20f);
            bar = new GameObject("Bar").AddComponent<RectTransform>();
            EngineHost.Set(cube, "healthBar", bar);
            EngineHost.Set(cube, "healthFader", Fader());
            var sparks = new GameObject("Sparks");
            sparks.AddComponent<ParticleSystem>();
            EngineHost.Set(cube, "damageParticlesObject", new[] { sparks });
            var missile = EngineHost.CreatePrefab("Missile");
            missile.AddComponent<Rigidbody>().useGravity = false;
            laser = new GameObject("Laser");
            wind = new GameObject("Wind");
            laser.SetActive(false);
            // Dotted names reach fields of the nested fightSettings.
            EngineHost.Set(cube, "fightSettings.missile", missile);
            EngineHost.Set(cube, "fightSettings.missileMuzzle", go.transform);
            EngineHost.Set(cube, "fightSettings.laser", laser);
            EngineHost.Set(cube, "fightSettings.wind", wind);
            // PhaseSettings is a non-public nested type, so the phases are built by reflection.
            // Each phase has two missiles 0.2 s apart and one position.
            var phaseType = typeof(CubeFight).GetNestedType("PhaseSettings", System.Reflection.BindingFlags.NonPublic);
            var phases = System.Array.CreateInstance(phaseType, 2);
            for (int i = 0; i < 2; i++)
            {
                object phase = System.Activator.CreateInstance(phaseType);
                phaseType.GetField("secondsBetweenMissiles").SetValue(phase, 0.2f);
                phaseType.GetField("missiles").SetValue(phase, 2);
                phaseType.GetField("positions").SetValue(phase, 1);
                phases.SetValue(phase, i);
            }
            EngineHost.Set(cube, "phases", phases);
        });
        Counter On(string name) => TestScene.CountCalls(new GameObject(name), TestScene.Field<UltEvent>(cube, name));
        var shots = On("onShootMissile");
        var eachHit = On("eachHitEvent");
        var phaseHit = On("hitEvent");
        var defeat = On("defeatEvent");
        // The private state is read through ToString, so these names have to match its values.
        string State() => TestScene.Field<object>(cube, "state").ToString();
        // The hero is passed as the attacker of every hit.
        void Hit() => cube.Damage(hero, new Attacker.Data(1));

        EngineHost.Step(60);                          // three seconds of wind, then two missiles
        Assert.True(wind.activeSelf);
        Assert.Equal(0, shots.calls);
        Until(() => shots.calls == 2);
        // Two missile clones exist once two shots have been counted.
        Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Missile(Clone)").Length);
        Hit();                                        // out of its laser it takes nothing
        Assert.Equal(0, eachHit.calls);

        Until(() => laser.activeSelf);                // moved off, down, and the laser turns
        Assert.Equal("ShootLaser", State());
        var offset = root.transform.position - new Vector3(0, 10, 0);
        Assert.InRange(offset.magnitude, 4.9f, 5.1f);
        // The root has moved about 5 units sideways, with no change in height.
        Assert.Equal(0, offset.y);
        Hit();
        Assert.Equal(1, eachHit.calls);
        Assert.Equal(0.75f, bar.localScale.x);
        Hit();                                        // vibrating: no second hit
        Assert.Equal(1, eachHit.calls);
        Until(() => State() == "Damage");
        Hit();
        // In the Damage state a hit counts again.
        Assert.Equal(2, eachHit.calls);
        Until(() => State() == "ShootLaser");
        Assert.Equal(0, phaseHit.calls);
        Hit();                                        // the bar of the phase is empty: the phase ends
        // The hit at the end of phase one raises hitEvent but no eachHitEvent, and turns the laser
        // off.
        Assert.Equal(1, phaseHit.calls);
        Assert.False(laser.activeSelf);
        Assert.Equal(2, eachHit.calls);

        Until(() => shots.calls == 4);                // phase two begins with missiles again
        Until(() => laser.activeSelf);
        Until(() => State() == "MoveUp");             // unhurt, the laser turn ends and it rises to shoot
        Until(() => shots.calls == 6);
        Until(() => State() == "ShootLaser");         // its laser stayed on meanwhile
        for (int i = 0; i < 2; i++)
        {
            Hit();
            Until(() => State() == "ShootLaser");
        }
        Assert.Equal(0, defeat.calls);
        // Each of the two loop hits counts, which empties the bar before the final hit.
        Assert.Equal(0, bar.localScale.x);
        Hit();
        Assert.Equal(1, defeat.calls);
        Assert.Equal(2, phaseHit.calls);
        // The defeat hit raises defeatEvent, brings the phase hits to 2 and deactivates the root,
        // not just the cube.
        Assert.False(root.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// A mammal idles and takes short walks near its home. When hit, it shows its warn look, flees
    /// along the player's view, fades out, and waits unseen. After returnDuration it is placed back
    /// home and fades back in.
    /// </summary>
    [Fact]
    public void AnimalsWanderNearHomeFleeWhenHitAndFadeBackIn()
    {
        EngineHost.Reset();
        Random.InitState(3);                            // the idle times are random: a seed that walks within the twenty seconds
        MammalStateManager mammal = null;
        GameObject body = null;
        Material fleeRight = null;
        EngineHost.Build(() =>
        {
            Hero(new Vector3(-30, 0.45f, 0));          // it faces +z: a hit sends the animal away from the camera
            Material Look(string name)
            {
                var look = new Material((Shader)null) { name = name };
                // The tint is what the fading changes, so each look starts with a white tint whose
                // alpha the asserts read.
                look.SetColor(ShaderID.noRegion.tint, Color.white);
                return look;
            }
            mammal = new GameObject("Mammal").AddComponent<MammalStateManager>();
            body = new GameObject("Body");
            body.transform.position = new Vector3(10, 0, 0);
            body.AddComponent<MeshRenderer>();
            body.AddComponent<Rigidbody>().isKinematic = true;
            var dust = new GameObject("Dust");
            dust.AddComponent<ParticleSystem>();
            dust.transform.SetParent(body.transform, false);
            // The animal is a separate body object, and the manager moves it and changes its
            // looks.
            mammal.animal = body;
            mammal.walkLeft = Look("WalkLeft"); mammal.walkRight = Look("WalkRight");
            mammal.turnLeft = Look("TurnLeft"); mammal.turnRight = Look("TurnRight");
            mammal.fleeLeft = Look("FleeLeft"); mammal.fleeRight = fleeRight = Look("FleeRight");
            mammal.warn = Look("Warn");
            mammal.idleLeft = new[] { Look("IdleLeft") };
            mammal.idleRight = new[] { Look("IdleRight") };
            // Return is four seconds. Counted from the hit, 45 + 90 + 30 + 120 steps come to 4.75
            // seconds, which lies past it.
            EngineHost.Set(mammal, "returnDuration", 4f);
        });
        var hurt = TestScene.CountCalls(mammal.gameObject, TestScene.Field<UltEvent>(mammal, "onDamage"));
        var home = new Vector3(10, 0, 0);
        float farthest = 0;
        for (int i = 0; i < 1200; i++)                 // twenty seconds of idling and short walks
        {
            EngineHost.Step(1);
            // The farthest distance from home over the twenty seconds is tracked, not the final
            // position.
            farthest = Mathf.Max(farthest, Vector3.Distance(body.transform.position, home));
        }
        Assert.InRange(farthest, 0.01f, 2 + 2 * Mathf.Sqrt(2));   // a walk starts within 2 of home and goes at most 2 along x and z

        mammal.Damage(null, new Attacker.Data(1));
        Assert.Equal(1, hurt.calls);
        // The hit shows the warn look at once and raises onDamage once.
        Assert.StartsWith("Warn", body.GetComponent<MeshRenderer>().sharedMaterial.name);
        var from = body.transform.position;
        EngineHost.Step(45);                            // a startled moment, then off along the player's view
        Assert.StartsWith("FleeRight", body.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.True(body.GetComponentInChildren<ParticleSystem>(true).gameObject.activeSelf);
        // With the hero's camera looking along +z, the flight goes more than 1 unit in +z, and x
        // stays where it was.
        Assert.True(body.transform.position.z > from.z + 1);
        Assert.Equal(from.x, body.transform.position.x, 3);
        EngineHost.Step(90);                            // far enough it fades out and waits, unseen
        // The alpha is read from renderer.material, the fading instance, and has reached zero. The
        // dust is off.
        Assert.True(body.GetComponent<MeshRenderer>().material.GetColor(ShaderID.noRegion.tint).a <= 0);
        Assert.False(body.GetComponentInChildren<ParticleSystem>(true).gameObject.activeSelf);
        var hidden = body.transform.position;
        EngineHost.Step(30);
        // Thirty more steps leave it exactly where it hid.
        Assert.Equal(hidden, body.transform.position);

        EngineHost.Step(120);                           // back home after the return time, fading in
        // Exact equality, so home is set directly, not reached by walking.
        Assert.True(body.transform.position == home);
        var tint = body.GetComponent<MeshRenderer>().material.GetColor(ShaderID.noRegion.tint).a;
        // An alpha between 0.001 and 0.5 shows the fade-in under way. Gravity is back on the body.
        Assert.InRange(tint, 0.001f, 0.5f);
        Assert.True(body.GetComponent<Rigidbody>().useGravity);
        EngineHost.Step(150);
        // After 150 more steps it has gone back to an idle look.
        Assert.StartsWith("Idle", body.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The animal hides for a time between spawnTimeMin and spawnTimeMax, then shows at a spot. A
    /// nearby player fills an attention bar. A player who is too slow makes it run and hide, while
    /// one who comes close enough in time gets the sign event, after which the sign stays above the
    /// player.
    /// </summary>
    [Fact]
    public void TheSneakUpQuestShowsItsSignOnlyToAPlayerWhoComesCloseInTime()
    {
        EngineHost.Reset();
        Player2D hero = null;
        AnimalQuest quest = null;
        GameObject animal = null, bar = null, sign = null;
        Animator looks = null;
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(-30, 0.45f, 0));
            var feel = new GameObject("Trigger");                // a player's own trigger on a child, as the player prefab has
            feel.transform.SetParent(hero.transform, false);
            // The trigger on the child stands for the player's own trigger, so the quest sees the
            // player through it.
            feel.AddComponent<SphereCollider>().isTrigger = true;
            quest = new GameObject("Quest").AddComponent<AnimalQuest>();
            quest.transform.position = new Vector3(0, 0, 50);
            quest.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            var spot = new GameObject("Spot").transform;
            // A single spot at the origin, so the asserted position of zero is that spot.
            EngineHost.Set(quest, "positions", new[] { spot });
            animal = new GameObject("Animal");
            animal.transform.SetParent(quest.transform, false);
            looks = animal.AddComponent<Animator>();
            EngineHost.Set(quest, "animal", animal);
            EngineHost.Set(quest, "animator", looks);
            bar = new GameObject("Bar");
            bar.SetActive(false);
            EngineHost.Set(quest, "attentionBar", bar);
            EngineHost.Set(quest, "mask", new GameObject("Mask").transform);
            sign = new GameObject("Sign");
            EngineHost.Set(quest, "signObject", sign);
            EngineHost.Set(quest, "spawnTimeMin", 0.5f);
            // Min and max are equal, so the hiding time is always 0.5 s.
            EngineHost.Set(quest, "spawnTimeMax", 0.5f);
            EngineHost.Set(quest, "durationTime", 60f);
        });
        var signs = TestScene.CountCalls(quest.gameObject, TestScene.Field<UltEvent>(quest, "sign"));
        // The sign event also calls SetParent on the quest. This is added after the counter, so it
        // has no effect on the count.
        TestScene.Field<UltEvent>(quest, "sign").AddPersistentCall(quest, "SetParent");

        EngineHost.Step(100);                          // it hides, then shows at its spot, far from the player
        Assert.True(animal.activeSelf);
        Assert.True(quest.transform.position == Vector3.zero);
        hero.transform.position = new Vector3(-10, 0.45f, 0);
        EngineHost.Step(30);
        Assert.True(looks.GetBool("attention"));
        // At x -10, ten units from the spot, the animal pays attention and the bar shows.
        Assert.True(bar.activeSelf);
        EngineHost.Step(90);                           // too slow: it runs and hides again
        Assert.True(looks.GetBool("run"));
        Assert.False(bar.activeSelf);
        hero.transform.position = new Vector3(-30, 0.45f, 0);
        EngineHost.Step(40);
        // With the player back at x -30, the animal is hidden after 40 steps.
        Assert.False(animal.activeSelf);
        EngineHost.Step(40);                           // back, as the player keeps its distance
        Assert.True(animal.activeSelf);
        Assert.False(looks.GetBool("run"));
        hero.transform.position = new Vector3(-10, 0.45f, 0);
        EngineHost.Step(30);
        // At ten units again, 30 steps bring no sign.
        Assert.Equal(0, signs.calls);
        hero.transform.position = new Vector3(-1.5f, 0.45f, 0);
        EngineHost.Step(2);
        // At 1.5 units the sign event comes within two steps, and the animal stops running.
        Assert.Equal(1, signs.calls);
        Assert.True(looks.GetBool("sign"));
        Assert.False(looks.GetBool("run"));
        EngineHost.Step(60);                           // the sign flies to the player and stays above it
        Assert.True(looks.GetBool("haveSign"));
        // The sign ends half a unit above the hero and the event stays at one.
        Assert.True(Vector3.Distance(sign.transform.position, hero.transform.position + Vector3.up * 0.5f) < 0.01f);
        Assert.Equal(1, signs.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// In the quadropus phase the mothership keeps firing for as long as any wave member lives.
    /// Once the wave is dead it lowers and turns its laser, and only then does it take hits. One
    /// hit per phase ends the phase, hides the health fader and turns off the laser, and
    /// PlayCutscene then moves on.
    /// </summary>
    [Fact]
    public void MothershipShootsWhileItsWaveLivesAndEndsThePhaseUnderItsLaser()
    {
        EngineHost.Reset();
        Mothership ship = null;
        Player2D wave = null;
        GameObject laser = null;
        EngineHost.Build(() =>
        {
            Hero(Vector3.zero);
            // The wave member is a walker at x 20. Its dead flag is what ends the missile state.
            wave = Walker("Quadropus", new Vector3(20, 0.45f, 0));
            ship = new GameObject("Mothership").AddComponent<Mothership>();
            ship.transform.position = new Vector3(0, 10, 0);
            EngineHost.Set(ship, "animator", Moves(ship.gameObject, ("Idle", 1), ("MoveDown", 1), ("Rotate", 8), ("MoveUp", 1), ("Vibrate", 0.5f), ("Vibrate2", 0.5f), ("Damage", 0.5f), ("OnDamage", 0.5f), ("Hit", 1)));
            EngineHost.Set(ship, "hitsPerPhase", (byte)1);
            EngineHost.Set(ship, "healthBar", new GameObject("Bar").AddComponent<RectTransform>());
            EngineHost.Set(ship, "healthFader", Fader());
            EngineHost.Set(ship, "damageParticlesObject", new[] { new GameObject("Sparks") });
            // Four cutscene events, and the test counts the one at index 1.
            EngineHost.Set(ship, "cutscenes", new[] { new UltEvent(), new UltEvent(), new UltEvent(), new UltEvent() });
            var missile = EngineHost.CreatePrefab("Missile");
            missile.AddComponent<Rigidbody>().useGravity = false;
            laser = new GameObject("Laser");
            laser.SetActive(false);
            EngineHost.Set(ship, "fightSettings.laser", laser);
            EngineHost.Set(ship, "fightSettings.missile", missile);
            EngineHost.Set(ship, "fightSettings.missileMuzzle", ship.transform);
            EngineHost.Set(ship, "fightSettings.missiles", 2);
            EngineHost.Set(ship, "fightSettings.secondsBetweenMissiles", 0.25f);
            // The Player2D walker is stored in a Player array.
            EngineHost.Set(ship, "fightSettings.quadropus", new Player[] { wave });
        });
        Counter On(string name) => TestScene.CountCalls(new GameObject(name), TestScene.Field<UltEvent>(ship, name));
        var shots = On("onShootMissile");
        var eachHit = On("eachHitEvent");
        var phaseHit = On("hitEvent");
        var second = TestScene.CountCalls(new GameObject("Cutscene"), TestScene.Field<UltEvent[]>(ship, "cutscenes")[1]);
        string State() => TestScene.Field<object>(ship, "state").ToString();
        void Hit() => ship.Damage(null, new Attacker.Data(1));

        ship.SetPhase(2);                             // the quadropus wave
        ship.StartFight();
        EngineHost.Step(300);                         // two missiles are due, but it shoots on while the wave lives
        // Two missiles are configured, yet five seconds bring 6 to 10 shots, so the fire repeats
        // while the wave lives.
        Assert.InRange(shots.calls, 6, 10);
        Assert.Equal("ShootMissile", State());
        Hit();
        // A hit during the missile state counts nothing.
        Assert.Equal(0, eachHit.calls);
        wave.dead = true;
        EngineHost.Step(30);
        var fired = shots.calls;
        EngineHost.Step(120);
        // After the wave dies, 120 steps add no shot.
        Assert.Equal(fired, shots.calls);
        Assert.True(laser.activeSelf);                 // down, and the laser turns

        Hit();
        Assert.Equal(1, eachHit.calls);
        // The first hit under the laser counts and sets the state to Vibrate.
        Assert.Equal("Vibrate", State());
        Until(() => State() == "Damage");
        Hit();                                        // down to the bound of phase two
        Assert.Equal(1, phaseHit.calls);
        Assert.Equal(1, eachHit.calls);
        // In Damage, the bound hit ends the phase, with no second each-hit. It turns the laser off
        // and hides the fader.
        Assert.False(laser.activeSelf);
        Assert.False(TestScene.Field<CanvasGroupFader>(ship, "healthFader").shown);
        Hit();
        // After the phase ends, further hits raise nothing.
        Assert.Equal(1, phaseHit.calls);

        ship.PlayCutscene();
        Assert.Equal(1, second.calls);
        Assert.Equal("Idle", State());
        // The cutscene leaves the ship idle with its bar at half.
        Assert.Equal(0.5f, TestScene.Field<RectTransform>(ship, "healthBar").localScale.x);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The shooter rests for its pause, then fires shots that fly out along +z. Its trigger box
    /// grows with the front of the volley up to shootDistance, holds there until attackDuration has
    /// run, then shrinks from its base as the last shots travel out. After that it rests again.
    /// </summary>
    [Fact]
    public void ShooterEnemyStretchesItsVolleyOutHoldsItThenDrawsItBackAndRests()
    {
        EngineHost.Reset();
        ShooterEnemy shooter = null;
        BoxCollider hitbox = null;
        EngineHost.Build(() =>
        {
            var go = new GameObject("Shooter");
            hitbox = go.AddComponent<BoxCollider>();
            hitbox.isTrigger = true;
            shooter = go.AddComponent<ShooterEnemy>();
            EngineHost.Set(shooter, "shotsPerSecond", 10f);
            EngineHost.Set(shooter, "projectileSpeed", 5f);
            EngineHost.Set(shooter, "shootDistance", 10f);
            EngineHost.Set(shooter, "projectile", EngineHost.CreatePrefab("Shot"));
            EngineHost.Set(shooter, "attackDuration", 3f);
            // By the asserts the cycle runs like this: rest until 1 s; the front grows at 5 units
            // per second and reaches 10 at 3 s; the box holds until the attack ends at 4 s; its
            // base follows out until 6 s; then 1 s of rest before shooting again at 7 s.
            EngineHost.Set(shooter, "pauseDuration", 1f);
        });
        // Shots are children of the shooter, so the child count is the number of live shots.
        int Shots() => shooter.transform.childCount;
        // Reach is the largest local z among the shots, which is the front of the volley.
        float Reach() { float z = 0; foreach (Transform shot in shooter.transform) z = Mathf.Max(z, shot.localPosition.z); return z; }

        EngineHost.Step(50);                          // resting first
        Assert.Equal(0, Shots());
        // While resting, the box has zero depth.
        Assert.Equal(0, hitbox.size.z);
        EngineHost.Step(40);                          // half a second out: the volley reaches 2.5
        Assert.InRange(hitbox.size.z, 2f, 3f);
        // The centre is half the size, so the box still runs from the shooter to the front.
        Assert.Equal(hitbox.size.z / 2, hitbox.center.z, 3);
        // At ten shots per second, half a second gives about five shots.
        Assert.InRange(Shots(), 4, 7);
        Assert.InRange(Reach(), 1.5f, 3f);
        EngineHost.Step(120);                         // held at its full length
        Assert.Equal(10, hitbox.size.z);
        // At 210 steps, 3.5 s in, the box holds its full length of 10.
        Assert.InRange(Reach(), 9f, 10f);
        EngineHost.Step(90);                          // after the attack time it draws back from its end
        Assert.InRange(hitbox.size.z, 3f, 8f);
        // At 5 s, one second after the attack, the base has moved about 5 units, giving a box from
        // about 5 to 10 with size 5 and centre 7.5.
        Assert.InRange(hitbox.center.z, 6f, 9f);
        EngineHost.Step(60);
        Assert.Equal(0, hitbox.size.z);
        // At 6 s both the box and the shots are gone.
        Assert.Equal(0, Shots());
        EngineHost.Step(45);
        Assert.Equal(0, Shots());
        EngineHost.Step(30);                          // and after its rest it shoots again
        // At 405 steps (6.75 s) there are still no shots, and at 435 steps (7.25 s) there are
        // shots again.
        Assert.True(Shots() > 0);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// A stone wheel tagged as the plate expects starts the plate. It switches to the plate's own
    /// camera, then turns on the red lights, then plays the cutscene while the player is blocked,
    /// and afterwards restores the main camera and spawns wheels. A wooden wheel does not start the
    /// plate, and only a wooden wheel in the checker's trigger turns the raft on.
    /// </summary>
    [Fact]
    public void MayaWheelsStartOnlyForAStoneWheelOnThePlateAndOnlyAWoodenOneCallsTheRaft()
    {
        EngineHost.Reset();
        var wood = Kind("Holz"); var stone = Kind("Stein");
        EssenceObject wheel = null;
        PressurePlateActivation plate = null;
        CutsceneTrigger cutscene = null;
        GameObject raft = null, holder = null;
        Camera main = null, view = null;
        var lights = new Animator[2];
        var spawners = new ObjectSpawner[2];
        EngineHost.Build(() =>
        {
            Hero(new Vector3(-30, 0.45f, 0));
            main = Camera.main;
            wheel = Changeable("Tempelrad", wood, stone);
            // The tag matches the plate's tagName. A wheel with a different tag would not be
            // checked.
            wheel.tag = "Tank";
            wheel.transform.position = new Vector3(0, 10, 20);
            wheel.gameObject.AddComponent<BoxCollider>();
            wheel.gameObject.AddComponent<Rigidbody>().isKinematic = true;

            plate = new GameObject("Plate").AddComponent<PressurePlateActivation>();
            plate.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            var press = plate.gameObject.AddComponent<Animator>();
            press.enabled = false;
            EngineHost.Set(plate, "plateAnim", press);
            EngineHost.Set(plate, "tagName", "Tank");
            // essenceCheck is the stone kind, so a wooden wheel weighs too little.
            EngineHost.Set(plate, "essenceCheck", stone);
            view = new GameObject("Switch").AddComponent<Camera>();
            view.enabled = false;
            EngineHost.Set(plate, "switchCam", view);
            cutscene = new GameObject("Cutscene").AddComponent<CutsceneTrigger>();
            // The cutscene animator starts disabled, with a one-second Cutscene state that the
            // trigger plays by name.
            Moves(cutscene.gameObject, ("Cutscene", 1)).enabled = false;
            EngineHost.Set(cutscene, "animation", "Cutscene");
            EngineHost.Set(plate, "CT", cutscene);
            for (int i = 0; i < 2; i++)
            {
                lights[i] = new GameObject("Red" + i).AddComponent<Animator>();
                lights[i].enabled = false;
                spawners[i] = new GameObject("Spawner" + i).AddComponent<ObjectSpawner>();
                // Each spawner holds one wheel, as a uint. Both start disabled and spawn Steinrad
                // clones, which the test counts.
                EngineHost.Set(spawners[i], "contained", 1u);
                spawners[i].spawnable = EngineHost.CreatePrefab("Steinrad");
                spawners[i].enabled = false;
                EngineHost.Set(plate, "spawner" + (i + 1), spawners[i]);
                // Field names are built from the loop index, spawner1 and spawner2 and so on, and
                // must match the plate's field names exactly.
                EngineHost.Set(plate, "redLigth" + (i + 1), lights[i].gameObject);
                EngineHost.Set(plate, "radPlaceholder" + (i + 1), new GameObject("Placeholder" + i));
            }
            holder = new GameObject("Chests");
            holder.AddComponent<ChildSpawner>();
            new GameObject("Chest").transform.SetParent(holder.transform);
            // The chest holder has a ChildSpawner with one child, and the test expects the plate
            // to disable that spawner when it starts.
            EngineHost.Set(plate, "chestSpawner", holder);

            var floss = new GameObject("FloßActivator");
            floss.transform.position = new Vector3(20, 0, 0);
            floss.AddComponent<BoxCollider>().isTrigger = true;
            var checker = floss.AddComponent<RadWoodChecker>();
            raft = new GameObject("Floß");
            raft.SetActive(false);
            EngineHost.Set(checker, "Floß", raft);
            EngineHost.Set(checker, "Holz", wood);
        });
        int Wheels() => System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Steinrad(Clone)").Length;
        EngineHost.Step(2);

        wheel.transform.position = plate.transform.position;      // a wooden wheel weighs too little
        EngineHost.Step(3);
        Assert.False(plate.GetComponent<Animator>().enabled);
        wheel.TryChangeEssence(stone);
        EngineHost.Step(3);
        // Changing to stone while the wheel stands in the plate's trigger is enough to start it.
        Assert.True(plate.GetComponent<Animator>().enabled);
        Assert.False(main.enabled);
        Assert.True(view.enabled);
        Assert.False(holder.GetComponent<ChildSpawner>().enabled);
        // On start, the view switches to the plate's camera, while the red lights wait.
        Assert.False(lights[0].enabled);
        EngineHost.Step(80);                                     // the red lights, then the cutscene
        Assert.True(lights[0].enabled && lights[1].enabled);
        Assert.True(PlayerInfo.blocked);
        // During the cutscene the player is blocked and no wheel exists yet.
        Assert.Equal(0, Wheels());
        EngineHost.Step(90);                                     // after it the wheels roll out
        Assert.False(PlayerInfo.blocked);
        Assert.True(main.enabled);
        Assert.False(view.enabled);
        Assert.Equal(2, Wheels());
        // The two spawned wheels take the placeholders' place, the first placeholder being turned
        // off.
        Assert.False(TestScene.Field<GameObject>(plate, "radPlaceholder1").activeSelf);
        // The test expects cutsceneEnded to still read false after the cutscene.
        Assert.False(cutscene.cutsceneEnded);

        wheel.transform.position = new Vector3(20, 0, 0);        // a stone wheel calls no raft
        EngineHost.Step(3);
        // A stone wheel in the checker's trigger leaves the raft off.
        Assert.False(raft.activeSelf);
        wheel.transform.position = new Vector3(0, 10, 20);
        wheel.TryChangeEssence(wood);
        EngineHost.Step(3);
        // The wheel is moved out of the trigger before it changes to wood, so its return is a
        // fresh entry.
        wheel.transform.position = new Vector3(20, 0, 0);
        EngineHost.Step(3);
        // The wooden wheel turns the raft on.
        Assert.True(raft.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}
