/*
 * Tests essence regions, the wheel roller, several essence riddles, the Roottree reset, and the
 * cross hair's scan and apply flow in a hosted scene. A helper builds EssenceObjects with a box
 * collider, a renderer and one EssenceChange per kind. The changes sit on a separate changes
 * object, so an applied essence shows up as a material named after its kind. Each test resets
 * EngineHost, builds inside EngineHost.Build and steps the scene. It checks state through public
 * members or through fields read and written by name, and ends by asserting that no exceptions
 * were recorded.
 */
using UnityEngine;
using Xunit;

public class EssenceTests
{
    // An essence object with a renderer, a box collider and one essence change (material, ground options) per kind.
    private static EssenceObject NewEssenceObject(string name, Vector3 position, Essence start, params Essence[] kinds)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial();
        var obj = go.AddComponent<EssenceObject>();
        EngineHost.Set(obj, "defaultEssence", start);
        // The changes holder is a separate, unparented GameObject that holds only the
        // EssenceChange components.
        obj.changes = new GameObject(name + " changes");
        foreach (var kind in kinds)
        {
            var change = obj.changes.AddComponent<EssenceChange>();
            change.kind = kind;
            change.materials = new[] { NewMaterial() };
            change.materials[0].name = kind.name;
            change.groundOptions = ScriptableObject.CreateInstance<GroundOptions>();
        }
        return obj;
    }

    /// <summary>
    /// Each call returns a new Standard-shader material, so Assert.Same and name checks can tell
    /// the materials apart.
    /// </summary>
    private static Material NewMaterial() => new Material(Shader.Find("Standard"));

    private static Essence NewEssence(string name) => EngineHost.CreatePrefab(name).AddComponent<Essence>();

    [Fact]
    public void RegionsFillCycleAndApplyWithBordersMaterialsAndEffects()
    {
        EngineHost.Reset();
        Essence fire = null, water = null;
        EssenceObject stone = null;
        EssenceRegion region = null;
        RendererRegion rendererRegion = null;
        Renderer wall = null;
        ParticleSystem effect = null;
        // dry is named Dry so the wall's material can be recognised by name after the region is
        // cycled and cleared.
        Material dry = NewMaterial(), wet = NewMaterial(), layer = NewMaterial();
        dry.name = "Dry";
        EngineHost.Build(() =>
        {
            // The shared settings provide the border prefab, the force field controller whose
            // layers and ramp the border takes, and a 0.1 border size that is later read from the
            // stone's material.
            var settings = PlayerInfo.settings;
            settings.essenceBorder = EngineHost.CreatePrefab("Border");
            settings.essenceBorder.AddComponent<MeshRenderer>();
            var controller = EngineHost.CreatePrefab("Force Field").AddComponent<ForceFieldController>();
            controller.getRenderersInChildren = new GameObject("Renderers");
            controller.getRenderersInChildren.transform.SetParent(controller.transform);
            controller.materialLayers = new[] { layer };
            // A black-to-red ramp makes the last pixel of the generated _Ramp texture red, which
            // the assertion checks.
            controller.procedrualGradientRamp.colorKeys = new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.red, 1f) };
            settings.essenceBorderController = controller;
            settings.essenceVisuals = new RegionProperties.Visuals { borderSize = 0.1f };

            fire = NewEssence("Fire");
            water = NewEssence("Water");
            // The stone sits at x = 1, inside the region's sphere of radius 3 around the origin.
            // It starts with no essence and can take fire or water.
            stone = NewEssenceObject("Stone", new Vector3(1, 0, 0), null, fire, water);
            wall = new GameObject("Wall").AddComponent<MeshRenderer>();
            wall.gameObject.AddComponent<MeshFilter>();
            wall.sharedMaterial = dry;

            // The region is a trigger sphere of radius 3 at the origin; region.essence is asserted
            // to start as fire, the first of its kinds.
            var go = new GameObject("Region");
            var collider = go.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            collider.radius = 3;
            go.AddComponent<RegionProperties>();
            region = go.AddComponent<EssenceRegion>();
            region.kinds = new[] { fire, water };
            region.essences = new[] { stone };
            rendererRegion = go.AddComponent<RendererRegion>();
            EngineHost.Set(rendererRegion, "renderers", new[] { wall });
            // There are two material lists, wet then dry, for the one wall renderer; after one
            // Cycle and Clear, the wall's first material is expected to be named Dry.
            EngineHost.Set(rendererRegion, "materialLists", new[]
            {
                new RendererRegion.MaterialList { materials = new[] { wet } },
                new RendererRegion.MaterialList { materials = new[] { dry } },
            });

            effect = new GameObject("Effect").AddComponent<ParticleSystem>();
            // The effect is bound to the region; its emission is expected on at first and off 20
            // steps later.
            effect.gameObject.AddComponent<EssenceEffect>().region = region;
        });
        EngineHost.Step(3);

        // The region holds the stone, its material takes the region's values and the border has the force field's layers.
        Assert.Same(region, stone.region);
        Assert.Same(fire, region.essence);
        var material = stone.GetComponent<Renderer>().materials[0];
        Assert.True(material.IsKeywordEnabled("REGION"));
        // The vector is (0, 0, 0, 3): the region's origin position in xyz and its collider radius
        // 3 in w.
        Assert.Equal(new Vector4(0, 0, 0, 3), material.GetVector(ShaderID.regions[0]));
        Assert.Equal(0.1f, material.GetFloat(ShaderID.regionBorderSize));
        var border = Object.FindObjectOfType<ForceFieldController>().getRenderersInChildren.GetComponentInChildren<Renderer>();
        // The border is scaled to the sphere radius on every axis: 3 × Vector3.one.
        Assert.Equal(Vector3.one * 3, border.transform.localScale);
        var ramp = (Texture2D)border.sharedMaterials[0].GetTexture("_Ramp");
        Assert.Equal(Color.red, ramp.GetPixel(ramp.width - 1, 0));
        // An EssenceMap is expected on the wall, pointing at the RendererRegion.
        Assert.Same(rendererRegion, wall.GetComponent<EssenceMap>().region);

        // The effect marks the border it crossed, for a moment.
        Assert.True(effect.emission.enabled);
        EngineHost.Step(20);
        Assert.False(effect.emission.enabled);

        // Cycling turns the region to the next essence; clearing applies it to the stone and the wall.
        region.Cycle();
        rendererRegion.Cycle();
        Assert.Same(water, region.essence);
        // Clear on RegionProperties applies the region's water to the stone, whose first material
        // then starts with Water.
        region.GetComponent<RegionProperties>().Clear();
        EngineHost.Step(2);
        Assert.Same(water, stone.currentEssence);
        Assert.StartsWith("Water", stone.GetComponent<Renderer>().sharedMaterials[0].name);
        Assert.StartsWith("Dry", wall.sharedMaterials[0].name);

        // Switched off and on again, the region takes its stone back.
        region.enabled = false;
        Assert.Null(stone.region);
        region.enabled = true;
        Assert.Same(region, stone.region);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The input device a scene would give the player: always rolls forward.
    private sealed class ForwardInput : Controller
    {
        /// <summary>
        /// Each player update sets the movement to world forward, so the bale rolls along +z onto
        /// the boost platform.
        /// </summary>
        protected override void OnPlayerUpdate(Player player) => player.absoluteMovement = Vector3.forward;
    }

    /// <summary>
    /// Only the first value of each Speed differs; the speeds asserted later come from these
    /// values.
    /// </summary>
    private static RollSettings NewRollSettings(float move, float boost)
    {
        var settings = ScriptableObject.CreateInstance<RollSettings>();
        settings.speed = new PlayerUtilities.Speed(move, 1);
        settings.boostSpeed = new PlayerUtilities.Speed(boost, 1);
        return settings;
    }

    [Fact]
    public void WheelRollerEssenceSwapsSettingsAndGroundAndBoostsUntilMud()
    {
        EngineHost.Reset();
        DynamicWheelRoller roller = null;
        Ground floor = null;
        Essence hay = NewEssence("Hay");
        // With slow at 2 and 2 and fast at 4 and 8, the expected speeds are 2 before hay, 4 with
        // hay and 8 while boosting.
        RollSettings slow = NewRollSettings(2, 2), fast = NewRollSettings(4, 8);
        GroundOptions hayGround = ScriptableObject.CreateInstance<GroundOptions>(), mud = ScriptableObject.CreateInstance<GroundOptions>();
        mud.groundType = GroundOptions.GroundType.Mud;
        EngineHost.Build(() =>
        {
            PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            // The floor's centre is at y = -0.5 and its height is 1, so its top is at y = 0, where
            // the bale of radius 0.5 centred at y = 0.5 rests.
            floor = new GameObject("Floor").AddComponent<Ground>();
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 1, 100);
            // The boost trigger is centred at z = 6 and is 4 wide, 2 high and 1 deep; the bale is
            // later moved into it.
            var platform = new GameObject("Boost").AddComponent<BoxCollider>();
            platform.transform.position = new Vector3(0, 0.5f, 6);
            platform.isTrigger = true;
            platform.size = new Vector3(4, 2, 1);
            platform.gameObject.AddComponent<BoostPlatform>();

            var go = new GameObject("Bale");
            go.transform.position = new Vector3(0, 0.5f, 0);
            go.AddComponent<Rigidbody>();
            go.AddComponent<SphereCollider>().radius = 0.5f;
            go.AddComponent<DynamicBody>();
            go.AddComponent<Ground>();
            go.AddComponent<ForwardInput>();
            var obj = go.AddComponent<EssenceObject>();
            obj.changes = new GameObject("Bale changes");
            // The hay change carries the fast settings and hayGround; applying hay is expected to
            // swap both onto the roller.
            var change = obj.changes.AddComponent<WheelRollerEssenceChange>();
            change.kind = hay;
            change.groundOptions = hayGround;
            EngineHost.Set(change, "settings", fast);
            go.AddComponent<RollstrohballenEffekte>();
            roller = go.AddComponent<DynamicWheelRoller>();
            roller.settings = slow;
            // This flag makes mud end a boost; the last check expects speed 4 on mud after
            // ActivateBoost.
            roller.boostSettings.boostDeactivateInMud = true;
            EngineHost.Set(roller, "visualWheel", new GameObject("Wheel").transform);
            roller.GetComponent<Player>().device = go.GetComponent<ForwardInput>();
        });
        float speed = 0;
        // The dynamic call stores each value sent through speedSetter, so speed holds the latest
        // speed the roller set.
        TestScene.Field<UltEvents.UltEvent<float>>(roller, "speedSetter").DynamicCalls += value => speed = value;
        EngineHost.Step(10);
        Assert.True(roller.isGrounded);
        Assert.Equal(2, speed);

        // Hay makes the bale fast and its top hay ground.
        Assert.True(roller.essenceObject.TryChangeEssence(hay));
        Assert.Same(fast, roller.settings);
        Assert.Same(hayGround, roller.GetComponent<Ground>().standardOptions);
        EngineHost.Step(2);
        Assert.Equal(4, speed);

        // Over the boost platform it boosts; after leaving it the boost runs out, on mud it stops.
        roller.transform.position = new Vector3(0, 0.5f, 6);
        EngineHost.Step(5);
        Assert.Equal(8, speed);
        // With a 0.5 duration, DeactivateBoost lets the boost run out: the speed is still 8 after
        // 20 steps and back to 4 after 40.
        roller.boostSettings.duration = 0.5f;
        roller.DeactivateBoost();
        EngineHost.Step(20);
        Assert.Equal(8, speed);
        EngineHost.Step(20);
        Assert.Equal(4, speed);
        // The boost is turned on while the floor is switched to mud, and the speed stays at 4.
        roller.ActivateBoost();
        floor.SetGroundOptions(mud);
        EngineHost.Step(5);
        Assert.Equal(4, speed);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EssenceRiddlesFireWhenSolvedAndNotBefore()
    {
        EngineHost.Reset();
        // Ten digit essences serve the scoreboard; digits 1 to 3 also serve as the values one, two
        // and three in the sum riddles.
        var digits = new Essence[10];
        for (int i = 0; i < digits.Length; i++) digits[i] = NewEssence("Digit " + i);
        Essence one = digits[1], two = digits[2], three = digits[3];
        EssenceObject a = null, b = null, sum = null, socket = null, fountain = null, trigger = null, visitor = null, lone = null;
        EssenceScoreboard scoreboard = null;
        Counter equal = null, different = null, missing = null, domino = null, tree = null, entered = null, halfDomino = null;
        EngineHost.Build(() =>
        {
            PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            // A starts at 1, B at 2 and Sum at 1, and all three can take one, two or three.
            a = NewEssenceObject("A", new Vector3(0, 0, 20), one, one, two, three);
            b = NewEssenceObject("B", new Vector3(3, 0, 20), two, one, two, three);
            sum = NewEssenceObject("Sum", new Vector3(6, 0, 20), one, one, two, three);

            // The checker compares A and B whenever B applies an essence; with 1 and 2 at start,
            // onDifferent is expected once.
            var checker = new GameObject("Equality").AddComponent<EssenceEqualityChecker>();
            EngineHost.Set(checker, "essenceObjects", new[] { a, b });
            b.applyEvent.AddPersistentCall(checker, nameof(EssenceEqualityChecker.CheckEssences));
            equal = TestScene.CountCalls(new GameObject("Equal"), TestScene.Field<UltEvents.UltEvent>(checker, "onEqual"));
            different = TestScene.CountCalls(new GameObject("Different"), TestScene.Field<UltEvents.UltEvent>(checker, "onDifferent"));

            // three is missing from A, B and Sum at start. onMissing is expected to keep firing
            // while that holds and to stop once Sum takes three.
            var missingChecker = new GameObject("Missing").AddComponent<MissingEssenceChecker>();
            missingChecker.essenceObjects = new[] { a, b, sum };
            missingChecker.essences = new[] { three };
            missing = TestScene.CountCalls(missingChecker.gameObject, missingChecker.onMissing);

            // The domino's timer runs for 10, with separate tick and end audio sources.
            var dominoGo = new GameObject("Domino");
            var timer = dominoGo.AddComponent<Timer>();
            EngineHost.Set(timer, "time", 10);
            EngineHost.Set(timer, "tick", dominoGo.AddComponent<AudioSource>());
            EngineHost.Set(timer, "end", dominoGo.AddComponent<AudioSource>());
            // The segment checks Sum against A plus B, using the position of each essence in one,
            // two, three as its value.
            var controller = dominoGo.AddComponent<DominoSegmentController>();
            EngineHost.Set(controller, "sum", sum);
            EngineHost.Set(controller, "add1", a);
            EngineHost.Set(controller, "add2", b);
            EngineHost.Set(controller, "essences", new[] { one, two, three });
            EngineHost.Set(controller, "timer", timer);
            EngineHost.Set(controller, "anim", dominoGo.AddComponent<Animator>());
            EngineHost.Set(controller, "startClip", new AnimationClip { name = "Fall" });
            domino = TestScene.CountCalls(dominoGo, TestScene.Field<UltEvents.UltEvent>(controller, "onFinish"));
            // This segment has no add2, so it checks lone against A alone: lone starts at 2 and A
            // is 1, so it is solved only when lone becomes one.
            var half = new GameObject("Half domino").AddComponent<DominoSegmentController>();
            lone = NewEssenceObject("Lone sum", new Vector3(18, 0, 20), two, one, two, three);
            EngineHost.Set(half, "sum", lone);
            EngineHost.Set(half, "add1", a);
            EngineHost.Set(half, "essences", new[] { one, two, three });
            EngineHost.Set(half, "timer", timer);
            EngineHost.Set(half, "anim", half.gameObject.AddComponent<Animator>());
            EngineHost.Set(half, "startClip", new AnimationClip { name = "Fall" });
            halfDomino = TestScene.CountCalls(half.gameObject, TestScene.Field<UltEvents.UltEvent>(half, "onFinish"));

            var treeGo = new GameObject("Roottree");
            var roottree = treeGo.AddComponent<Roottree>();
            // One plate holds two sockets, with two as the active essence, and needs one active
            // socket to be solved.
            socket = NewEssenceObject("Socket", new Vector3(9, 0, 20), one, one, two);
            var other = NewEssenceObject("Socket 2", new Vector3(12, 0, 20), one, one, two);
            var plate = new GameObject("Plate").AddComponent<RoottreePlate>();
            plate.transform.SetParent(treeGo.transform);
            EngineHost.Set(plate, "sockets", new[] { socket, other });
            EngineHost.Set(plate, "activeEssence", two);
            EngineHost.Set(plate, "inactiveEssence", one);
            EngineHost.Set(plate, "solutionCount", 1);
            EngineHost.Set(roottree, "plates", new[] { plate });
            tree = TestScene.CountCalls(treeGo, TestScene.Field<UltEvents.UltEvent>(roottree, "solutionEvent"));

            // The fountain starts as stone (three) with isDown true; changing it to wood (two) is
            // expected to clear isDown.
            fountain = NewEssenceObject("Fountain", new Vector3(15, 0, 20), three, two, three);
            var animator = fountain.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController();
            animator.runtimeAnimatorController.AddParameter("isDown", AnimatorControllerParameterType.Bool);
            animator.SetBool("isDown", true);
            var fountainRiddle = fountain.gameObject.AddComponent<Fountain>();
            EngineHost.Set(fountainRiddle, "animator", animator);
            EngineHost.Set(fountainRiddle, "woodEssence", two);
            EngineHost.Set(fountainRiddle, "stoneEssence", three);

            // The trigger holds two and reacts once to another object holding three. The kinematic
            // visitor stands at the same position and becomes three later.
            trigger = NewEssenceObject("Trigger", new Vector3(0, 0, 40), two, two);
            trigger.GetComponent<BoxCollider>().isTrigger = true;
            var triggerEvent = trigger.gameObject.AddComponent<EssenceTriggerEvent>();
            EngineHost.Set(triggerEvent, "own", new[] { two });
            EngineHost.Set(triggerEvent, "other", new[] { three });
            EngineHost.Set(triggerEvent, "onceOnly", true);
            entered = TestScene.CountCalls(trigger.gameObject, TestScene.Field<UltEvents.UltEvent>(triggerEvent, "onEnter"));
            visitor = NewEssenceObject("Visitor", new Vector3(0, 0, 40), one, one, three);
            visitor.gameObject.AddComponent<Rigidbody>().isKinematic = true;

            var board = new GameObject("Scoreboard");
            scoreboard = board.AddComponent<EssenceScoreboard>();
            // Two digit objects can each show any of the ten digits.
            var digitObjects = new[] { NewEssenceObject("D0", new Vector3(0, 0, 60), null, digits), NewEssenceObject("D1", new Vector3(3, 0, 60), null, digits) };
            EngineHost.Set(scoreboard, "essences", digits);
            EngineHost.Set(scoreboard, "digits", digitObjects);
        });
        EngineHost.Step(5);
        // At start nothing is solved, and only the difference between A and B has been reported.
        Assert.Equal(0, equal.calls + domino.calls + tree.calls + entered.calls);
        Assert.Equal(1, different.calls);
        Assert.True(fountain.GetComponent<Animator>().GetBool("isDown"));

        // Not yet: 2 is not 1 + 2.
        Assert.True(sum.TryChangeEssence(two));
        EngineHost.Step(70);
        Assert.Equal(0, domino.calls);
        // The missing count is recorded here so the later check can prove it stopped growing once
        // three appeared.
        int missingCalls = missing.calls;
        Assert.True(missingCalls > 0);

        // Solved: 3 = 1 + 2 (three is no longer missing), equal essences, one plate socket active, wood raises the fountain,
        // the visitor's essence meets the trigger's.
        Assert.True(sum.TryChangeEssence(three));
        EngineHost.Step(5);
        Assert.Equal(1, domino.calls);
        // A segment with one addend only: 1 = 1.
        Assert.True(lone.TryChangeEssence(one));
        EngineHost.Step(5);
        Assert.Equal(1, halfDomino.calls);
        // A and B both become one, so the equality check fires onEqual.
        Assert.True(b.TryChangeEssence(one));
        Assert.True(socket.TryChangeEssence(two));
        Assert.True(fountain.TryChangeEssence(two));
        Assert.True(visitor.TryChangeEssence(three));
        EngineHost.Step(5);
        // The domino is still at 1, so it did not fire again after being solved.
        Assert.Equal((1, 1, 1, 1), (equal.calls, tree.calls, entered.calls, domino.calls));
        Assert.Equal(missingCalls, missing.calls);
        Assert.False(fountain.GetComponent<Animator>().GetBool("isDown"));

        // The scoreboard shows a number in its digit essences.
        scoreboard.number = 12;
        Assert.Equal(12u, scoreboard.number);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RoottreeIsSolvedAfterAFullReset()
    {
        EngineHost.Reset();
        // Each socket can be off or on, and starts off.
        Essence off = NewEssence("Off"), on = NewEssence("On");
        var sockets = new EssenceObject[4];
        Roottree roottree = null;
        EngineHost.Build(() =>
        {
            PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            roottree = new GameObject("Roottree").AddComponent<Roottree>();
            EngineHost.Set(roottree, "treeAnim", roottree.gameObject.AddComponent<Animator>());
            var plates = new RoottreePlate[2];
            // Plate i owns sockets 2i and 2i + 1, placed 3 units apart on x; each plate needs one
            // active socket.
            for (int i = 0; i < 2; i++)
            {
                plates[i] = new GameObject("Plate" + i).AddComponent<RoottreePlate>();
                plates[i].transform.SetParent(roottree.transform);
                for (int j = 2 * i; j < 2 * i + 2; j++)
                    sockets[j] = NewEssenceObject("Socket" + j, new Vector3(3 * j, 0, 0), off, off, on);
                EngineHost.Set(plates[i], "sockets", new[] { sockets[2 * i], sockets[2 * i + 1] });
                EngineHost.Set(plates[i], "activeEssence", on);
                EngineHost.Set(plates[i], "inactiveEssence", off);
                EngineHost.Set(plates[i], "solutionCount", 1);
            }
            EngineHost.Set(roottree, "plates", plates);
        });
        var solved = TestScene.CountCalls(new GameObject("Solved"), TestScene.Field<UltEvents.UltEvent>(roottree, "solutionEvent"));
        var reset = TestScene.CountCalls(new GameObject("Reset"), TestScene.Field<UltEvents.UltEvent>(roottree, "resetEvent"));
        EngineHost.Step(5);

        // every socket active: the tree resets them all; then one active socket on each plate solves it
        void Activate(params int[] which) { foreach (var i in which) { sockets[i].TryChangeEssence(on); EngineHost.Step(70); } }
        // With all four sockets on, the tree is expected to reset and set every socket back to
        // off.
        Activate(0, 1, 2, 3);
        Assert.NotEqual(0, reset.calls);
        Assert.All(sockets, socket => Assert.Same(off, socket.currentEssence));
        int resets = reset.calls;
        // Turning on sockets 0 and 2 gives one active socket per plate: one solve and no further
        // reset.
        Activate(0, 2);
        Assert.Equal((resets, 1), (reset.calls, solved.calls));
        Assert.Empty(EngineHost.Exceptions);
    }

    private static T NewUI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    private static EssenceIcon NewIcon(string name, Transform parent)
    {
        var icon = NewUI<EssenceIcon>(name, parent);
        foreach (var layer in new[] { "basis", "left", "center", "right" })
            EngineHost.Set(icon, layer, NewUI<UnityEngine.UI.Image>(layer, icon.transform));
        return icon;
    }

    private static Cross NewCross(GameObject go)
    {
        var cross = go.AddComponent<Cross>();
        EngineHost.Set(cross, "cross", NewUI<UnityEngine.UI.Image>("Cross", go.transform));
        EngineHost.Set(cross, "overlay", NewUI<UnityEngine.UI.Image>("Overlay", go.transform));
        EngineHost.Set(cross, "axisRotator", go.AddComponent<AxisRotator>());
        return cross;
    }

    private static GameObject NewLine(string name)
    {
        var line = EngineHost.CreatePrefab(name);
        line.AddComponent<ParticleSystem>();
        return line;
    }

    [Fact]
    public void CrossHairScansAnEssenceIntoTheInventoryAndAppliesIt()
    {
        EngineHost.Reset();
        Essence leaf = NewEssence("Leaf"), rock = NewEssence("Rock");
        // A 1 × 1 sprite serves as leaf's basis icon; the preview icon is expected to show this
        // exact sprite.
        var leafSprite = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGB24, false), new Rect(0, 0, 1, 1), Vector2.zero);
        leaf.colored.basis = leafSprite;
        // The explosion prefab is named Leaves, so applying leaf is expected to leave a
        // Leaves(Clone) in the scene.
        leaf.explosionEffect = EngineHost.CreatePrefab("Leaves");
        Transform camera = null;
        FloatingPlayer player = null;
        CrossHair crossHair = null;
        EssenceUI ui = null;
        EssenceObject bush = null, stone = null;
        Counter scanned = null, applied = null;
        EngineHost.Build(() =>
        {
            Savegame.self = new Savegame("Test", new SaveLocation());
            var settings = PlayerInfo.settings;
            settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            var rockTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            settings.textureEssenceMappings = ScriptableObject.CreateInstance<TextureEssenceMappings>();
            // The single mapping ties rockTexture to rock; the rock wall uses that texture, so
            // focusing it previews rock.
            EngineHost.Set(settings.textureEssenceMappings, "mappings", new[] { new Utilities.TextureMapping<Essence> { textures = new Texture[] { rockTexture }, value = rock } });

            player = new GameObject("Player").AddComponent<FloatingPlayer>();
            camera = new GameObject("Camera").transform;
            // The camera stands at x = 0, z = -5, and the bush is 10 units ahead at z = 5 on the
            // same x and height.
            camera.position = new Vector3(0, 1, -5);
            var controller = camera.gameObject.AddComponent<PlayerCameraController>();
            controller.enabled = false;

            var canvas = new GameObject("Canvas").transform;
            // The cross hair needs its single and multi crosses, scan and apply line prefabs with
            // particle systems, and an apply hit prefab.
            crossHair = NewUI<CrossHair>("Cross Hair", canvas);
            EngineHost.Set(crossHair, "cross", NewCross(crossHair.gameObject));
            var multiCross = EngineHost.CreatePrefab("Multi Cross");
            EngineHost.Set(crossHair, "multiCross", NewCross(multiCross));
            EngineHost.Set(crossHair, "scanLine", NewLine("Scan Line"));
            EngineHost.Set(crossHair, "applyLine", NewLine("Apply Line"));
            EngineHost.Set(crossHair, "applyHit", EngineHost.CreatePrefab("Apply Hit"));

            var info = new GameObject("Player Info").AddComponent<PlayerInfo>();
            EngineHost.Set(info, "players", new[] { new PlayerInfo.Data { player = player, camera = camera.gameObject.AddComponent<Camera>(), cameraController = controller, crossHair = crossHair } });

            // The EssenceUI sits under a faded canvas group, with one preview icon and one
            // collected icon; the inventory refers to it.
            var fader = NewUI<CanvasGroup>("Essence", canvas).gameObject.AddComponent<CanvasGroupFader>();
            ui = NewUI<EssenceUI>("Essence UI", fader.transform);
            EngineHost.Set(ui, "previewIcon", NewIcon("Preview", ui.transform));
            EngineHost.Set(ui, "collectedIcons", new[] { NewIcon("Collected", ui.transform) });
            EngineHost.Set(ui, "powerBar", NewUI<UnityEngine.UI.RectMask2D>("Power", ui.transform));
            EngineHost.Set(ui, "highlight", NewUI<CanvasGroup>("Highlight", ui.transform));
            var inventory = NewUI<Inventory>("Inventory", canvas);
            EngineHost.Set(inventory, "essenceUI", ui);
            EngineHost.Set(inventory, "coinCountText", NewUI<TMPro.TextMeshProUGUI>("Coins", canvas));
            EngineHost.Set(inventory, "shortcuts", new GameObject("Shortcuts"));
            var endurance = NewUI<CanvasGroup>("Endurance", canvas).gameObject.AddComponent<CanvasGroupFader>();
            EngineHost.Set(inventory, "enduranceFader", endurance);

            // The bush holds leaf and has no changes. The stone starts empty with a leaf change
            // and a Ground, so applying leaf swaps its material and ground options.
            bush = NewEssenceObject("Bush", new Vector3(0, 1, 5), leaf);
            scanned = TestScene.CountCalls(bush.gameObject, TestScene.Field<UltEvents.UltEvent>(bush, "scanEvent"));
            stone = NewEssenceObject("Stone", new Vector3(10, 1, 5), null, leaf);
            stone.gameObject.AddComponent<Ground>();
            applied = TestScene.CountCalls(stone.gameObject, stone.applyEvent);

            // The wall has no EssenceObject and is known only through its main texture,
            // rockTexture.
            var wall = new GameObject("Rock Wall");
            wall.transform.position = new Vector3(20, 1, 5);
            wall.AddComponent<BoxCollider>();
            wall.AddComponent<MeshFilter>().mesh = new Mesh();
            wall.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial();
            wall.GetComponent<Renderer>().sharedMaterial.mainTexture = rockTexture;
        });
        EngineHost.Step(5);

        // The cross hair focuses the bush: its essence is previewed; scanning takes it into the inventory.
        Assert.Same(leaf, Inventory.preview);
        Assert.Same(leafSprite, TestScene.Field<EssenceIcon>(ui, "previewIcon").GetComponentInChildren<UnityEngine.UI.Image>().sprite);
        // After shooting and 60 steps, leaf is in the inventory, the bush's scanEvent has fired
        // once, and the collected icon is shown.
        crossHair.Shoot(player);
        EngineHost.Step(60);
        Assert.Same(leaf, Inventory.essence);
        Assert.Equal(1, scanned.calls);
        Assert.True(TestScene.Field<EssenceIcon[]>(ui, "collectedIcons")[0].gameObject.activeSelf);

        // Applying it to the stone: the region fills, then the stone takes the essence with its change and effects.
        camera.position = player.transform.position = new Vector3(10, 1, -5);
        crossHair.SetApplyMode(true);
        EngineHost.Step(5);
        crossHair.Shoot(player);
        // 180 steps cover the apply, after which the stone holds leaf, its applyEvent has fired
        // once, and no apply is pending.
        EngineHost.Step(180);
        Assert.Same(leaf, stone.currentEssence);
        Assert.Equal(1, applied.calls);
        Assert.StartsWith("Leaf", stone.GetComponent<Renderer>().sharedMaterials[0].name);
        Assert.NotNull(stone.GetComponent<Ground>().standardOptions);
        // The stone's ground options come from its leaf change and are not the default ground.
        Assert.NotSame(PlayerInfo.settings.defaultGround, stone.GetComponent<Ground>().standardOptions);
        Assert.NotNull(GameObject.Find("Leaves(Clone)"));
        Assert.Equal(0u, PlayerInfo.applying);

        // A plain surface is scanned through its texture's essence; its texture lights up when focused, first and again.
        crossHair.SetApplyMode(false);
        // At x = 20 the wall is ahead; its texture's essence, rock, becomes the preview, and
        // _Light4 on its material is 1.
        camera.position = player.transform.position = new Vector3(20, 1, -5);
        EngineHost.Step(5);
        Assert.Same(rock, Inventory.preview);
        Assert.Equal(1f, GameObject.Find("Rock Wall").GetComponent<Renderer>().materials[0].GetFloat("_Light4"));
        // Looking away at x = 30 and back again shows that focusing the wall a second time sets
        // _Light4 to 1 again.
        camera.position = player.transform.position = new Vector3(30, 1, -5);
        EngineHost.Step(3);
        camera.position = player.transform.position = new Vector3(20, 1, -5);
        EngineHost.Step(3);
        Assert.Equal(1f, GameObject.Find("Rock Wall").GetComponent<Renderer>().materials[0].GetFloat("_Light4"));
        Assert.Empty(EngineHost.Exceptions);
    }
}
