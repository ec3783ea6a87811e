/*
 * Runs three riddle setups end to end in a hosted engine scene and checks that each one reports
 * success only once its conditions hold. Each test resets EngineHost, wires components inside
 * EngineHost.Build by setting their fields by name, and steps the scene. It then asserts the
 * unsolved state, changes essences or calls riddle methods, and asserts the solved state. UltEvent
 * calls are counted through TestScene.CountCalls, and every test ends by asserting that EngineHost
 * recorded no exceptions.
 */
using System.Reflection;
using UltEvents;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class EssenceRiddleTests
{
    /// <summary>
    /// Each call makes a separate object from EngineHost.CreatePrefab, and the assertions compare
    /// essences by reference, so each name used here is a distinct kind.
    /// </summary>
    private static Essence NewEssence(string name) => EngineHost.CreatePrefab(name).AddComponent<Essence>();

    // An essence object that takes the given essences as they are (no visual change).
    private static EssenceObject NewEssenceObject(string name, Essence start, params Essence[] kinds)
    {
        var obj = new GameObject(name).AddComponent<EssenceObject>();
        // defaultEssence is the starting essence; every caller also puts it in the kinds list, so
        // the object can be changed back to it.
        EngineHost.Set(obj, "defaultEssence", start);
        EngineHost.Set(obj, "essences", kinds);
        return obj;
    }

    /// <summary>
    /// Each counter gets its own GameObject, so counters on different events keep separate call
    /// totals.
    /// </summary>
    private static Counter Count(UltEvent ev) => TestScene.CountCalls(new GameObject("Counter"), ev);

    [Fact]
    public void BaleRiddlesFireOnceBothBalesAreRight()
    {
        // Reset comes before building so this scene and the exception list checked at the end
        // belong to this test alone.
        EngineHost.Reset();
        // The array is ordered from lightest to heaviest, and both riddles receive this same array
        // as their order; this is why weights[2] on the right scale bale counts as heavier than
        // weights[1] on the left.
        var weights = new[] { NewEssence("Light"), NewEssence("Mid"), NewEssence("Heavy"), NewEssence("Full") };
        // These are declared outside the Build lambda so the lambda can assign them and the
        // assertions after it can read them.
        EssenceObject gateL = null, gateR = null, scaleL = null, scaleR = null;
        SchweineTorBallen gate = null;
        RollPath lever = null;
        PlayableDirector director = null;
        Counter opened = null, balanced = null;
        EngineHost.Build(() =>
        {
            // The pig gate: each bale lets its hay out once heavy; the right one sticks half way while blocked.
            gateL = NewEssenceObject("Bale L", weights[0], weights);
            gateR = NewEssenceObject("Bale R", weights[0], weights);
            gate = new GameObject("Gate").AddComponent<SchweineTorBallen>();
            // The gate needs an Animator because the assertions read speedR, doorMid and doorUp
            // from it.
            gate.gameObject.AddComponent<Animator>();
            EngineHost.Set(gate, "ballenL", gateL);
            EngineHost.Set(gate, "ballenR", gateR);
            EngineHost.Set(gate, "essencesInOrder", weights);
            // A loop fills the three particle slots, one new ParticleSystem for each field named
            // in the array.
            foreach (var part in new[] { "auslassPartL", "auslassPartR", "doorPart" })
                EngineHost.Set(gate, part, new GameObject(part).AddComponent<ParticleSystem>());
            opened = Count(TestScene.Field<UltEvent>(gate, "solutionEvent"));

            // The scale: a tilted scale turns back to the middle, rewarding, when the lever stands on the far side.
            var camera = new GameObject("Camera");
            // The scale's path runs through PlayerInfo, so one player entry with camera and
            // controller is registered; the controller is added but disabled.
            var controller = camera.AddComponent<PlayerCameraController>();
            controller.enabled = false;
            EngineHost.Set(new GameObject("Player Info").AddComponent<PlayerInfo>(), "players",
                new[] { new PlayerInfo.Data { player = new GameObject("Player").AddComponent<FloatingPlayer>(), camera = camera.AddComponent<Camera>(), cameraController = controller } });
            scaleL = NewEssenceObject("Scale L", weights[0], weights);
            scaleR = NewEssenceObject("Scale R", weights[0], weights);
            var scale = new GameObject("Scale").AddComponent<Waagenraetsel>();
            scale.gameObject.AddComponent<Animator>();
            // The lever is a RollPath parented under the scale, with an Animator and a
            // SimpleFollowWaypoints at speed 2.
            lever = new GameObject("Lever").AddComponent<RollPath>();
            lever.transform.SetParent(scale.transform);
            lever.gameObject.AddComponent<Animator>();
            lever.gameObject.AddComponent<SimpleFollowWaypoints>().speed = 2;
            // Five points lie on the x axis at x = 0 to 4. With startIndex 2 the lever starts in
            // the middle, and one MoveBackward is expected to leave position at 1.
            var points = new Transform[5];
            for (int i = 0; i < points.Length; i++)
                (points[i] = new GameObject("Point " + i).transform).position = new Vector3(i, 0, 0);
            EngineHost.Set(lever, "points", points);
            EngineHost.Set(lever, "startIndex", 2);
            var cutscene = new GameObject("Cutscene");
            director = cutscene.AddComponent<PlayableDirector>();
            // A blank PlayableAsset with duration 5 gives the director something to play; once
            // solved, its state is expected to be Playing.
            director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
            director.playableAsset.duration = 5;
            var timeline = cutscene.AddComponent<TimelinePlayer>();
            EngineHost.Set(timeline, "hideInventory", ActionTiming.Off);
            EngineHost.Set(scale, "leftBale", scaleL);
            EngineHost.Set(scale, "rightBale", scaleR);
            EngineHost.Set(scale, "baleEssencesInOrder", weights);
            EngineHost.Set(scale, "timelineTrigger", timeline);
            // onFinish is the event the scale raises when it balances; counting starts at zero
            // inside Build.
            balanced = Count(TestScene.Field<UltEvent>(scale, "onFinish"));
        });
        // Two steps let every component start before any essence changes.
        EngineHost.Step(2);

        // Not yet: the left bale is down, the right one stuck half way; the left scale bale tilts the scale, the lever moves.
        Assert.True(gateL.TryChangeEssence(weights[2]));
        Assert.True(gateR.TryChangeEssence(weights[2]));
        Assert.True(scaleL.TryChangeEssence(weights[1]));
        // SetMoveState(true) is called before MoveBackward; after 65 steps the lever is expected
        // at index 1.
        lever.SetMoveState(true);
        lever.MoveBackward();
        EngineHost.Step(65);
        Assert.Equal(1, lever.position);
        Assert.Equal(0f, gate.GetComponent<Animator>().GetFloat("speedR"));
        Assert.True(gate.GetComponent<Animator>().GetBool("doorMid"));
        // Comparing tuples checks both counters in one assertion: neither riddle has fired.
        Assert.Equal((0, 0), (opened.calls, balanced.calls));
        Assert.NotEqual(PlayState.Playing, director.state);

        // Solved: unblocked, the right bale goes down and opens the gate; the heavier right scale bale balances the scale.
        gate.rightBlocked = false;
        Assert.True(gateR.TryChangeEssence(weights[3]));
        // The right scale bale becomes weights[2], one step heavier than the left bale's
        // weights[1], with the lever standing at index 1.
        Assert.True(scaleR.TryChangeEssence(weights[2]));
        EngineHost.Step(2);
        Assert.Equal((1, 1), (opened.calls, balanced.calls));
        Assert.True(gate.GetComponent<Animator>().GetBool("doorUp"));
        Assert.Equal(PlayState.Playing, director.state);
        // While the timeline plays, PlayerInfo.blocked is expected to be true.
        Assert.True(PlayerInfo.blocked);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WaterApplesAndCardsFollowTheirEssences()
    {
        EngineHost.Reset();
        // Water, ice and lava drive the water course; ripe and green drive both the apples and the
        // card.
        Essence water = NewEssence("Water"), ice = NewEssence("Ice"), lava = NewEssence("Lava"), ripe = NewEssence("Ripe"), green = NewEssence("Green");
        EssenceObject left = null, right = null, course = null, appleEssence = null;
        Animator waterAnimator = null;
        GameObject spray = null, smokeMiddle = null, apple = null, other = null;
        // Three separate materials let Assert.Same tell exactly which one the course renderer
        // holds.
        Material still = new Material(Shader.Find("Standard")), flowRight = new Material(Shader.Find("Standard")), lavaRight = new Material(Shader.Find("Standard"));
        CardSwitcher card = null;
        EngineHost.Build(() =>
        {
            // The water course between two waterfalls flows away from a frozen one.
            left = NewEssenceObject("Left Fall", water, water, ice, lava);
            right = NewEssenceObject("Right Fall", water, water, ice, lava);
            var middle = NewEssenceObject("Middle Fall", water, water, lava);
            course = NewEssenceObject("Course", water, water, lava);
            // The course gets a MeshRenderer whose sharedMaterial the assertions compare against
            // still, flowRight and lavaRight.
            course.gameObject.AddComponent<MeshRenderer>();
            var direction = course.gameObject.AddComponent<ChangeWaterDirection>();
            waterAnimator = course.gameObject.AddComponent<Animator>();
            EngineHost.Set(direction, "animator", waterAnimator);
            // A tuple array lets one loop set every reference field of ChangeWaterDirection by
            // name.
            foreach (var (field, value) in new (string, object)[] { ("waterfallLeft", left), ("waterfallMiddle", middle), ("waterfallRight", right),
                ("waterEssence", water), ("iceEssence", ice), ("lavaEssence", lava), ("waterCourseStill", still), ("waterCourseRight", flowRight), ("lavaCourseRight", lavaRight) })
                EngineHost.Set(direction, field, value);
            // The smoke and gischt slots are plain GameObjects; only gischtRight and smokeMiddle
            // are read back, through their activeSelf.
            foreach (var field in new[] { "smokeLeft", "smokeMiddle", "smokeRight", "gischtLeft", "gischtMiddle", "gischtRight" })
                EngineHost.Set(direction, field, new GameObject(field));
            // Reading the fields back gives the test the exact instances that ChangeWaterDirection
            // holds.
            spray = TestScene.Field<GameObject>(direction, "gischtRight");
            smokeMiddle = TestScene.Field<GameObject>(direction, "smokeMiddle");

            // The apples of a tree fall once ripe.
            var tree = new GameObject("Tree").AddComponent<AppleFall>();
            // Each apple starts as a child of the tree at y = 10, green, with its MovingObject
            // disabled. A fallen apple is expected to lose its parent, have MovingObject enabled,
            // drop below y = 10 and end on layer 0.
            GameObject NewApple(string name, out EssenceObject essence)
            {
                essence = NewEssenceObject(name, green, green, ripe);
                essence.transform.SetParent(tree.transform);
                essence.transform.position = new Vector3(0, 10, 0);
                essence.gameObject.layer = 5;
                essence.gameObject.AddComponent<MovingObject>().enabled = false;
                // The persistent call makes every essence applied to an apple run the tree's
                // AppleCheck.
                essence.applyEvent.AddPersistentCall(tree, nameof(AppleFall.AppleCheck));
                return essence.gameObject;
            }
            apple = NewApple("Apple", out appleEssence);
            other = NewApple("Other Apple", out _);
            EngineHost.Set(tree, "apples", new[] { apple, other });
            // rightEssenz is set to ripe; only the apple changed to ripe is expected to fall.
            EngineHost.Set(tree, "rightEssenz", ripe);

            // A card turns to its next essence half way through its flip when hit, and not again while flipping.
            var flip = new RuntimeAnimatorController();
            flip.AddState("Flip", new AnimationClip { length = 0.4f });
            var cardObject = NewEssenceObject("Card", green, green, ripe);
            cardObject.gameObject.AddComponent<Animator>().runtimeAnimatorController = flip;
            card = cardObject.gameObject.AddComponent<CardSwitcher>();
            EngineHost.Set(card, "cardAnimName", "Flip");
            EngineHost.Set(card, "card", cardObject.gameObject);
            // The card cycles between green and ripe, so a second turn brings it back to green.
            EngineHost.Set(card, "essences", new[] { green, ripe });
        });
        EngineHost.Step(2);
        // The card's EssenceObject is looked up after Build so the counter can hook its
        // applyEvent.
        var cardObj = card.GetComponent<EssenceObject>();
        var turned = Count(cardObj.applyEvent);

        // Not yet: both waterfalls flow, the course stands still; no apple is ripe; the card is not hit.
        Assert.Same(still, course.GetComponent<Renderer>().sharedMaterial);
        Assert.False(waterAnimator.GetBool("Right"));
        Assert.NotNull(apple.transform.parent);
        Assert.NotNull(other.transform.parent);
        // Two hits come in a row. After 6 steps the turn count is still 0, and after the next 20
        // steps it is 1, so the second hit during the flip adds no turn.
        card.OnAttack();
        card.OnAttack();
        EngineHost.Step(6);
        Assert.Equal(0, turned.calls);

        // Solved: the frozen right fall sends the water right; the ripe apple falls, the other stays; the card turned once.
        Assert.True(right.TryChangeEssence(ice));
        Assert.True(appleEssence.TryChangeEssence(ripe));
        EngineHost.Step(20);
        Assert.Same(flowRight, course.GetComponent<Renderer>().sharedMaterial);
        Assert.True(waterAnimator.GetBool("Right"));
        Assert.True(spray.activeSelf);
        // Only the ripe apple is released; the other keeps its parent, as checked below.
        Assert.Null(apple.transform.parent);
        Assert.True(apple.GetComponent<MovingObject>().enabled);
        Assert.True(apple.transform.position.y < 10);
        Assert.Equal(0, apple.layer);
        Assert.NotNull(other.transform.parent);
        Assert.Equal(1, turned.calls);
        Assert.Same(ripe, cardObj.currentEssence);

        // Lava from the left makes the course lava, without spray, smoking where the middle fall's water meets it;
        // the card, done flipping, turns back.
        EngineHost.Step(50);
        // Lava now comes from the left. The course is expected to become lava, the right spray to
        // turn off, and the middle smoke to turn on.
        Assert.True(left.TryChangeEssence(lava));
        card.OnAttack();
        EngineHost.Step(20);
        Assert.Same(lavaRight, course.GetComponent<Renderer>().sharedMaterial);
        Assert.Same(lava, course.currentEssence);
        Assert.False(spray.activeSelf);
        Assert.True(smokeMiddle.activeSelf);
        // The second turn brings the card from ripe back to green.
        Assert.Same(green, cardObj.currentEssence);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// SlotControllerInfo is a non-public nested type of SlotControllerChecker, so it is created
    /// through reflection and filled by field name. expected lists the states that count as right
    /// for that controller.
    /// </summary>
    private static object SlotInfo(SlotController controller, params SlotController.State[] expected)
    {
        var info = System.Activator.CreateInstance(typeof(SlotControllerChecker).GetNestedType("SlotControllerInfo", BindingFlags.NonPublic));
        EngineHost.Set(info, "controller", controller);
        EngineHost.Set(info, "expected", expected);
        return info;
    }

    [Fact]
    public void SlotsSolveOnceEachShowsAnExpectedSideAndTurnInvalidAfter()
    {
        EngineHost.Reset();
        SlotController a = null, b = null;
        SlotControllerChecker checker = null;
        EngineHost.Build(() =>
        {
            // The checker is created first so each slot's onChanged can call its Check.
            checker = new GameObject("Checker").AddComponent<SlotControllerChecker>();
            SlotController NewSlot(string name)
            {
                var slot = new GameObject(name).AddComponent<SlotController>();
                EngineHost.Set(slot, "holderAnim", slot.gameObject.AddComponent<Animator>());
                // All eight transition clips get a 0.5 length, and each clip is named after the
                // field it fills.
                foreach (var clip in new[] { "topToBack", "topToFront", "frontToTop", "frontToBottom", "bottomToFront", "bottomToBack", "backToBottom", "backToTop" })
                    EngineHost.Set(slot, clip, new AnimationClip { name = clip, length = 0.5f });
                EngineHost.Set(slot, "cancelTime", 0.1f);
                // Every state change of a slot makes the checker re-evaluate all infos.
                TestScene.Field<UltEvent>(slot, "onChanged").AddPersistentCall(checker, nameof(SlotControllerChecker.Check));
                return slot;
            }
            a = NewSlot("A");
            b = NewSlot("B");
            // A is right only on Front; B is right on Bottom or on Back.
            EngineHost.Set(checker, "infos", new[] { SlotInfo(a, SlotController.State.Front), SlotInfo(b, SlotController.State.Bottom, SlotController.State.Back) });
        });
        // The counters attach after Build, so only calls made by the steps below are counted.
        var solved = Count(TestScene.Field<UltEvent>(checker, "onSolved"));
        var invalid = Count(TestScene.Field<UltEvent>(checker, "onInvalid"));

        // Not yet: A shows its front, B still its top; B's second turn comes while it turns and is ignored.
        a.ChangeStateForward();
        EngineHost.Step(30);
        Assert.Equal(0, solved.calls);
        // B turns backward from its top. Ten steps in, while it is still turning, a second
        // backward request is made; B still does not report Back right after it.
        b.ChangeStateBackward();
        EngineHost.Step(10);
        b.ChangeStateBackward();
        Assert.False(b.CheckState(SlotController.State.Back));
        Assert.Equal(0, solved.calls);
        // Once B finishes its one turn it shows Back, which completes both infos.
        EngineHost.Step(20);

        // Solved once B shows its back; turning A on makes it invalid.
        Assert.True(b.CheckState(SlotController.State.Back));
        Assert.Equal((1, 0), (solved.calls, invalid.calls));
        // A turns on past Front, so the checker reports invalid once, and solved stays at 1.
        a.ChangeStateForward();
        EngineHost.Step(30);
        Assert.Equal((1, 1), (solved.calls, invalid.calls));
        Assert.Empty(EngineHost.Exceptions);
    }
}
