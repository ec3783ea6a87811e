/*
 * Builds small scenes through EngineHost and checks that puzzles and enemies reach the states
 * their rules call for. Private serialized fields are filled by name with EngineHost.Set, and
 * UltEvent links are added as persistent calls. Frames are advanced with EngineHost.Step, and
 * assertions are made on the component state that results. Each test starts with EngineHost.Reset
 * and sets the static flags it depends on by hand. Objects made inside the Build callback are
 * captured into locals declared beforehand, so the assertions can reach them afterwards.
 * TestScene.CountCalls counts how often an event fires, and every test ends by requiring
 * EngineHost.Exceptions to be empty.
 */
using UltEvents;
using UnityEngine;
using Xunit;

public class PuzzleEnemyTests
{
    /// <summary>
    /// Makes a named object at a world position with a BoxCollider of the default unit size.
    /// Trigger true gives a volume that things pass into, as the holes and spikes use. False gives
    /// a solid body, as the ground, balls and hit bodies use. The ground pieces are scaled up
    /// afterwards.
    /// </summary>
    static GameObject Box(string name, Vector3 position, bool trigger)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    // A kinematic 2D player: the simplest Player to find, to hurt, or to steer by a Controller on its object.
    static Player2D Walker(string name, Vector3 position)
    {
        // The collider is solid, so the walker can stand on a ground box and be hit by a trigger
        // such as the chestnut's spikes.
        var go = Box(name, position, false);
        // Kinematic, so the body is moved only by code; the route test relies on this when it
        // places the walker directly by setting its position.
        go.AddComponent<Rigidbody>().isKinematic = true;
        var looks = ScriptableObject.CreateInstance<Player2DMaterials>();
        // One material with a null shader is assigned to the renderer and to all three looks, so
        // any change of look leaves the renderer on that same material.
        looks.idle = looks.run = looks.jump = go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        var walker = go.AddComponent<Player2D>();
        // Player2D's renderer and materials are filled here by field name, because AddComponent
        // alone leaves them empty.
        EngineHost.Set(walker, "renderer", go.GetComponent<MeshRenderer>());
        EngineHost.Set(walker, "materials", looks);
        return walker;
    }

