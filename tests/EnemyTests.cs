/*
 * Scene tests for the enemy types. Each test resets EngineHost, builds its scene inside
 * EngineHost.Build, steps frames, and then checks movement, targets, animator parameters, UltEvent
 * call counts and lives. Hero sets up the one registered player with its ground and camera entry.
 * Enemy<T> assembles an enemy the way its prefab would, and EngineHost.Set injects private fields
 * by name. Hit sends damage through the enemy's child Attackable, and On counts calls of a named
 * UltEvent field. Every test ends by asserting that EngineHost recorded no exceptions.
 */
using UltEvents;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Creates a named object with a box collider under an optional parent. SetParent with false
    /// lets the given position stand as a local one. The trigger flag chooses between a solid box
    /// and a trigger volume.
    /// </summary>
    static GameObject Box(string name, Vector3 position, bool trigger, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Creates an empty object that starts inactive unless asked otherwise. This lets a test see
    /// when the code under test shows a part such as stun stars or visuals.
    /// </summary>
    static GameObject Thing(string name, bool active = false, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    // The main player on a wide ground, as PlayerInfo knows it (no savegame).
    static Player2D Hero(Vector3 position)
    {
        // These statics are set on every call, so each test starts from the same PlayerInfo and
        // Savegame values whatever an earlier test left behind.
        PlayerInfo.blocked = false;
        Savegame.self = null;
        PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
        // The ground spans y from -1 to 0, so a unit box centred at y = 0.5 rests with its bottom
        // on its top face.
        Box("Ground", new Vector3(0, -0.5f, 0), false).transform.localScale = new Vector3(100, 1, 100);
        var go = Box("Hero", position, false);
        go.AddComponent<Rigidbody>().isKinematic = true;
        var looks = ScriptableObject.CreateInstance<Player2DMaterials>();
        // The renderer and all three looks share one material.
        looks.idle = looks.run = looks.jump = go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        var hero = go.AddComponent<Player2D>();
        EngineHost.Set(hero, "renderer", go.GetComponent<MeshRenderer>());
        EngineHost.Set(hero, "materials", looks);
        // Fifty lives let enemies bite and hit the hero all through a test without killing it. The
        // Stoneguy test only checks that some were lost.
        hero.damageable = go.AddComponent<EnemeyDamageable>();
        hero.damageable.maxLives = 50;
        go.AddComponent<Attackable>();
        // The hero becomes the only entry in PlayerInfo's players, paired with this
        // MainCamera-tagged camera and its controller.
        var cam = new GameObject("Camera") { tag = "MainCamera" };
        EngineHost.Set(new GameObject("PlayerInfo").AddComponent<PlayerInfo>(), "players",
            new[] { new PlayerInfo.Data { player = hero, camera = cam.AddComponent<Camera>(), cameraController = cam.AddComponent<PlayerCameraController>() } });
        return hero;
    }

    // An enemy as its prefab joins it: kinematic body, model, animator, a hittable body and a detector of the given sight.
    static T Enemy<T>(string name, Vector3 position, float sight, byte lives, params string[] parameters) where T : AnimatedPlayer
    {
        // The enemy gets a kinematic body, so physics forces do not move it.
        var go = Box(name, position, false);
        go.AddComponent<Rigidbody>().isKinematic = true;
        var enemy = go.AddComponent<T>();
        // Only the named parameters are created, all as bools, so tests can read them back with
        // GetBool.
        var moves = new RuntimeAnimatorController();
        foreach (var p in parameters)
            moves.AddParameter(p, AnimatorControllerParameterType.Bool);
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = moves;
        EngineHost.Set(enemy, "animator", animator);
        // An invulnerableTime of 0 lets back-to-back hits each count without any frames stepped in
        // between.
        EngineHost.Set(enemy, "_offsetTransform", Thing("Model", true, go.transform).transform);
        EngineHost.Set(enemy, "invulnerableTime", 0f);
        // With lives of 0 the enemy gets no damageable; the Stoneguy and Quadropus tests build
        // their enemies this way.
        if (lives > 0)
        {
            enemy.damageable = go.AddComponent<EnemeyDamageable>();
            enemy.damageable.maxLives = lives;
        }
        // Hits reach the enemy through this child's Attackable, which Hit finds with
        // GetComponentInChildren.
        Box("Body", Vector3.zero, false, go.transform).AddComponent<Attackable>();
        // The detector is a trigger sphere whose radius is the sight, and its players array holds
        // only this enemy.
        var detector = new GameObject("Detector").AddComponent<SphereCollider>();
        detector.isTrigger = true;
        detector.radius = sight;
        detector.transform.SetParent(go.transform, false);
        EngineHost.Set(detector.gameObject.AddComponent<PlayerDetector>(), "players", new Player[] { enemy });
        return enemy;
    }

    /// <summary>
    /// Damages the enemy as though the given player struck it for the given damage, with no hitbox
    /// overlap needed.
    /// </summary>
    static void Hit(Player enemy, Player by, byte damage = 1) => enemy.GetComponentInChildren<Attackable>().Attack(by, new Attacker.Data(damage));

    /// <summary>
    /// The counter's GameObject is named after the event it counts.
    /// </summary>
    static Counter On(Object owner, string name) => TestScene.CountCalls(new GameObject(name), TestScene.Field<UltEvent>(owner, name));

    [Fact]
    public void EnemyInputWalksItsRouteChasesAndStopsBeforeWhatBlocksAndTVEnemyLosesItsArmourFirst()
    {
        EngineHost.Reset();
        Player2D hero = null;
        SimpleEnemy simple = null;
        TVEnemy tv = null;
        Renderer[] parts = null;
        EngineHost.Build(() =>
        {
            hero = Hero(Vector3.up * 0.5f);
            // The enemy sits between route points at z = 10 and z = 0. It has sight 6 and one
            // life, and at about 20.6 from the hero it cannot see it.
            simple = Enemy<SimpleEnemy>("Simple", new Vector3(20, 0.5f, 5), 6, 1, "Attack", "Dead");
            var route = new[] { Thing("A", true).transform, Thing("B", true).transform };
            route[0].position = new Vector3(20, 0.5f, 10);
            route[1].position = new Vector3(20, 0.5f, 0);
            var input = simple.gameObject.AddComponent<EnemyInput>();
            EngineHost.Set(input, "targets", route);
            EngineHost.Set(input, "speed", 2f);
            EngineHost.Set(input, "followSpeed", 3f);

            // The TV enemy stands 3 from the hero, inside its sight of 6, and has two lives.
            tv = Enemy<TVEnemy>("TV", new Vector3(-3, 0.5f, 0), 6, 2, "Targeting", "Dead");
            parts = new Renderer[] { Thing("Armor", true).AddComponent<MeshRenderer>(), Thing("Wings", true).AddComponent<MeshRenderer>(), Thing("Bomb", true).AddComponent<MeshRenderer>() };
            // The TV starts armoured in Kamikaze mode, and its armour, wings and bomb each use one
            // of the parts renderers.
            EngineHost.Set(tv, "armored", true);
            EngineHost.Set(tv, "flyMode", TVEnemy.FlyMode.Kamikaze);
            EngineHost.Set(tv, "armor", new[] { parts[0] });
            EngineHost.Set(tv, "flight", new[] { parts[1] });
            EngineHost.Set(tv, "kamikaze", new[] { parts[2] });
            EngineHost.Set(tv, "stunStars", Thing("Stars"));
            EngineHost.Set(tv, "hurtHitBox", Thing("Hurt", true));
        });

        EngineHost.Step(3);                          // the route runs along z: it heads for B and keeps at it
        Assert.Same(hero, tv.target);
        Assert.True(tv.GetComponent<Animator>().GetBool("Targeting"));
        // The check runs before each step, so over four frames the enemy keeps walking toward B at
        // speed 2 along -z.
        for (int i = 0; i < 4; i++, EngineHost.Step(1))
            Assert.Equal(new Vector3(0, 0, -2), simple.absoluteMovement);
        // Once it is placed on B, the enemy turns back toward A along +z.
        simple.transform.position = new Vector3(20, 0.5f, 0);
        EngineHost.Step(2);
        Assert.Equal(new Vector3(0, 0, 2), simple.absoluteMovement);
        // At x = 25 the hero is 5 from the enemy at x = 20, inside its sight of 6, so the enemy
        // chases along +x at followSpeed 3.
        hero.transform.position = new Vector3(25, 0.5f, 0);
        EngineHost.Step(3);
        Assert.Same(hero, simple.target);
        Assert.Equal(new Vector3(3, 0, 0), simple.absoluteMovement);
        hero.transform.position = new Vector3(22, 0.5f, 0);
        EngineHost.Step(2);                          // the player stands within a step: it stops in front of it
        Assert.Equal(Vector3.zero, simple.absoluteMovement);
        // Attack(true) sets the Attack bool. A single hit then kills the one-life enemy and sets
        // Dead.
        simple.Attack(true);
        Assert.True(simple.GetComponent<Animator>().GetBool("Attack"));
        Hit(simple, hero);
        Assert.True(simple.dead);
        Assert.True(simple.GetComponent<Animator>().GetBool("Dead"));

        // In Kamikaze mode the armour and bomb parts are shown, the wings are hidden, and FlyState
        // is 2.
        Assert.Equal(new[] { true, false, true }, System.Array.ConvertAll(parts, p => p.enabled));
        Assert.Equal(2, tv.GetComponent<Animator>().GetInteger("FlyState"));
        var stars = TestScene.Field<GameObject>(tv, "stunStars");
        Hit(tv, hero);                               // the armour takes the hits until it breaks
        Assert.True(tv.isStunned && stars.activeSelf && parts[0].enabled);
        // A hit of 2 breaks the armour without costing a life, so both lives remain for the next
        // two hits.
        Hit(tv, hero, 2);
        Assert.False(parts[0].enabled);
        Assert.Equal(2, tv.damageable.currentLives);
        Hit(tv, hero);
        Assert.Equal(1, tv.damageable.currentLives);
        Hit(tv, hero);
        Assert.True(tv.dead);
        Assert.False(stars.activeSelf || TestScene.Field<GameObject>(tv, "hurtHitBox").activeSelf);
        // A hit on the dead enemy and 80 further frames must raise no exception.
        Hit(tv, hero);
        EngineHost.Step(80);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SimpleRouteInputWalksARouteAlongZToItsEnd()
    {
        EngineHost.Reset();
        SimpleEnemy walker = null;
        var route = new Transform[3];
        EngineHost.Build(() =>
        {
            Hero(new Vector3(-20, 0.5f, 0));
            // With sight 1 and the hero 20 away, the walker never chases, so only the route drives
            // it.
            walker = Enemy<SimpleEnemy>("Walker", new Vector3(0, 0.5f, 0), 1, 1);
            for (int i = 0; i < 3; i++)
                (route[i] = Thing("Point" + i, true).transform).position = new Vector3(0, 0.5f, 5 * i);
            var input = walker.gameObject.AddComponent<SimpleRouteInput>();
            // targets is public, so it is set directly; speed is private and is set by name.
            input.targets = route;
            EngineHost.Set(input, "speed", 2f);
        });

        // from each point it heads on to the next along z; from the last it turns back to the first
        foreach (var (next, heading) in new[] { (1, 2f), (2, 2f), (0, -2f) })
        {
            // Three frames let the walker settle on a heading. It is then moved onto the next
            // point to start the following leg.
            EngineHost.Step(3);
            Assert.Equal(new Vector3(0, 0, heading), walker.absoluteMovement);
            walker.transform.position = route[next].position;
        }
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void StoneguyShedsItsStonesSpinsAtThePlayerAndDiesOnlyOnceItsStackHasFallen()
    {
        EngineHost.Reset();
        Player2D hero = null;
        Stoneguy guy = null;
        Attacker spin = null;
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(1, 0.5f, 0));
            // With lives 0 this enemy has no damageable. Its sight of 8 covers the hero, who
            // stands 1 away.
            guy = Enemy<Stoneguy>("Stoneguy", new Vector3(0, 0.5f, 0), 8, 0);
            // A controller with Idle and Schrei states, each one second long, replaces the
            // parameter-only controller from Enemy.
            var moves = new RuntimeAnimatorController();
            moves.AddState("Idle", new AnimationClip { length = 1 });
            moves.AddState("Schrei", new AnimationClip { length = 1 });
            guy.GetComponent<Animator>().runtimeAnimatorController = moves;
            // Builds a stone prefab with an inactive Stein child that has a kinematic body,
            // DynamicBody, DelayedEvent and BlinkAndDisappear. The prefab's Haufenstein has its
            // stone field set to that child.
            GameObject Stone(string name)
            {
                var prefab = EngineHost.CreatePrefab(name);
                var stone = Thing("Stein", false, prefab.transform);
                stone.AddComponent<Rigidbody>().isKinematic = true;
                stone.AddComponent<DynamicBody>();
                stone.AddComponent<DelayedEvent>();
                stone.AddComponent<BlinkAndDisappear>();
                EngineHost.Set(prefab.AddComponent<Haufenstein>(), "stone", stone);
                return prefab;
            }
            EngineHost.Set(guy, "stone", Stone("Haufen"));
            EngineHost.Set(guy, "powerupStone", Stone("Powerhaufenstein"));
            // The stack holds 3 stones, and the test expects exactly one of them to be the
            // power-up stone.
            EngineHost.Set(guy, "count", (byte)3);
            EngineHost.Set(guy, "powerupCount", (byte)1);
            EngineHost.Set(guy, "stoneHeight", 0.5f);
            // The mouth is a trigger hitbox at the enemy's centre, which overlaps the hero beside
            // it.
            var mouth = Box("Mouth", Vector3.zero, true, guy.transform).AddComponent<Attacker>();
            EngineHost.Set(guy, "mouthAttack", mouth);
            var hitbox = Thing("Spin", true, guy.transform);
            spin = hitbox.AddComponent<Attacker>();
            EngineHost.Set(guy, "spinAttack", spin);
            EngineHost.Set(guy, "spinAttackHitbox", hitbox);
            EngineHost.Set(guy, "rotationContainer", Thing("Turn", true, guy.transform));
            EngineHost.Set(guy, "head", Thing("Head", true, guy.transform).transform);
            // These parts start inactive, made by Thing without a parent.
            foreach (var part in new[] { "shadow", "view", "stunStars" })
                EngineHost.Set(guy, part, Thing(part));
            EngineHost.Set(guy, "hurtHitBox", Thing("Hurt", true));
        });
        var attacked = On(guy, "onAttack");
        var idle = On(guy, "onIdle");
        var damaged = On(guy, "onDamage");
        var died = On(guy, "onDeath");

        // After five frames the three-stone stack is built and the hero is the target.
        EngineHost.Step(5);
        var stones = guy.GetComponentsInChildren<Haufenstein>();
        Assert.Equal(3, guy.currentCount);
        Assert.Single(stones, s => s.name == "Powerhaufenstein(Clone)");
        Assert.Same(hero, guy.target);
        Assert.True(hero.damageable.currentLives < 50); // its mouth bit the player beside it
        // Attack(true) enables the spin attacker and fires onAttack once.
        guy.Attack(true);
        Assert.True(spin.enabled);
        Assert.Equal(1, attacked.calls);
        var idleBefore = idle.calls;
        EngineHost.Step(70);                         // the scream is over: the spin stops
        Assert.False(spin.enabled);
        Assert.True(idle.calls > idleBefore);

        // The first stone's Stein child is kept so the test can follow it after it is shed.
        var shed = TestScene.Field<GameObject>(stones[0], "stone");
        // The stone is attacked directly, without a hitbox.
        stones[0].OnBodyAttacked(hero, new Attacker.Data(1));
        EngineHost.Step(2);                          // the stack closes up the frame after the stone is gone
        Assert.Equal(2, guy.currentCount);
        Assert.True(shed.activeSelf && shed.transform.parent == null && !shed.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1, damaged.calls);
        Hit(guy, hero);                              // a hit on the body throws off all the rest
        EngineHost.Step(2);
        Assert.Equal(0, guy.currentCount);
        Hit(guy, hero);                              // still standing until the stack has fallen
        Assert.False(guy.dead);
        // 120 frames let the emptied stack finish falling, after which one more hit kills the
        // enemy and fires onDeath once.
        EngineHost.Step(120);
        Hit(guy, hero);
        Assert.True(guy.dead);
        Assert.Equal(1, died.calls);
        Assert.False(TestScene.Field<GameObject>(guy, "hurtHitBox").activeSelf);
        EngineHost.Step(200);                        // the shed stones blink away
        Assert.True(shed == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void QuadropusThrowsItsBallAtThePlayerTheKickedBallFliesBackAndWithoutABallAHitKillsIt()
    {
        EngineHost.Reset();
        Player2D hero = null;
        Quadropus quad = null;
        QuadropusBall prefab = null;
        EngineHost.Build(() =>
        {
            // The hero stands at x = 6, inside the Quadropus's sight of 10.
            hero = Hero(new Vector3(6, 0.5f, 0));
            quad = Enemy<Quadropus>("Quadropus", new Vector3(0, 0.5f, 0), 10, 0);
            var ball = EngineHost.CreatePrefab("Ball");
            ball.AddComponent<SphereCollider>().isTrigger = true;
            ball.AddComponent<AudioSource>();
            prefab = ball.AddComponent<QuadropusBall>();
            prefab.rigidbody = ball.AddComponent<Rigidbody>();
            // The ball is a prefab with a trigger sphere, an audio source and a rigidbody. It is
            // held at one unit above the enemy and respawns after one second.
            EngineHost.Set(quad, "throwable", prefab);
            EngineHost.Set(quad, "throwableParent", quad.transform);
            EngineHost.Set(quad, "throwableOffset", Vector3.up);
            EngineHost.Set(quad, "throwableRespawnDuration", 1f);
            EngineHost.Set(quad, "stunStars", Thing("Stars"));
        });
        var thrown = On(quad, "onThrow");
        var ballHit = On(quad, "onBallHit");
        var damaged = On(quad, "onDamage");
        var died = On(quad, "onDeath");
        // The held ball is whichever QuadropusBall is among the enemy's children; the result is
        // null while none is held.
        QuadropusBall Held() => quad.GetComponentInChildren<QuadropusBall>();

        EngineHost.Step(3);
        Assert.Same(hero, quad.target);
        // Facing the hero at +x makes the enemy's forward point almost exactly along
        // Vector3.right.
        quad.LookAtPlayer();
        Assert.True(Vector3.Dot(quad.transform.forward, Vector3.right) > 0.99f);
        var ball = Held();
        // Counts calls of the named UltEvent on the ball that is currently held.
        Counter Of(string name) => TestScene.CountCalls(new GameObject(name), TestScene.Field<UltEvent>(ball, name));
        var (flew, landed, kicked, exploded) = (Of("onThrow"), Of("onLand"), Of("onKick"), Of("onExplode"));
        var burst = Vector3.zero;
        // Records the ball's position at the moment it bursts, so the test can check where it
        // exploded.
        TestScene.Field<UltEvent>(ball, "onExplode").DynamicCalls += () => burst = ball.transform.position;
        // Throw(true) starts the throw, and ThrowAction releases the ball. onThrow and onBallHit
        // on the enemy and onThrow on the ball each fire once.
        quad.Throw(true);
        quad.ThrowAction();                          // the throw animation lets go of the ball
        Assert.Equal(1, thrown.calls);
        Assert.Equal(1, ballHit.calls);
        Assert.Equal(1, flew.calls);
        Assert.Null(Held());
        EngineHost.Step(30);
        Assert.Equal(1, exploded.calls);             // it burst on the player
        // The burst must lie within 1.5 of the hero, and the ball lands once with a non-kinematic
        // body.
        Assert.True(Vector3.Distance(burst, hero.transform.position) < 1.5f);
        Assert.Equal(1, landed.calls);
        Assert.False(ball.rigidbody.isKinematic);

        EngineHost.Step(40);                         // a new ball grows in its hand
        Assert.NotNull(Held());
        Assert.True(quad.GetComponent<Animator>().GetBool("Throwable"));
        ball.Damage(hero, new Attacker.Data(1));     // the player kicks the old one back at it
        EngineHost.Step(60);
        Assert.Equal(1, kicked.calls);
        Assert.Equal(2, exploded.calls);
        // The kicked ball's second burst must lie within 0.5 of the Quadropus.
        Assert.True(Vector3.Distance(burst, quad.transform.position) < 0.5f);

        Hit(quad, hero);                             // while it holds a ball, a hit makes it throw and reel
        Assert.Equal(1, damaged.calls);
        Assert.Equal(2, ballHit.calls);
        Assert.True(quad.isStunned);
        Assert.False(quad.dead);
        // The stun stars show one frame after the hit.
        EngineHost.Step(1);
        Assert.True(TestScene.Field<GameObject>(quad, "stunStars").activeSelf);
        // A second hit, now without a ball in hand, kills it and fires onDeath once.
        Hit(quad, hero);
        Assert.True(quad.dead);
        Assert.Equal(1, died.calls);
        EngineHost.Step(80);                         // the dead one grows no ball
        Assert.Null(Held());

        // A ball placed in the scene (no prefab) is taken in hand as it is.
        Quadropus keeper = null;
        QuadropusBall placed = null;
        EngineHost.Build(() =>
        {
            // The keeper stands 50 along z, far from the first scene, and its ball is a scene
            // object rather than a prefab.
            keeper = Enemy<Quadropus>("Keeper", new Vector3(0, 0.5f, 50), 10, 0);
            placed = Thing("Placed Ball", true).AddComponent<QuadropusBall>();
            placed.rigidbody = placed.gameObject.AddComponent<Rigidbody>();
            EngineHost.Set(keeper, "throwable", placed);
            EngineHost.Set(keeper, "throwableParent", keeper.transform);
            EngineHost.Set(keeper, "stunStars", Thing("Stars"));
        });
        EngineHost.Step(2);
        // The placed ball is reparented under the keeper's throwableParent.
        Assert.Same(keeper.transform, placed.transform.parent);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LeggedTVWidensItsSightOnDetectionLocksOnAttackResetsWhenThePlayerIsGoneAndShowsItsDamage()
    {
        EngineHost.Reset();
        Player2D hero = null;
        LeggedTVEnemy legged = null;
        SphereCollider sight = null;
        EngineHost.Build(() =>
        {
            hero = Hero(new Vector3(5, 0.5f, 0));
            // Enemy sets the detector's radius to 1 here, yet the checks below expect 6 once the
            // player is lost.
            legged = Enemy<LeggedTVEnemy>("LeggedTV", Vector3.up * 0.5f, 1, 8);
            sight = legged.GetComponentInChildren<SphereCollider>();
            EngineHost.Set(legged, "sphereDetectionCollider", sight);
            // Each visual and damage part starts inactive.
            foreach (var part in new[] { "detectedVisuals", "lockedVisuals", "jumpVisuals", "stunStars", "firstStageDamageEffects", "secondStageDamageEffect" })
                EngineHost.Set(legged, part, Thing(part));
            EngineHost.Set(legged, "hurtbox", Thing("Hurt", true));
        });
        var detected = On(legged, "onDetected");
        var locked = On(legged, "onLock");
        var attacked = On(legged, "onAttack");
        var damaged = On(legged, "onDamage");
        var blinked = On(legged, "onBlink");
        GameObject Part(string name) => TestScene.Field<GameObject>(legged, name);

        EngineHost.Step(3);                          // its first sight of 6 reaches the player at 5
        Assert.Same(hero, legged.target);
        Assert.Equal(1, detected.calls);
        // Detection widens the sight to 12.
        Assert.Equal(12, sight.radius);
        Assert.True(Part("detectedVisuals").activeSelf);
        // After 70 frames the detected visuals are hidden again.
        EngineHost.Step(70);
        Assert.False(Part("detectedVisuals").activeSelf);
        // Locking on during an attack fires onLock and onAttack once each and widens the sight to
        // 20.
        legged.Attack(true);
        Assert.Equal(1, locked.calls);
        Assert.Equal(1, attacked.calls);
        Assert.Equal(20, sight.radius);
        legged.OnPlayerScanned(hero);                // only a walking player is scanned
        Assert.False(hero.isStunned);
        // Deactivating the hero clears the target and returns the sight to 6. Reactivating it
        // counts as a second detection.
        hero.gameObject.SetActive(false);
        EngineHost.Step(3);
        Assert.Null(legged.target);
        Assert.Equal(6, sight.radius);
        hero.gameObject.SetActive(true);
        EngineHost.Step(3);
        Assert.Equal(2, detected.calls);

        // With 8 lives, hits of 2 leave 6, 4, 2 and then 0. The first hit shows the first-stage
        // effects and the second swaps them for the second stage. The third fires onBlink, and the
        // fourth kills the enemy.
        Hit(legged, hero, 2);
        EngineHost.Step(1);
        Assert.Equal(1, damaged.calls);
        Assert.True(legged.isStunned && Part("stunStars").activeSelf && Part("firstStageDamageEffects").activeSelf);
        Hit(legged, hero, 2);
        EngineHost.Step(1);
        Assert.True(Part("secondStageDamageEffect").activeSelf && !Part("firstStageDamageEffects").activeSelf);
        Assert.Equal(0, blinked.calls);
        Hit(legged, hero, 2);
        EngineHost.Step(1);
        Assert.Equal(1, blinked.calls);
        Hit(legged, hero, 2);
        Assert.True(legged.dead);
        // Death hides the hurtbox and the stun stars.
        Assert.False(Part("hurtbox").activeSelf || Part("stunStars").activeSelf);
        EngineHost.Step(60);
        Assert.Empty(EngineHost.Exceptions);
    }
}
