/*
 * Builds small scenes for the creature riddles and checks them frame by frame: the river freeze,
 * the synchronised tree, the Kistenraetsel, the garden hands, the ice missiles, the furries'
 * cleaning and the butterflies. EngineHost creates the objects inside Build, advances frames with
 * Step and collects exceptions, which every test expects to be empty at the end. Static helpers
 * make the pieces: Box and Body make colliders and kinematic bodies, Changeable gives an object
 * essences to switch between, Moves adds an animator with fixed-length states, Count counts an
 * UltEvent's calls and Hero installs a 2D player with a camera in PlayerInfo. Private fields are
 * wired by name through EngineHost.Set before stepping.
 */
using UltEvents;
using UnityEngine;
using Xunit;

public class CreatureRiddleTests
{
    /// <summary>
    /// Makes a named object with a BoxCollider under parent, or at the scene root when parent is
    /// null; trigger decides whether the collider only reports overlaps.
    /// </summary>
    static GameObject Box(string name, Vector3 position, bool trigger, Transform parent = null)
    {
        var go = new GameObject(name);
        // The parent is set before the position, so the world position below holds whatever the
        // parent's own transform is.
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// A solid tagged box with a kinematic Rigidbody, so it raises trigger events while the tests
    /// move it only by setting its transform.
    /// </summary>
    static GameObject Body(string name, Vector3 position, string tag = "Untagged")
    {
        var go = Box(name, position, false);
        go.tag = tag;
        go.AddComponent<Rigidbody>().isKinematic = true;
        return go;
    }

    // An essence object that takes the given kinds, starting with the first.
    static EssenceObject Changeable(GameObject go, params Essence[] kinds)
    {
        // The renderer and its material are in place before EssenceObject is added, because adding
        // a component to an active object runs its Awake at once.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        var obj = go.AddComponent<EssenceObject>();
        // The first kind becomes the default essence, so kinds needs at least one entry; a call
        // with none fails on kinds[0].
        EngineHost.Set(obj, "defaultEssence", kinds[0]);
        // The EssenceChange entries sit on a separate object held in changes, one per kind, each
        // with its own new material.
        obj.changes = new GameObject(go.name + " changes");
        foreach (var kind in kinds)
        {
            var change = obj.changes.AddComponent<EssenceChange>();
            change.kind = kind;
            change.materials = new[] { new Material(Shader.Find("Standard")) };
        }
        return obj;
    }

    /// <summary>
    /// Each call makes a new Essence on its own prefab, so two calls with the same name still give
    /// two different essences, and the tests compare them by reference.
    /// </summary>
    static Essence Kind(string name) => EngineHost.CreatePrefab(name).AddComponent<Essence>();

    /// <summary>
    /// Adds an Animator whose controller has one state per name, each playing a clip of length
    /// seconds; normalizedTime in the assertions is measured against this length.
    /// </summary>
    static Animator Moves(GameObject go, float length, params string[] states)
    {
        var moves = new RuntimeAnimatorController();
        foreach (var state in states)
            moves.AddState(state, new AnimationClip { length = length });
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = moves;
        return animator;
    }

    /// <summary>
    /// Reads the owner's UltEvent field by name and hooks a counter to it on a new object named
    /// after the event; the returned Counter's calls grows by one per invocation.
    /// </summary>
    static Counter Count(Component owner, string ev) => TestScene.CountCalls(new GameObject(ev), TestScene.Field<UltEvent>(owner, ev));

    // The main player, a kinematic 2D figure as PlayerInfo knows it.
    static Player2D Hero(Vector3 position)
    {
        // Savegame.self, PlayerInfo.blocked and the settings are static and outlive a test, so
        // they are reset before each hero is built.
        Savegame.self = null;
        PlayerInfo.blocked = false;
        PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
        var go = Body("Hero", position);
        var looks = ScriptableObject.CreateInstance<Player2DMaterials>();
        // One material with a null shader serves as the idle, run and jump look and is also the
        // renderer's material.
        looks.idle = looks.run = looks.jump = go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        var hero = go.AddComponent<Player2D>();
        EngineHost.Set(hero, "renderer", go.GetComponent<MeshRenderer>());
        EngineHost.Set(hero, "materials", looks);
        // The camera sits two up and twenty back; PlayerInfo gets a single player entry pairing
        // the hero with this camera and its controller.
        var cam = new GameObject("Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 2, -20);
        EngineHost.Set(new GameObject("PlayerInfo").AddComponent<PlayerInfo>(), "players",
            new[] { new PlayerInfo.Data { player = hero, camera = cam.AddComponent<Camera>(), cameraController = cam.AddComponent<PlayerCameraController>() } });
        return hero;
    }

    // The river freeze puzzle
    [Fact]
    public void RiversCompleteOnlyWhenEachFigureLightsItsRiverAndTheRiverFreezes()
    {
        EngineHost.Reset();
        RiverPuzzle puzzle = null;
        // Two rivers; index i names both a river and the figure that belongs to it.
        var checkers = new RiverPuzzleChecker[2];
        var figures = new GameObject[2];
        var lights = new Light[2];
        EssenceObject water = null;
        EngineHost.Build(() =>
        {
            puzzle = new GameObject("Rivers").AddComponent<RiverPuzzle>();
            // One water object with a DisableEssence is the river of both checkers; at the end the
            // final state is expected to switch off its collider and clear its changes.
            water = Changeable(Box("Water", new Vector3(0, 0, 30), false), Kind("Water"));
            water.gameObject.AddComponent<DisableEssence>();
            for (int i = 0; i < 2; i++)
            {
                // Each river is a trigger box under the puzzle, five units apart on x, with a
                // two-second Flow state.
                var go = Box("River" + i, new Vector3(i * 5, 0, 0), true, puzzle.transform);
                Moves(go, 2, "Flow");
                checkers[i] = go.AddComponent<RiverPuzzleChecker>();
                // Each figure starts ten units off in z, outside every river, tagged Figure.
                figures[i] = Body("Figure" + i, new Vector3(i * 5, 0, 10), "Figure");
                lights[i] = new GameObject("Light").AddComponent<Light>();
                // Lights start off; a lit light means the right figure stands in its own river.
                lights[i].enabled = false;
                EngineHost.Set(checkers[i], "checkFigure", figures[i]);
                EngineHost.Set(checkers[i], "highLight", lights[i]);
                EngineHost.Set(checkers[i], "river", water.gameObject);
                EngineHost.Set(checkers[i], "animationName", "Flow");
                // animatorFinalOffset 0.5 is the normalized Flow time expected after
                // SetFinalState.
                EngineHost.Set(checkers[i], "animatorFinalOffset", 0.5f);
            }
            EngineHost.Set(puzzle, "rivers", checkers);
        });
        // Only river 0's enter and leave events are counted; river 1 serves as the second
        // condition.
        var complete = Count(puzzle, "completeEvent");
        var entered = Count(checkers[0], "enterLight");
        var left = Count(checkers[0], "leaveLight");
        var flow = checkers[0].GetComponent<Animator>();
        // Move puts a figure at x = river * 5, inside that river (river 1 gives x 5, the box of
        // River1), then steps two frames so the trigger events arrive.
        void Move(int figure, int river) { figures[figure].transform.position = new Vector3(river * 5, 0, 0); EngineHost.Step(2); }

        EngineHost.Step(30);
        Assert.Equal(0f, flow.GetCurrentAnimatorStateInfo(0).normalizedTime);   // the river stands until it thaws
        Move(1, 0);                                                              // the wrong figure lights nothing
        Assert.False(lights[0].enabled);
        // The right figure in river 0 lights it and fires enterLight once.
        Move(0, 0);
        Assert.True(lights[0].enabled);
        Assert.Equal(1, entered.calls);
        // Freezing river 0 while river 1 is still dark runs the check too early; lighting river 1
        // afterwards does not run it again.
        checkers[0].ChangeStateOfAggregation(true);
        Move(1, 1);
        Assert.Equal(0, complete.calls);                                         // all lit: the check waits for a freeze
        // Thawing river 0 lets Flow run: thirty steps at the sixty steps a second these timings
        // assume are 0.5 s, 0.25 of the two-second clip.
        checkers[0].ChangeStateOfAggregation(false);
        EngineHost.Step(30);
        Assert.True(flow.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.2f);
        checkers[1].ChangeStateOfAggregation(true);                              // it counts the lights only, not the thawed first river
        Assert.Equal(1, complete.calls);
        // A second freeze after completion leaves the count at 1, and a frozen river's animator
        // stands at speed 0.
        checkers[0].ChangeStateOfAggregation(true);
        Assert.Equal(1, complete.calls);
        Assert.Equal(0f, flow.speed);
        // Taking figure 0 out of river 0 darkens its light and fires leaveLight once, even while
        // the river is frozen.
        figures[0].transform.position = new Vector3(0, 0, 10);
        EngineHost.Step(2);
        Assert.False(lights[0].enabled);
        Assert.Equal(1, left.calls);

        // After one step river 0's Flow is expected at the 0.5 offset, to three decimals, and the
        // shared water loses its collider and its changes.
        puzzle.SetFinalState();
        EngineHost.Step(1);
        Assert.Equal(0.5f, flow.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
        Assert.False(water.GetComponent<Collider>().enabled);
        Assert.Null(water.changes);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The tree synchronisation puzzle
    [Fact]
    public void PuzzleTreeCountsItsEssencesAndFallsIntoStepWithItsTarget()
    {
        EngineHost.Reset();
        // Branches start as None and can become Lit; Lit is the only essence listed for each
        // action.
        var none = Kind("None");
        var lit = Kind("Lit");
        PuzzleTree tree = null;
        Animator target = null;
        var actions = new EssenceAction[2];
        EngineHost.Build(() =>
        {
            target = Moves(new GameObject("Target"), 1, "Sway");
            var go = new GameObject("Tree");
            Moves(go, 1, "Sway");
            for (int i = 0; i < 2; i++)
            {
                actions[i] = Changeable(new GameObject("Branch" + i), none, lit).gameObject.AddComponent<EssenceAction>();
                EngineHost.Set(actions[i], "essences", new[] { lit });
            }
            tree = go.AddComponent<PuzzleTree>();
            EngineHost.Set(tree, "targetAnimator", target);
            EngineHost.Set(tree, "actions", actions);
            // count is unsigned, hence 2u; it is the number at which onCountReached is expected to
            // fire.
            EngineHost.Set(tree, "count", 2u);
            // With inactiveSpeedMax 0 an unlit tree may slow almost to a stop; synchronizeStrength
            // 30 must close the phase gap within the 600 steps below.
            EngineHost.Set(tree, "inactiveSpeedMax", 0f);
            EngineHost.Set(tree, "synchronizeStrength", 30f);
        });
        var reached = Count(tree, "onCountReached");
        var lost = Count(tree, "onCountLeft");
        var own = tree.GetComponent<Animator>();
        // One step starts both animators, then the tree jumps to 0.4 of Sway while the target is
        // near 0.017, a gap of about 0.38.
        EngineHost.Step(1);
        own.Play("Sway", 0, 0.4f);
        // Phase gap without whole cycles: d minus its nearest integer, taken absolute, so 0.4 and
        // 1.4 both give 0.4 and 0.98 gives 0.02; the result lies between 0 and 0.5.
        float Gap()
        {
            float d = own.GetCurrentAnimatorStateInfo(0).normalizedTime - target.GetCurrentAnimatorStateInfo(0).normalizedTime;
            return Mathf.Abs(d - Mathf.Round(d));
        }

        // Applying branch 0 alone must not reach the count of two.
        actions[0].Apply(0, false);
        EngineHost.Step(1);
        Assert.Equal(0, reached.calls);
        // Only after the tree's own Apply does onCountReached fire, once.
        tree.Apply();
        EngineHost.Step(1);
        Assert.Equal(1, reached.calls);
        float before = Gap();
        // Ten seconds must bring the gap from over 0.3 to under 0.01, with the speed ending
        // between 0.8 and 1.2.
        EngineHost.Step(600);
        Assert.True(before > 0.3f && Gap() < 0.01f, $"{before} -> {Gap()}");
        Assert.InRange(own.speed, 0.8f, 1.2f);

        // Turning both branches back to None takes the count down from full; 120 steps give the
        // tree time to slow.
        actions[1].GetComponent<EssenceObject>().TryChangeEssence(none);
        actions[0].GetComponent<EssenceObject>().TryChangeEssence(none);
        EngineHost.Step(120);
        Assert.Equal(1, lost.calls);                                            // only the step down from the full count
        Assert.True(own.speed < 0.1f);                                          // unlit it slows to its inactive speed
        Assert.Empty(EngineHost.Exceptions);
    }

    // A tree watered late, loops behind its target, still falls into step
    [Fact]
    public void PuzzleTreeWateredLateFallsIntoStepWithItsTarget()
    {
        EngineHost.Reset();
        var lit = Kind("Lit");
        PuzzleTree tree = null;
        Animator target = null;
        EngineHost.Build(() =>
        {
            target = Moves(new GameObject("Target"), 1, "Sway");
            var action = Changeable(new GameObject("Branch"), Kind("None"), lit).gameObject.AddComponent<EssenceAction>();
            EngineHost.Set(action, "essences", new[] { lit });
            var go = new GameObject("Tree");
            Moves(go, 1, "Sway");
            tree = go.AddComponent<PuzzleTree>();
            EngineHost.Set(tree, "targetAnimator", target);
            EngineHost.Set(tree, "actions", new[] { action });
            EngineHost.Set(tree, "count", 1u);
            EngineHost.Set(tree, "inactiveSpeedMax", 0f);
        });
        var own = tree.GetComponent<Animator>();
        EngineHost.Step(240);                                                   // unwatered it stands while its target sways on
        // Watered four seconds late, the tree starts behind by all the loops the target has run;
        // 480 steps must bring it into step.
        tree.Apply();
        EngineHost.Step(480);
        // Only the part of a loop counts: a gap of 4.003 loops is taken as 0.003.
        float gap = own.GetCurrentAnimatorStateInfo(0).normalizedTime - target.GetCurrentAnimatorStateInfo(0).normalizedTime;
        Assert.True(Mathf.Abs(gap - Mathf.Round(gap)) < 0.01f, $"{gap}");
        Assert.InRange(own.speed, 0.8f, 1.2f);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The crate riddle starts over once too few crates are left
    [Fact]
    public void KistenraetselSetsThePlayerBackAndRebuildsItselfOnceTooFewCratesAreLeft()
    {
        EngineHost.Reset();
        Kistenraetsel riddle = null;
        Player2D hero = null;
        Transform reset = null;
        // Riddle puts three crate boxes at x 0, 1 and 2 and z 5 under go and a Kistenraetsel
        // listing them with minimaleAnzahlKisten 2; the prefab and the live copy both come from
        // it, so a rebuilt copy matches the first.
        GameObject Riddle(GameObject go)
        {
            var crates = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < 3; i++)
                crates.Add(Box("Kiste" + i, new Vector3(i, 0, 5), false, go.transform));
            EngineHost.Set(go.AddComponent<Kistenraetsel>(), "Kisten", crates);
            EngineHost.Set(go.GetComponent<Kistenraetsel>(), "minimaleAnzahlKisten", 2);
            return go;
        }
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(10, 0, 0));
            reset = new GameObject("Reset").transform;
            // The reset point is at x -5, turned 90 degrees about y; the player is expected to end
            // there with that heading.
            reset.SetPositionAndRotation(new Vector3(-5, 0, 0), Quaternion.Euler(0, 90, 0));
            var prefab = Riddle(EngineHost.CreatePrefab("Kisten"));
            var go = new GameObject("Kisten");
            // The live riddle stands at (0, 0, 5), where the rebuilt one is expected too.
            go.transform.position = new Vector3(0, 0, 5);
            riddle = Riddle(go).GetComponent<Kistenraetsel>();
            EngineHost.Set(riddle, "respawnObject", prefab);
            riddle.playerReset = reset;
        });
        // The root has no BoxCollider, so this finds only the three crates, in child order 0, 1,
        // 2.
        var crates = riddle.GetComponentsInChildren<BoxCollider>();
        // Destroy takes effect at the end of the frame, so steps come before the check.
        Object.Destroy(crates[0].gameObject);
        EngineHost.Step(3);
        Assert.Equal(new Vector3(10, 0, 0), hero.transform.position);       // two crates still make the riddle
        // Only one crate remains, below the minimum of two: the riddle must destroy itself, send
        // the player to the reset point and spawn a new copy from the prefab.
        Object.Destroy(crates[2].gameObject);
        EngineHost.Step(3);
        Assert.True(riddle == null);
        Assert.Equal(reset.position, hero.transform.position);
        Assert.Equal(reset.rotation.eulerAngles.y, hero.transform.rotation.eulerAngles.y, 3);
        // The new copy is expected to keep the same playerReset, the old position and all three
        // crates.
        var again = Object.FindObjectOfType<Kistenraetsel>();
        Assert.Same(reset, again.playerReset);
        Assert.Equal(new Vector3(0, 0, 5), again.transform.position);
        Assert.Equal(3, again.GetComponentsInChildren<BoxCollider>().Length);
        // Three more steps must not rebuild it again.
        EngineHost.Step(3);
        Assert.Same(again, Object.FindObjectOfType<Kistenraetsel>());
        Assert.Empty(EngineHost.Exceptions);
    }

    // The garden hands count their attacks per phase, freeze under ice and break only while iced
    [Fact]
    public void GardenHandsCountTheirAttacksFreezeUnderIceAndBreakOnlyWhileIced()
    {
        EngineHost.Reset();
        var normal = Kind("Normal");
        var ice = Kind("Ice");
        var broken = Kind("Broken");
        Player2D hero = null;
        Animator hand = null;
        FreezeHand palm = null;
        HandDamageScript plate = null;
        EssenceObject platform = null;
        GameObject fog = null, blast = null;
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(-10, 0, 0));
            // The hand animator has three one-second states; the state behaviours added below read
            // and write its parameters by name.
            var moves = new RuntimeAnimatorController();
            foreach (var state in new[] { "Idle", "Attack", "Frozen" })
                moves.AddState(state, new AnimationClip { length = 1 });
            var go = new GameObject("Hand");
            hand = go.AddComponent<Animator>();
            hand.runtimeAnimatorController = moves;
            var cycle = ScriptableObject.CreateInstance<PhaseCycle>();
            // PhaseCycle on Attack gets the names of the phase and of the shot and ring caps, with
            // highest values 2 and 3.
            foreach (var (f, v) in new (string, object)[] { ("phase", "phase"), ("phaseCycle", "cycle"), ("maxShots", "maxShots"), ("maxRingOfFire", "maxRings"), ("highestPossibleShots", 2), ("highestPossibleRings", 3) })
                EngineHost.Set(cycle, f, v);
            hand.AddBehaviour("Attack", cycle);
            var stats = ScriptableObject.CreateInstance<ResetStats>();
            // ResetStats on Idle works on shots against maxShots, with phase 0 as its own phase
            // and 1 for other phases; the phase 2 check below expects shots at 1.
            foreach (var (f, v) in new (string, object)[] { ("phase", "phase"), ("changingParameter", "shots"), ("maxParameter", "maxShots"), ("phaseNumber", 0), ("maxNumberInOtherPhase", 1) })
                EngineHost.Set(stats, f, v);
            hand.AddBehaviour("Idle", stats);
            var idle = ScriptableObject.CreateInstance<IdleScript>();
            // IdleScript counts shakes, capped at maxShakes 2.
            foreach (var (f, v) in new (string, object)[] { ("prolongCycle", "prolong"), ("shakeLoop", "shakes"), ("maxShakes", 2) })
                EngineHost.Set(idle, f, v);
            hand.AddBehaviour("Idle", idle);
            // On Frozen the hand is held for one second with a shiver of 10, and FreezeSetter is
            // given isIce and the shakes condition.
            var stiff = ScriptableObject.CreateInstance<FreezeAnimationOnEnter>();
            EngineHost.Set(stiff, "timeUntilUnfreeze", 1f);
            EngineHost.Set(stiff, "shiverAmount", 10f);
            hand.AddBehaviour("Frozen", stiff);
            var setter = ScriptableObject.CreateInstance<FreezeSetter>();
            EngineHost.Set(setter, "parameter", "isIce");
            EngineHost.Set(setter, "condition", "shakes");
            hand.AddBehaviour("Frozen", setter);

            fog = new GameObject("Ice Fog");                // a scene container, active as Awake reads its particles
            new GameObject("Particles").AddComponent<ParticleSystem>().transform.SetParent(fog.transform, false);
            blast = EngineHost.CreatePrefab("Ice Explosion");
            var arm = new GameObject("Arm");
            arm.transform.SetParent(go.transform, false);
            // The arm is an essence object that starts normal and can become ice; FreezeHand
            // compares its essence with ice.
            Changeable(arm, normal, ice);
            palm = arm.AddComponent<FreezeHand>();
            foreach (var (f, v) in new (string, object)[] { ("parameter", "frozen"), ("damageCycle", "damaged"), ("compareEssence", ice), ("iceFog", fog), ("spawnPointFog", arm.transform), ("fogLifeTime", 1f) })
                EngineHost.Set(palm, f, v);
            // The platform starts as ice and is expected to turn broken once the iced hand takes a
            // hit.
            platform = Changeable(new GameObject("Platform"), ice, broken);
            // The plate is a trigger child of the hand; HandColliderBehaviour watches frozen, and
            // the test expects the plate to turn solid.
            var flat = Box("Plate", new Vector3(0, 1, 0), true, go.transform);
            flat.AddComponent<HandColliderBehaviour>();
            EngineHost.Set(flat.GetComponent<HandColliderBehaviour>(), "parameter", "frozen");
            plate = flat.AddComponent<HandDamageScript>();
            foreach (var (f, v) in new (string, object)[] { ("handObject", arm), ("particleSpawn", flat.transform), ("iceExplosion", blast), ("damageParameter", "damaged"), ("isIceParameter", "isIce"), ("essenceChanger", platform), ("brokenEssence", broken) })
                EngineHost.Set(plate, f, v);
        });
        var frozen = Count(palm, "startFreezeEvent");
        var thawed = Count(palm, "stopFreezeEvent");
        // One step so every component has started before the hand is driven.
        EngineHost.Step(1);
        int Int(string n) => hand.GetInteger(n);

        hand.Play("Attack"); EngineHost.Step(1);          // phase 0: each attack adds a shot, up to two
        hand.Play("Idle"); EngineHost.Step(1);
        hand.Play("Attack"); EngineHost.Step(1);
        hand.Play("Idle"); EngineHost.Step(1);
        hand.Play("Attack"); EngineHost.Step(1);
        // Three attacks in phase 0 cap maxShots at highestPossibleShots 2 and count no rings.
        Assert.Equal((2, 0), (Int("maxShots"), Int("maxRings")));
        hand.Play("Idle"); EngineHost.Step(1);
        Assert.Equal((2, 2), (Int("shots"), Int("shakes")));                   // phase 0 shoots its most; three idles shake twice at most
        hand.SetInteger("phase", 2);
        hand.Play("Attack"); EngineHost.Step(1);          // phase 2: rings of fire instead
        hand.Play("Idle"); EngineHost.Step(1);
        // One phase 2 attack gives one ring, and the idle after it leaves shots at 1.
        Assert.Equal((2, 1, 1), (Int("maxShots"), Int("maxRings"), Int("shots")));

        plate.Damage(hero, new Attacker.Data(1));         // not iced: the hit does nothing
        Assert.False(hand.GetBool("damaged"));
        // While the hand is not frozen the plate stays a trigger.
        Assert.True(plate.GetComponent<BoxCollider>().isTrigger);
        // Ice on the arm must fire startFreezeEvent, set frozen and spawn fog, a second particle
        // system beside the one in the scene.
        palm.GetComponent<EssenceObject>().TryChangeEssence(ice);
        EngineHost.Step(2);
        Assert.Equal(1, frozen.calls);
        Assert.True(hand.GetBool("frozen"));
        Assert.Equal(2, Object.FindObjectsOfType<ParticleSystem>().Length);
        // Entering Frozen stops the animator; with shakes from the idles, isIce turns on and the
        // plate becomes solid.
        hand.Play("Frozen");
        EngineHost.Step(2);
        Assert.Equal(0f, hand.speed);                      // stiff and shivering; the plate is solid
        Assert.True(hand.GetBool("isIce"));
        Assert.False(plate.GetComponent<BoxCollider>().isTrigger);
        // Hit while iced and solid, the hand is expected to set damaged, break the platform, run
        // again at speed 1 and spawn one explosion clone.
        plate.Damage(hero, new Attacker.Data(1));
        Assert.True(hand.GetBool("damaged"));
        Assert.Same(broken, platform.currentEssence);
        Assert.Equal(1f, hand.speed);
        Assert.NotNull(GameObject.Find("Ice Explosion(Clone)"));
        EngineHost.Step(5 + 60);                           // the fog fades in five steps, then lives its second
        // Once the spawned fog is gone, only the particle system under the scene's fog container
        // is left.
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>());
        EngineHost.Step(6);
        Assert.Equal(1, thawed.calls);                     // the freeze ends once
        Assert.Equal(1, frozen.calls);                     // a damaged hand does not freeze again
        // resetDefault returns the arm to its first essence, normal.
        hand.SetBool("resetDefault", true);
        EngineHost.Step(2);
        Assert.Same(normal, palm.GetComponent<EssenceObject>().currentEssence);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The snow giant's ice missiles
    [Fact]
    public void IceMissilesFollowShakeFlyUpFallAndBounceBeforeTheyExplodeOrLeaveIce()
    {
        EngineHost.Reset();
        Player2D hero = null;
        IceMissile plain = null, seeding = null;
        GameObject spike = EngineHost.CreatePrefab("Ice Spike"), blast = EngineHost.CreatePrefab("Blast");
        // Each missile floats at height 6 with gravity off, one bounce, two seconds of lifetime
        // and one second of rising; seed is its spawningObject, null for the plain one.
        IceMissile Missile(float x, GameObject seed)
        {
            var go = new GameObject("Missile");
            go.transform.position = new Vector3(x, 6, 0);
            go.AddComponent<SphereCollider>().radius = 0.3f;
            go.AddComponent<Rigidbody>().useGravity = false;
            var missile = go.AddComponent<IceMissile>();
            foreach (var (f, v) in new (string, object)[] { ("maxBounces", 1u), ("maxLifetime", 2f), ("timeFlyingUp", 1f), ("maxShake", 0.5f), ("fallspeedMultiplier", 1f), ("spawningObject", seed), ("explosion", blast), ("rotationSpeed", 5f), ("speed", 1f) })
                EngineHost.Set(missile, f, v);
            return missile;
        }
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(0, 0.5f, 10));
            // The plain missile hangs over an untagged rock at x -10 and the seeding one over a
            // Floor-tagged box at x 10.
            Box("Rock", new Vector3(-10, -0.5f, 0), false).transform.localScale = new Vector3(6, 1, 6);
            var floor = Box("Floor", new Vector3(10, -0.5f, 0), false);
            floor.transform.localScale = new Vector3(6, 1, 6);
            floor.tag = "Floor";
            plain = Missile(-10, null);
            seeding = Missile(10, spike);
        });
        var up = Count(plain, "onFlyUp");
        var fall = Count(plain, "onFall");
        var exploded = Count(plain, "explosionEvent");
        // Steps one frame at a time until done holds and returns how many steps that took; past
        // 1200 it fails, so a missile that never gets there cannot stall the test.
        int Until(System.Func<bool> done) { int n = 0; for (; !done(); n++) { Assert.True(n < 1200); EngineHost.Step(1); } return n; }

        // Homing is measured as the distance to the hero at (0, 0.5, 10) shrinking over thirty
        // steps.
        float far = Vector3.Distance(plain.transform.position, hero.transform.position);
        EngineHost.Step(30);
        Assert.True(Vector3.Distance(plain.transform.position, hero.transform.position) < far);   // it homes in for a second
        Assert.InRange(Until(() => up.calls == 1), 80, 100);                                  // then shakes a second and rises
        Assert.InRange(Until(() => fall.calls == 1), 55, 65);                                 // it rises its full second
        // Two steps after onFall its gravity is on.
        EngineHost.Step(2);
        Assert.True(plain.GetComponent<Rigidbody>().useGravity);
        Until(() => up.calls == 2);                                                           // the rock: a bounce, a shake, up again
        Assert.Equal(0, exploded.calls);
        Until(() => exploded.calls == 1);                                                     // no bounce left
        EngineHost.Step(1);
        // The plain missile is gone after its explosion, and so is the seeding one, leaving one
        // spike and two blasts, one per missile.
        Assert.True(plain == null);
        Assert.True(seeding == null);                                                         // the floor grew an ice spike
        var grown = Object.FindObjectsOfType<Transform>();
        Assert.Single(System.Array.FindAll(grown, t => t.name == "Ice Spike(Clone)"));
        Assert.Equal(2, System.Array.FindAll(grown, t => t.name == "Blast(Clone)").Length);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The furries' cleaning quest
    [Fact]
    public void FurriesFollowAsAGroupCleanTheAreaDanceAndAreGoneAfterTheQuest()
    {
        EngineHost.Reset();
        // cleaningGroup is static, so it is cleared before the scene is built.
        FurryCleaningArea.cleaningGroup = false;
        Player2D hero = null;
        FurryGroup group = null;
        FurryCleaningArea area = null;
        GameObject home = null, flowers = null, tree = null;
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(-30, 0, 0));
            home = new GameObject("Furries");
            home.transform.position = new Vector3(-20, 0, 0);
            // Four furries sit under home at x -20 to -17, each a Player2D with flip-sprite
            // visuals and an EtoiStateManager with one dust particle; the spots at x 30 to 33
            // serve as both group positions and cleaning positions.
            var spots = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                var go = Body("Furry" + i, new Vector3(-20 + i, 0, 0));
                go.transform.SetParent(home.transform);
                var looks = ScriptableObject.CreateInstance<Player2DMaterials>();
                looks.idle = looks.run = looks.jump = go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
                var walker = go.AddComponent<Player2D>();
                EngineHost.Set(walker, "renderer", go.GetComponent<MeshRenderer>());
                EngineHost.Set(walker, "materials", looks);
                var visuals = new GameObject("Visuals");
                visuals.transform.SetParent(go.transform, false);
                var sprite = visuals.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Riverside/Sprite"));
                var anim = visuals.AddComponent<FlipSpritePlayerVisuals>();
                anim.animationInfo = ScriptableObject.CreateInstance<PlayerAnimationInfo>();
                var walk = anim.animationInfo.walkAnimationSet = ScriptableObject.CreateInstance<FlipSpritesAnimationSet>();
                foreach (var side in new[] { "front", "sideFront", "side", "sideBack", "back" }) EngineHost.Set(walk, side, sprite);
                var furry = go.AddComponent<EtoiStateManager>();
                furry.meshRenderer = visuals.GetComponent<MeshRenderer>();
                furry.particle = new[] { new GameObject("Dust").AddComponent<ParticleSystem>() };
                spots[i] = new GameObject("Spot").transform;
                spots[i].position = new Vector3(30 + i, 0, 0);
            }
            // The group is a trigger box at the origin; its time of 5 seconds matches the 300
            // steps after which it is expected to go home.
            group = Box("Group", Vector3.zero, true).AddComponent<FurryGroup>();
            EngineHost.Set(group, "allFurries", home);
            EngineHost.Set(group, "furryPositions", spots);
            EngineHost.Set(group, "time", 5f);
            // The dirt is a trigger box plus a trigger sphere at x 30; cleaningTime 3 matches the
            // roughly 180 steps between start and end below.
            area = Box("Dirt", new Vector3(30, 0, 0), true).AddComponent<FurryCleaningArea>();
            area.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            EngineHost.Set(area, "cleaningPositions", spots);
            EngineHost.Set(area, "cleaningTime", 3f);
            flowers = new GameObject("Flowers");
            // The flowers stay inactive until the area is cleaned.
            flowers.SetActive(false);
            EngineHost.Set(area, "activateObject", new[] { flowers });
            tree = new GameObject("Tree");
            tree.AddComponent<Animator>();
            EngineHost.Set(area, "animatedObjects", new[] { tree });
        });
        var started = Count(area, "start");
        var ended = Count(area, "end");
        // Go puts the hero at x and steps two frames for the trigger events.
        void Go(float x) { hero.transform.position = new Vector3(x, 0, 0); EngineHost.Step(2); }
        // Reads from the static FurryGroup.furries, filled once the group is activated.
        EtoiStateManager Furry(int i) => FurryGroup.furries[i].GetComponent<EtoiStateManager>();

        Go(30);                                          // no group called: the dirt stays
        Go(0);
        Assert.False(FurryCleaningArea.cleaningGroup);
        // Activation must take all four furries out of home, raise the flag and start them
        // stateless.
        group.ActivateGroup();
        Assert.True(FurryCleaningArea.cleaningGroup);
        Assert.Equal(0, home.transform.childCount);
        Assert.Same(Furry(0).statelessState, Furry(0).GetState());
        // Passing the group and coming back sets them following.
        Go(-2);
        Go(0);
        Assert.Same(Furry(3).followState, Furry(3).GetState());
        EngineHost.Step(300);                             // too long: the group goes home
        Assert.False(FurryCleaningArea.cleaningGroup);
        // Back home, all four are children of home again and no longer followers.
        Assert.Equal(4, home.transform.childCount);
        Assert.False(Furry(0).follower);

        // Second round: after activating and passing the group, reaching the dirt at x 30 turns
        // every furry into a cleaner and clears the flag.
        group.ActivateGroup();
        Go(-2);
        Go(0);
        Go(30);
        Assert.False(FurryCleaningArea.cleaningGroup);
        Assert.All(FurryGroup.furries, f => Assert.True(f.GetComponent<EtoiStateManager>().cleaner));
        // homePosition becomes the cleaning spot: furry 2 gets spot 2 at (32, 0, 0).
        Assert.Equal(new Vector3(32, 0, 0), Furry(2).homePosition);
        foreach (var f in FurryGroup.furries)            // as their walk brings them to their places
            f.transform.position = f.GetComponent<EtoiStateManager>().homePosition;
        // After 230 steps the dust plays but start has not fired yet; it must fire by step 250.
        EngineHost.Step(230);
        Assert.True(Furry(1).particle[0].isPlaying);
        Assert.Equal(0, started.calls);
        EngineHost.Step(20);                              // after four seconds the cleaning starts
        Assert.Equal(1, started.calls);
        EngineHost.Step(170);
        Assert.Equal(0, ended.calls);
        EngineHost.Step(20);                              // and ends after its time
        Assert.Equal(1, ended.calls);
        // Cleaning switches the flowers on and sets cleaned on the tree's animator.
        Assert.True(flowers.activeSelf);
        Assert.True(tree.GetComponent<Animator>().GetBool("cleaned"));
        Assert.True(Furry(1).cleaner);
        EngineHost.Step(125);                             // a two seconds' dance, then they are free again
        Assert.False(Furry(1).cleaner);
        Assert.NotSame(Furry(1).cleanState, Furry(1).GetState());
        Assert.False(Furry(1).particle[0].isPlaying);

        // A savegame must exist here: DestoryEtoi is expected to read its activations and write
        // progress entry 10.
        Savegame.self = new Savegame("Test", new SaveLocation());
        for (uint i = 0; i < 6; i++) Savegame.self.activated.Add(23, i);   // six areas cleaned: the quest is done
        // DestoryEtoi must remove every furry and set progress entry 10 to 2.
        area.DestoryEtoi();
        EngineHost.Step(1);
        Assert.All(FurryGroup.furries, f => Assert.True(f == null));
        Assert.Equal(2, Savegame.self.progress[10]);
        Assert.Empty(EngineHost.Exceptions);
    }

    // Butterflies
    [Fact]
    public void ButterfliesAreCollectedOnceAndFlyOffFromThePlayerOnlyInTheirStory()
    {
        EngineHost.Reset();
        Player2D hero = null;
        ButterflyCollectible[] flies = new ButterflyCollectible[2];
        ButterflyMovement mover = null;
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(-10, 0, 0));
            mover = Box("Flying", new Vector3(0, 0, 0), true).AddComponent<ButterflyMovement>();
            // The butterfly's trigger box is scaled to 4 units, so it reaches two units each way
            // from the origin.
            mover.transform.localScale = Vector3.one * 4;
        });
        EngineHost.Step(1);                               // the savegame comes after PlayerInfo's start: it would place the player
        Savegame.self = new Savegame("Test", new SaveLocation());
        // Index 4 in the collect context counts as already found.
        Savegame.self.activated.Add(Fuchs.collectContext, 4);
        EngineHost.Build(() =>
        {
            new GameObject("Hud").AddComponent<CollectIcon>();   // Savegame.Activate shows the find
            for (int i = 0; i < 2; i++)
            {
                flies[i] = Box("Butterfly" + i, new Vector3(20, 0, 0), true).AddComponent<ButterflyCollectible>();
                // Indices 3 and 4: flies[1] gets 4, the one already activated.
                EngineHost.Set(flies[i], "index", (byte)(i + 3));
            }
        });
        EngineHost.Step(1);
        Assert.True(flies[1] == null);                    // found before: gone from the world
        // Collecting flies[0] activates its index 3 in the collect context.
        flies[0].Collect();
        Assert.True(Savegame.self.activated.Contains(Fuchs.collectContext, 3));
        flies[0].DisableCollection();
        Assert.False(flies[0].GetComponent<Collider>().enabled);

        hero.transform.position = Vector3.zero;          // before the story's step the butterfly stays
        EngineHost.Step(2);
        Assert.Equal(Vector3.zero, mover.transform.position);
        hero.transform.position = new Vector3(-10, 0, 0);
        EngineHost.Step(2);
        // The story step is written straight into progress; at step 2 the butterfly reacts.
        Savegame.self.progress[(uint)Story.ButterflyStory] = 2;
        Body("Crate", new Vector3(0, 0, 0));              // only the player startles it
        EngineHost.Step(2);
        Assert.Equal(Vector3.zero, mover.transform.position);
        hero.transform.position = Vector3.zero;
        EngineHost.Step(5);
        Assert.True(mover.transform.position.x > 2);      // it flies on while the player is in reach
        var away = mover.transform.position;
        // With the butterfly moved past x 2, its box no longer reaches the player at the origin,
        // and the test expects it to stay put.
        EngineHost.Step(2);
        Assert.Equal(away, mover.transform.position);
        Assert.Empty(EngineHost.Exceptions);
    }
}