    /// <summary>
    /// Runs three puzzles in one scene: a board-and-ball order, a gear chain ending in a water
    /// wheel, and a pair of symbol wheels. The asserts check that each puzzle only reports success
    /// once its own condition holds.
    /// </summary>
    [Fact]
    public void PuzzlesAreSolvedByTheirRuleAndNotBefore()
    {
        EngineHost.Reset();
        // ActivateBretter.isActive is static, so a value left by an earlier run would carry into
        // this scene; it is cleared here before the boards are built.
        ActivateBretter.isActive = false;
        ActivateButton button = null;
        GameObject win = null;
        var balls = new BretterKugel[3];
        var holes = new Collider[3];
        GearManager gears = null;
        GearBehavior firstGear = null;
        GameObject block = null;
        AxisRotator lastGear = null;
        WheelMatcher matcher = null;
        Transform[] wheels = { null, null };
        EngineHost.Build(() =>
        {
            // the board-and-ball order: three balls must lie in holes 2, 3 and 1
            var bretter = new GameObject("Bretter");
            button = bretter.AddComponent<ActivateButton>();
            var activate = bretter.AddComponent<ActivateBretter>();
            // Pressing the button runs ActivateBretter.Activate through this persistent call, and
            // a second press retracts the boards again.
            TestScene.Field<UltEvent>(button, "onActivate").AddPersistentCall(activate, "Activate");
            win = new GameObject("Win");
            win.SetActive(false);
            for (int i = 0; i < 3; i++)
                holes[i] = Box("Hole" + i, new Vector3(i * 3, 0, 0), true).GetComponent<Collider>();
            var contexts = new BretterContext[3];
            for (int i = 0; i < 3; i++)
            {
                // Each ball starts at z ten above its own column, outside every hole.
                var ball = Box("Kugel" + i, new Vector3(i * 3, 0, 10), false);
                ball.AddComponent<Rigidbody>().isKinematic = true;
                balls[i] = ball.AddComponent<BretterKugel>();
                // All balls share the same hole array. The asserts show that `current` reports the
                // hole index plus one, and zero for no hole.
                EngineHost.Set(balls[i], "holes", holes);
                // A ball entering a hole runs CheckCorrectness, which compares the positions
                // against the order.
                TestScene.Field<UltEvent>(balls[i], "onHole").AddPersistentCall(activate, "CheckCorrectness");
                // Each context pairs a board animator with its ball and that ball's own animator.
                contexts[i] = new BretterContext { animator = new GameObject("Brett").AddComponent<Animator>(), kugel = balls[i], kugelAnimator = ball.AddComponent<Animator>() };
            }
            EngineHost.Set(activate, "bretter", contexts);
            EngineHost.Set(activate, "win", win);

            // the gear chain: the first gear set by hand, the second by the scene, the water wheel once unblocked
            gears = new GameObject("Gears").AddComponent<GearManager>();
            lastGear = new GameObject("Wheel").AddComponent<AxisRotator>();
            // Three gear sets, where only the last one holds a rotator, the wheel whose speed is
            // checked at the end. The first two sets are left empty.
            gears.gearSets = new[] { new GearManager.GearSet(), new GearManager.GearSet(), new GearManager.GearSet { gears = new[] { lastGear } } };
            gears.gearSets[0].gears = gears.gearSets[1].gears = new AxisRotator[0];
            EngineHost.Set(gears, "startGears", new AxisRotator[0]);
            firstGear = new GameObject("Gear").AddComponent<GearBehavior>();
            EngineHost.Set(firstGear, "manager", gears);
            block = new GameObject("Block");
            // The shaker starts disabled; the test expects the water-wheel check to enable it
            // while the block is still there.
            block.AddComponent<ObjectShaker>().enabled = false;
            var check = new GameObject("Check").AddComponent<WasserRadCheck>();
            EngineHost.Set(check, "manager", gears);
            EngineHost.Set(check, "blockRad", block);

            // the Upstream wheels: symbols 1 and 2 of 6
            matcher = new GameObject("Matcher").AddComponent<WheelMatcher>();
            wheels[0] = new GameObject("W0").transform;
            wheels[1] = new GameObject("W1").transform;
            EngineHost.Set(matcher, "wheels", wheels);
            EngineHost.Set(matcher, "wheelSymbols", new uint[] { 1, 2 });
        });
        // Each counter is attached to an object and counts the calls of one event. The unmatch
        // counter lives on the first wheel's object but counts the matcher's onUnmatch event.
        var finished = TestScene.CountCalls(gears.gameObject, TestScene.Field<UltEvent>(gears, "onFinish"));
        var matched = TestScene.CountCalls(matcher.gameObject, TestScene.Field<UltEvent>(matcher, "onMatch"));
        var unmatched = TestScene.CountCalls(wheels[0].gameObject, TestScene.Field<UltEvent>(matcher, "onUnmatch"));

        // Puts every ball back at its start and lets two frames pass, then drops ball i onto
        // hole[i] and lets two more frames pass. Each roll therefore begins with no ball in a
        // hole. For example, Roll(1, 2, 0) sends ball 0 to (3, 0, 0), ball 1 to (6, 0, 0) and ball
        // 2 to (0, 0, 0).
        void Roll(params int[] hole)
        {
            for (int i = 0; i < 3; i++)
                balls[i].transform.position = new Vector3(i * 3, 0, 10);
            EngineHost.Step(2);
            for (int i = 0; i < 3; i++)
                balls[i].transform.position = holes[hole[i]].transform.position;
            EngineHost.Step(2);
        }

        Roll(1, 2, 1);                       // before the boards run, no hole counts
        Assert.Equal(new[] { 0, 0, 0 }, System.Array.ConvertAll(balls, b => b.current));
        // The first press starts the boards, and 150 frames are allowed for them to run before
        // balls are rolled again.
        button.Press();
        EngineHost.Step(150);
        Roll(1, 2, 1);
        // With holes 1, 2 and 1 the values read 2, 3 and 2, which is each index plus one. The
        // order needs 2, 3 and 1, so the win object stays inactive.
        Assert.Equal(new[] { 2, 3, 2 }, System.Array.ConvertAll(balls, b => b.current));
        Assert.False(win.activeSelf);
        button.Press();                      // retract: the balls fall, go back and the boards run again
        // The 360 frames cover the retract, the balls' return and the boards running again.
        // Afterwards every value is back to zero and ball 0 stands at its start (0, 0, 10).
        EngineHost.Step(360);
        Assert.Equal(new[] { 0, 0, 0 }, System.Array.ConvertAll(balls, b => b.current));
        Assert.Equal(new Vector3(0, 0, 10), balls[0].transform.position);
        // Holes 1, 2 and 0 give the values 2, 3 and 1, which matches the order, so the win object
        // becomes active.
        Roll(1, 2, 0);
        Assert.True(win.activeSelf);

        // The first gear is started by hand and the second set is marked solved directly. That
        // leaves only the water wheel, which still has its block.
        firstGear.Activate();
        gears.SetSolved(1, true);
        EngineHost.Step(3);
        // While the block exists, onFinish has not fired, and the check has enabled the block's
        // shaker.
        Assert.Equal(0, finished.calls);
        Assert.True(block.GetComponent<ObjectShaker>().enabled);
        // Removing the block lets the chain finish: onFinish fires exactly once and the last gear
        // turns at speed one.
        Object.Destroy(block);
        EngineHost.Step(3);
        Assert.Equal(1, finished.calls);
        Assert.Equal(1f, lastGear.speed);

        // Turning only the first wheel is not enough for a match.
        wheels[0].rotation = Quaternion.Euler(-75, 0, 0);
        EngineHost.Step(2);
        Assert.Equal(0, matched.calls);
        // Once the second wheel is turned as well, both symbols line up and onMatch fires once.
        wheels[1].rotation = Quaternion.Euler(-135, 0, 0);
        EngineHost.Step(2);
        Assert.Equal(1, matched.calls);
        // Turning the first wheel back raises onUnmatch once, and the matcher ends up disabled.
        wheels[0].rotation = Quaternion.identity;
        EngineHost.Step(2);
        Assert.Equal(1, unmatched.calls);
        Assert.False(matcher.enabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Checks that a chestnut finds a player, walks to it and hurts it with its spikes. Each of
    /// three hits then moves it from Hull to Shell to Naked to dead, and onDeath fires once.
    /// </summary>
    [Fact]
    public void ChestnutFindsThePlayerHitsItAndLosesItsHatAndShellBeforeItDies()
    {
        EngineHost.Reset();
        PlayerInfo.blocked = false;                  // a dialog of another test may have left the players blocked
        Chestnut nut = null;
        Player2D hero = null;
        EnemeyDamageable heroLives = null;
        Attackable nutBody = null;
        GameObject hat = null;
        EngineHost.Build(() =>
        {
            // The default ground options and a 40 by 40 floor give both the hero and the chestnut
            // something to stand on.
            PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            Box("Ground", new Vector3(0, -0.5f, 0), false).transform.localScale = new Vector3(40, 1, 40);
            // The hero stands at x eight and the chestnut at x zero. The chestnut's detector
            // sphere, with radius twelve, reaches that far.
            hero = Walker("Hero", new Vector3(8, 0.5f, 0));
            // Fifty lives make the hero last while the chestnut closes in. The test only needs the
            // count to drop below fifty.
            heroLives = hero.gameObject.AddComponent<EnemeyDamageable>();
            heroLives.maxLives = 50;
            hero.damageable = heroLives;
            // The hero needs an Attackable so the chestnut's spikes have something to hit.
            hero.gameObject.AddComponent<Attackable>();

            var go = Box("Chestnut", new Vector3(0, 0.5f, 0), false);
            // A yaw of 90 degrees turns the chestnut's forward to +x, toward the hero.
            go.transform.rotation = Quaternion.Euler(0, 90, 0);
            var model = new GameObject("Model");
            model.transform.SetParent(go.transform, false);
            var follow = go.AddComponent<FollowInput>();
            EngineHost.Set(follow, "speed", 3f);
            nut = go.AddComponent<Chestnut>();
            EngineHost.Set(nut, "animator", go.AddComponent<Animator>());
            EngineHost.Set(nut, "_offsetTransform", model.transform);
            // Every state gets the same speed, so the movement checks do not depend on which state
            // the chestnut is in.
            foreach (var speed in new[] { "hullSpeed", "shellSpeed", "hatSpeed", "nakedSpeed" })
                EngineHost.Set(nut, speed, new PlayerUtilities.Speed(2, 1));
            EngineHost.Set(nut, "stunStars", new GameObject("Stars"));
            hat = new GameObject("Hat");
            EngineHost.Set(nut, "hat", hat.transform);
            EngineHost.Set(nut, "shell", new GameObject("Shell").transform);
            // The spikes are a trigger child at the chestnut's center, carrying its Attacker.
            var spikes = Box("Spikes", Vector3.zero, true);
            spikes.transform.SetParent(go.transform, false);
            EngineHost.Set(nut, "attacker", spikes.AddComponent<Attacker>());
            // The body is a solid child with the Attackable. Hits on it are what the test uses to
            // strip the chestnut.
            var body = Box("Body", Vector3.zero, false);
            body.transform.SetParent(go.transform, false);
            nutBody = body.AddComponent<Attackable>();
            EngineHost.Set(nut, "attackable", nutBody);
            var detector = new GameObject("Detector").AddComponent<SphereCollider>();
            detector.isTrigger = true;
            detector.radius = 12;
            detector.transform.SetParent(go.transform, false);
            // The detector reports players to the chestnut, which is the only entry in its players
            // list.
            EngineHost.Set(detector.gameObject.AddComponent<PlayerDetector>(), "players", new Player[] { nut });
        });
        var died = TestScene.CountCalls(nut.gameObject, TestScene.Field<UltEvent>(nut, "onDeath"));

        EngineHost.Step(20);
        Assert.Equal(hero, nut.target);
        Assert.Equal(Chestnut.State.Hull, nut.state);
        // Steps one frame at a time, for at most 400 frames, until the hero's lives change.
        for (int i = 0; i < 400 && heroLives.currentLives == 50; i++)
            EngineHost.Step(1);
        Assert.True(heroLives.currentLives < 50);    // it walked up to the player and its spikes hit
        // The chestnut started at x zero and now stands past x six, so it moved toward the hero at
        // x eight.
        Assert.True(nut.transform.position.x > 6);

        // The first hit leaves the chestnut in its shell and hides the hat.
        nutBody.Attack(hero, new Attacker.Data(1));
        Assert.Equal(Chestnut.State.Shell, nut.state);
        Assert.False(hat.activeSelf);
        // Ninety frames pass between hits before the next hit is dealt.
        EngineHost.Step(90);
        nutBody.Attack(hero, new Attacker.Data(1));
        Assert.False(nut.dead);
        Assert.Equal(Chestnut.State.Naked, nut.state);   // the shell comes off
        EngineHost.Step(90);
        // The third hit kills it, and onDeath is counted exactly once.
        nutBody.Attack(hero, new Attacker.Data(1));
        Assert.True(nut.dead);
        Assert.Equal(1, died.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Drives the Stampfer boss fight. Its melee ends after the set number of punches, and hits
    /// outside the hurt phase go to the shield. Three hurt hits take its three lives, with the
    /// second one starting phase three and the last one defeating it.
    /// </summary>
    [Fact]
    public void StampferGoesThroughItsPhasesToItsDefeat()
    {
        EngineHost.Reset();
        // stampferDead is static, so it is cleared before the fight is built.
        StampferHealth.stampferDead = false;
        StampferFight fight = null;
        StampferHealth health = null;
        GameObject lavafall = null, kristall = null;
        Animator body = null;
        EngineHost.Build(() =>
        {
            // Local helper that makes a named object carrying an Animator.
            Animator Anim(string name) => new GameObject(name).AddComponent<Animator>();
            fight = new GameObject("Fight").AddComponent<StampferFight>();
            body = Anim("Stampfer");
            EngineHost.Set(fight, "stampferAnimator", body);
            // With two punches, the melee is still running after 200 frames and has ended in Wait
            // by 300 frames.
            EngineHost.Set(fight, "punchCount", 2);
            var phases = new GameObject("Phases").AddComponent<StampferPhases>();
            var skin = phases.gameObject.AddComponent<SkinnedMeshRenderer>();
            // Two empty material slots on the body renderer that StampferPhases is given.
            skin.materials = new Material[2];
            EngineHost.Set(phases, "stampferBody", skin);
            health = new GameObject("Health").AddComponent<StampferHealth>();
            health.gameObject.AddComponent<DelayedEvent>();
            lavafall = Anim("Lavafall").gameObject;
            // The lava fall starts inactive and the crystal starts active; the second hurt hit
            // should swap them.
            lavafall.SetActive(false);
            kristall = new GameObject("Kristall");
            // maxLifes is set as a byte to match the field's type; three lives means three hurt
            // hits are needed.
            EngineHost.Set(health, "maxLifes", (byte)3);
            EngineHost.Set(health, "plateBack", Anim("Plate"));
            EngineHost.Set(health, "stampferAnim", body);
            EngineHost.Set(health, "stampferPhase", phases);
            EngineHost.Set(health, "lavafall", lavafall);
            EngineHost.Set(health, "fallkristall", kristall);
            EngineHost.Set(health, "healthBar", new GameObject("Bar").AddComponent<RectTransform>());
            EngineHost.Set(health, "shield", Anim("Shield"));
            EngineHost.Set(health, "shieldSound", health.gameObject.AddComponent<AudioSource>());
        });
        var shielded = TestScene.CountCalls(health.gameObject, TestScene.Field<UltEvent>(health, "onShield"));
        // The defeat counter sits on the fight's object but counts the health's onDefeat event.
        var defeated = TestScene.CountCalls(fight.gameObject, TestScene.Field<UltEvent>(health, "onDefeat"));

        fight.phase = StampferFight.Phase.Melee;
        EngineHost.Step(200);
        Assert.Equal(StampferFight.Phase.Melee, fight.phase);
        EngineHost.Step(100);                        // two punches, then the shout that ends the melee
        Assert.Equal(StampferFight.Phase.Wait, fight.phase);

        health.StampferOnHit();                       // outside the hurt phase the shield takes the hit
        Assert.Equal(1, shielded.calls);
        // The shielded hit fires onShield once and leaves all three lives.
        Assert.Equal(3, health.GetLifes());

        // Each hurt hit costs a life and puts the fight back into Wait. That is why the phase is
        // set to Hurt again before every hit.
        fight.phase = StampferFight.Phase.Hurt;
        health.StampferOnHit();
        Assert.Equal(2, health.GetLifes());
        Assert.Equal(StampferFight.Phase.Wait, fight.phase);
        fight.phase = StampferFight.Phase.Hurt;
        // The second hurt hit leaves one life. The body's phase3 flag goes on, the lava fall
        // shows, the crystal hides, and there is no defeat yet.
        health.StampferOnHit();
        Assert.True(body.GetBool("phase3"));
        Assert.True(lavafall.activeSelf);
        Assert.False(kristall.activeSelf);
        Assert.Equal(0, defeated.calls);
        fight.phase = StampferFight.Phase.Hurt;
        // The last hurt hit goes from one life to zero. The static dead flag is set, the fight
        // returns to Wait, and onDefeat fires once.
        health.StampferOnHit();
        Assert.Equal(0, health.GetLifes());
        Assert.True(StampferHealth.stampferDead);
        Assert.Equal(StampferFight.Phase.Wait, fight.phase);
        Assert.Equal(1, defeated.calls);
        // Two more frames run after the defeat so any error in the following updates is caught
        // too.
        EngineHost.Step(2);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Checks an Etoi grab riddle, where catches must come in quick succession and a slow player
    /// has to start over. It also checks that a furry sent to clean keeps its clean state and faces
    /// the dirt.
    /// </summary>
    [Fact]
    public void EtoisAreCaughtInTheirHolesAndCleanAtTheirPlace()
    {
        EngineHost.Reset();
        EtoiGrabRaetsel riddle = null;
        // One object per needed catch. The first catch activates found[0], and both start
        // inactive.
        GameObject[] found = { new GameObject("Found0"), new GameObject("Found1") };
        EtoiStateManager furry = null;
        ParticleSystem dust = null;
        EngineHost.Build(() =>
        {
            riddle = new GameObject("Riddle").AddComponent<EtoiGrabRaetsel>();
            // Three holes under the riddle, each with an Animator and a solid Mesh child. No
            // Attackable is added here, yet one is found under the riddle after the first frame.
            for (int i = 0; i < 3; i++)
            {
                var hole = new GameObject("Hole" + i);
                hole.AddComponent<Animator>();
                hole.transform.SetParent(riddle.transform, false);
                Box("Mesh", Vector3.zero, false).transform.SetParent(hole.transform, false);
            }
            foreach (var f in found) f.SetActive(false);
            EngineHost.Set(riddle, "activated", found);

            var go = Walker("Furry", new Vector3(2, 0.5f, 0)).gameObject;
            furry = go.AddComponent<EtoiStateManager>();
            furry.meshRenderer = go.GetComponent<MeshRenderer>();
            dust = new GameObject("Dust").AddComponent<ParticleSystem>();
            furry.particle = new[] { dust };
        });
        var solved = TestScene.CountCalls(riddle.gameObject, TestScene.Field<UltEvent>(riddle, "solved"));
        furry.dirtCenter = new Vector3(3, 0.5f, 0);          // as FurryCleaningArea sends the group to clean
        // The clean state is entered right after the dirt center is set, and one frame lets it
        // start.
        furry.SwitchState(furry.cleanState);
        EngineHost.Step(1);
        var holes = riddle.GetComponentsInChildren<Attackable>();
        // Returns the first hole whose Animator "etoi" flag equals the argument, or null when no
        // hole matches.
        Attackable Etoi(bool there) => System.Array.Find(holes, h => h.GetComponentInParent<Animator>().GetBool("etoi") == there);

        Etoi(false).Attack(null, new Attacker.Data(1));      // an empty hole catches nothing
        Assert.False(found[0].activeSelf);
        // A catch in an occupied hole activates the first found object.
        Etoi(true).Attack(null, new Attacker.Data(1));
        Assert.True(found[0].activeSelf);
        EngineHost.Step(150);                                // too slow: all are gone and the count starts again
        Assert.False(found[0].activeSelf);
        // After the timeout no hole shows an Etoi, so the lookup returns null.
        Assert.Null(Etoi(true));
        // Enough frames pass for the Etoi to show up again.
        EngineHost.Step(300);
        Etoi(true).Attack(null, new Attacker.Data(1));
        EngineHost.Step(30);
        // Two catches thirty frames apart complete the riddle. After the first, solved has not
        // fired, and after the second it fires once.
        Assert.Equal(0, solved.calls);
        Etoi(true).Attack(null, new Attacker.Data(1));
        Assert.Equal(1, solved.calls);

        // The cleaner is still in its clean state with its dust playing. It faces +x, toward the
        // dirt at x three from its own x two.
        Assert.Same(furry.cleanState, furry.GetState());
        Assert.True(dust.isPlaying);
        Assert.True(Vector3.Dot(furry.transform.forward, Vector3.right) > 0.99f);
        furry.SwitchState(furry.homeState);                  // a cleaner stays at its work
        Assert.Same(furry.cleanState, furry.GetState());
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Checks three things. The box tower counts as solved once its stack is down to the required
    /// child count, and after a reset the boxes shine and then fade. Completing the plate puzzle
    /// fires onFinish and is followed by a gem at the second spawn point, and the mothership moves
    /// to its phase-two node.
    /// </summary>
    [Fact]
    public void TowerGemsAndMothershipNodesFollowTheirPuzzles()
    {
        EngineHost.Reset();
        Kistenturm tower = null;
        ChildCounter stack = null;
        MayaPlatePuzzle plates = null;
        Transform[] gemPoints = null, phase2 = null;
        Mothership ship = null;
        EngineHost.Build(() =>
        {
            // The Boxes prefab holds three children, each with a renderer and an ObjectShine.
            var box = EngineHost.CreatePrefab("Boxes");
            for (int i = 0; i < 3; i++)
            {
                var jenga = new GameObject("Box" + i);
                jenga.AddComponent<MeshRenderer>().material = new Material((Shader)null);
                jenga.AddComponent<ObjectShine>();
                jenga.transform.SetParent(box.transform, false);
            }
            tower = new GameObject("Tower").AddComponent<Kistenturm>();
            var counter = tower.gameObject.AddComponent<MultiChildCounter>();
            // When every child counter is satisfied, the MultiChildCounter's onSolved calls
            // Kistenturm.Solve.
            TestScene.Field<UltEvent>(counter, "onSolved").AddPersistentCall(tower, "Solve");
            stack = new GameObject("Stack").AddComponent<ChildCounter>();
            // The stack is satisfied at one child, so it stays unsolved until two of its three
            // children are removed.
            stack.requiredChildCount = 1;
            stack.transform.SetParent(tower.transform, false);
            EngineHost.Set(tower, "box", box);
            var timer = tower.gameObject.AddComponent<Timer>();
            EngineHost.Set(timer, "tick", tower.gameObject.AddComponent<AudioSource>());
            EngineHost.Set(tower, "timer", timer);

            plates = new GameObject("Plates").AddComponent<MayaPlatePuzzle>();
            var spawner = new GameObject("Gems").AddComponent<GemSpawner>();
            gemPoints = new[] { new GameObject("P0").transform, new GameObject("P1").transform };
            gemPoints[1].position = Vector3.up * 5;
            EngineHost.Set(spawner, "gem", EngineHost.CreatePrefab("Gem"));
            EngineHost.Set(spawner, "spawnPoints", gemPoints);

            var mover = new GameObject("Mover").AddComponent<MoveRandomToTransform>();
            // The mover starts with no nodes, and the ship is its child.
            EngineHost.Set(mover, "transformNodes", new Transform[0]);
            ship = new GameObject("Mothership").AddComponent<Mothership>();
            ship.transform.SetParent(mover.transform, false);
            EngineHost.Set(ship, "animator", ship.gameObject.AddComponent<Animator>());
            // The name path reaches the laser field inside the ship's fightSettings.
            EngineHost.Set(ship, "fightSettings.laser", new GameObject("Laser"));
            phase2 = new[] { new GameObject("N").transform };
            phase2[0].position = new Vector3(0, 10, 0);
            EngineHost.Set(ship, "transformsPhase2", phase2);
        });
        var finished = TestScene.CountCalls(plates.gameObject, TestScene.Field<UltEvent>(plates, "onFinish"));
        var timer = tower.GetComponent<Timer>();
        EngineHost.Step(2);
        // Two frames after the build, the stack holds three children and the tower is not solved.
        Assert.Equal(3, stack.transform.childCount);
        Assert.False(tower.GetComponent<MultiChildCounter>().solved);
        Object.Destroy(stack.transform.GetChild(0).gameObject);
        Object.Destroy(stack.transform.GetChild(1).gameObject);
        EngineHost.Step(2);
        Assert.True(tower.GetComponent<MultiChildCounter>().solved);
        tower.ResetTower();
        EngineHost.Step(2);
        // The material of the first renderer under the stack after the reset. Its emission is
        // above zero at first and back to zero sixty frames later.
        var shine = stack.GetComponentInChildren<Renderer>().material;
        Assert.True(shine.GetFloat(ShaderID.noRegion.emission) > 0);
        EngineHost.Step(60);
        Assert.Equal(0, shine.GetFloat(ShaderID.noRegion.emission));

        plates.Complete();
        Assert.Equal(1, finished.calls);
        EngineHost.Step(1);
        // Exactly one gem clone exists one frame after completion.
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Gem(Clone)");
        EngineHost.Step(20);
        // Twenty frames later, a gem clone stands at the second spawn point (0, 5, 0).
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Gem(Clone)" && t.position == Vector3.up * 5);

        ship.ChangeTransformNodes();                 // phase one over: the ship moves between the nodes of phase two
        EngineHost.Step(250);
        // With a single phase-two node, 250 frames bring the ship exactly onto it.
        Assert.True(phase2[0].position == ship.transform.position);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Checks that a route input moves a walker toward each route point in turn. It also checks
    /// that a blob loops its idle frames and, after a hit, dies and shows its death frame.
    /// </summary>
    [Fact]
    public void RouteInputSteersFromPointToPointAndBlobShowsItsFrames()
    {
        EngineHost.Reset();
        PlayerInfo.blocked = false;                  // a dialog of another test may have left the players blocked
        Player2D walker = null;
        LinearRouteInfo[] route = null;
        Blob blob = null;
        MeshRenderer look = null;
        var frames = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
        EngineHost.Build(() =>
        {
            PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
            walker = Walker("Walker", Vector3.zero);
            route = new[] { new GameObject("A").AddComponent<LinearRouteInfo>(), new GameObject("B").AddComponent<LinearRouteInfo>() };
            route[0].transform.position = new Vector3(5, 0, 0);
            route[1].transform.position = new Vector3(-5, 0, 0);
            // Each point is reached within one unit and approached at speed two.
            foreach (var point in route)
                point.data = new TargetInput.Data { range = 1, speed = 2 };
            EngineHost.Set(walker.gameObject.AddComponent<LinearRouteInput>(), "routeInfos", route);

            var blobGo = Box("Blob", new Vector3(0, 0.5f, 10), false);
            var view = new GameObject("View");
            view.transform.SetParent(blobGo.transform, false);
            look = view.AddComponent<MeshRenderer>();
            var animator = view.AddComponent<MaterialAnimator>();
            EngineHost.Set(animator, "renderer", look);
            blob = blobGo.AddComponent<Blob>();
            EngineHost.Set(blob, "animator", animator);
            // The idle look loops frames 0 and 1, while the death look holds only frame 2.
            EngineHost.Set(blob, "idle", new MaterialAnimator.Data { materials = new[] { frames[0], frames[1] }, loop = true });
            EngineHost.Set(blob, "death", new MaterialAnimator.Data { materials = new[] { frames[2] } });
            Box("Ground", new Vector3(0, -0.5f, 10), false).transform.localScale = new Vector3(10, 1, 10);
            Box("Body", Vector3.zero, false).transform.SetParent(blobGo.transform, false);
            // The blob is hit through this Attackable on its solid body child.
            blobGo.transform.Find("Body").gameObject.AddComponent<Attackable>();
        });
        var reachedA = TestScene.CountCalls(route[0].gameObject, route[0].reachEvent);

        EngineHost.Step(2);
        // From x zero the first point A lies at x five, so the walker moves at +2 along x, the
        // speed given for the point.
        Assert.Equal(new Vector3(2, 0, 0), walker.absoluteMovement);
        // After two frames the idle loop shows frame 0, and after eight frames it shows frame 1.
        Assert.Same(frames[0], look.sharedMaterial);
        EngineHost.Step(6);
        Assert.Same(frames[1], look.sharedMaterial);
        // Placing the walker on A fires A's reach event once. The route then heads to B at x minus
        // five, giving a movement of -2 along x.
        walker.transform.position = new Vector3(5, 0, 0);
        EngineHost.Step(3);
        Assert.Equal(1, reachedA.calls);
        Assert.Equal(new Vector3(-2, 0, 0), walker.absoluteMovement);

        blob.GetComponentInChildren<Attackable>().Attack(null, new Attacker.Data(1));
        // Thirty frames after the hit, the blob is dead and shows its death frame.
        EngineHost.Step(30);
        Assert.True(blob.dead);
        Assert.Same(frames[2], look.sharedMaterial);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Checks that cards with auto switch keep flipping through their essences until the cards show
    /// the solution. The controller then fires onSolved once.
    /// </summary>
    [Fact]
    public void AutoSwitchingCardsStopOnceTheyShowTheSolution()
    {
        EngineHost.Reset();
        var red = EngineHost.CreatePrefab("Red").AddComponent<Essence>();
        var blue = EngineHost.CreatePrefab("Blue").AddComponent<Essence>();
        AutoSwitchCardsController controller = null;
        var cards = new EssenceObject[2];
        EngineHost.Build(() =>
        {
            controller = new GameObject("Cards").AddComponent<AutoSwitchCardsController>();
            // The controller has a single Flip state with a clip 0.4 seconds long, shared by both
            // cards' animators.
            var flip = new RuntimeAnimatorController();
            flip.AddState("Flip", new AnimationClip { length = 0.4f });
            var switchers = new CardSwitcher[2];
            for (int i = 0; i < 2; i++)
            {
                var card = new GameObject("Card" + i);
                card.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                cards[i] = card.AddComponent<EssenceObject>();
                cards[i].changes = new GameObject("Changes");
                // Each card gets one EssenceChange per kind, red and blue, each with its own
                // material.
                foreach (var kind in new[] { red, blue })
                {
                    var change = cards[i].changes.AddComponent<EssenceChange>();
                    change.kind = kind;
                    change.materials = new[] { new Material(Shader.Find("Standard")) };
                }
                // Both cards start red, which does not match the blue-blue solution.
                EngineHost.Set(cards[i], "defaultEssence", red);
                cards[i].gameObject.AddComponent<Animator>().runtimeAnimatorController = flip;
                switchers[i] = cards[i].gameObject.AddComponent<CardSwitcher>();
                switchers[i].autoSwitch = true;
                // Each switcher waits one second between checks.
                EngineHost.Set(switchers[i], "checkDelay", 1f);
                EngineHost.Set(switchers[i], "cardAnimName", "Flip");
                EngineHost.Set(switchers[i], "card", cards[i].gameObject);
                EngineHost.Set(switchers[i], "essences", new[] { red, blue });
                EngineHost.Set(switchers[i], "cardsController", controller);
            }
            EngineHost.Set(controller, "switchers", switchers);
            EngineHost.Set(controller, "cards", cards);
            EngineHost.Set(controller, "solution", new[] { blue, blue });
        });
        var solved = TestScene.CountCalls(controller.gameObject, TestScene.Field<UltEvent>(controller, "onSolved"));

        EngineHost.Step(90);                         // checked red-red, then flipped to blue
        Assert.Same(blue, cards[1].currentEssence);
        Assert.Equal(0, solved.calls);
        // After 300 more frames, both cards are blue, which matches the solution, and onSolved has
        // fired exactly once.
        EngineHost.Step(300);
        Assert.Equal(1, solved.calls);
        Assert.Same(blue, cards[0].currentEssence);
        Assert.Empty(EngineHost.Exceptions);
    }
}
