/*
 * Drives the minigame components through whole rounds on a stepped engine host: each test resets
 * EngineHost, builds its scene inside EngineHost.Build, then advances frames with Step and asserts
 * on events, scores, positions and object state. Private fields are filled by name through
 * EngineHost.Set, and UltEvent calls are counted through TestScene.CountCalls or handlers added to
 * DynamicCalls. Static helpers build the recurring pieces: kinematic FloatingPlayers, fully
 * equipped DefaultPlayers, a floor, the inventory HUD, the PlayerInfo entry, power bars, balls and
 * basketball competitors. SetStruct and Audio fill struct-typed and audio fields, and the nested
 * Stick controller feeds a fixed movement vector to its player. Several tests seed Random and
 * create Savegame.self before Build.
 */
using System.Reflection;
using UltEvents;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MinigameTests
{
    [Fact]
    public void QuickTimeCountsItsPressesUntilItsEndAndRestarts()
    {
        // Every test here begins with Reset and ends by asserting EngineHost.Exceptions is empty,
        // so an exception thrown in any stepped frame fails the test even when the other
        // assertions pass.
        EngineHost.Reset();
        QuickTime quickTime = null;
        // Three count stages, one event each; with amount 2, the expected counts show the first
        // event firing after the second press.
        var events = new[] { new UltEvent(), new UltEvent(), new UltEvent() };
        EngineHost.Build(() =>
        {
            quickTime = new GameObject("QuickTime").AddComponent<QuickTime>();
            EngineHost.Set(quickTime, "doneCountEvents", events);
            EngineHost.Set(quickTime, "amount", 2);
        });
        var calls = new int[3];
        // Each handler captures its own copy of the index; capturing the loop variable i itself
        // would leave every handler seeing 3 after the loop and indexing past the end of calls.
        for (int i = 0; i < 3; i++) { int index = i; events[i].DynamicCalls += () => calls[index]++; }
        // One press is a key-down frame followed by a key-up frame, so each call gives QuickTime a
        // fresh press of L rather than one long held key.
        void Press() { Input.SetKey(KeyCode.L, true); EngineHost.Step(1); Input.SetKey(KeyCode.L, false); EngineHost.Step(1); }

        Press();
        Press();
        // Two presses, matching amount 2, have fired only the first event.
        Assert.Equal(new[] { 1, 0, 0 }, calls);
        // After a 130-frame wait a single press is expected to fire the second event, and 70 idle
        // frames later the third fires with no input at all.
        EngineHost.Step(130);
        Press();
        Assert.Equal(new[] { 1, 1, 0 }, calls);
        EngineHost.Step(70);
        Assert.Equal(new[] { 1, 1, 1 }, calls);
        EngineHost.Step(130);
        Press();                                     // past the last event: nothing more happens
        Assert.Equal(new[] { 1, 1, 1 }, calls);
        Assert.Empty(EngineHost.Exceptions);

        // RestartQuickTime starts over at the first stage: after the same 130-frame wait one press
        // takes event 0's count from 1 to 2, while events 1 and 2 stay at 1.
        quickTime.RestartQuickTime();
        EngineHost.Step(130);
        Press();
        Assert.Equal(new[] { 2, 1, 1 }, calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// A bare FloatingPlayer with a box collider and a kinematic rigidbody: tests move it by
    /// setting transform.position, it does not fall, and it still takes part in trigger contacts.
    /// </summary>
    static FloatingPlayer Hero(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        return go.AddComponent<FloatingPlayer>();
    }

    // A DefaultPlayer as the world's prefab makes it: body, capsule, visuals, shadow, and the punch that its attack starts.
    static DefaultPlayer Athlete(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        var capsule = go.AddComponent<CapsuleCollider>();
        // A height of 0.8 puts the capsule's bottom 0.4 below the object's position, so callers
        // place athletes at y 0.4 to stand them on the floor whose top is y 0.
        capsule.height = 0.8f;
        capsule.radius = 0.3f;
        go.AddComponent<DynamicBody>();
        // This one sprite material is used both on the visuals' renderer and on every side of the
        // flip-sprite set below.
        var sprite = new Material(Shader.Find("Riverside/Sprite"));
        var visuals = new GameObject("Visuals");
        visuals.transform.SetParent(go.transform, false);
        visuals.AddComponent<MeshRenderer>().material = sprite;
        var shadow = new GameObject("Shadow");
        shadow.transform.SetParent(go.transform, false);
        // The shadow gets its own Standard-shader material, separate from the sprite material.
        shadow.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        var punch = new GameObject("Punch");
        punch.transform.SetParent(go.transform, false);
        // The punch's trigger sphere is a child of the player, so it moves with the body; the spin
        // attacker created below is an unparented object.
        punch.AddComponent<SphereCollider>().isTrigger = true;
        var player = go.AddComponent<DefaultPlayer>();
        EngineHost.Set(player, "shadow", shadow.transform);
        EngineHost.Set(player, "punchAttacker", punch.AddComponent<Attacker>());
        EngineHost.Set(player, "spinAttacker", new GameObject("Spin").AddComponent<Attacker>());
        EngineHost.Set(player, "attackRangeVisual", new GameObject("Spin Range"));
        EngineHost.Set(player, "stunStars", new GameObject("Stars"));
        // The landing smoke is an engine-host prefab rather than a scene object.
        player.jumpLandingSmoke = EngineHost.CreatePrefab("Smoke");
        var looks = visuals.AddComponent<FlipSpritePlayerVisuals>();
        looks.animationInfo = ScriptableObject.CreateInstance<PlayerAnimationInfo>();
        var set = ScriptableObject.CreateInstance<FlipSpritesAnimationSet>();
        // All five sides of the set receive the same material.
        foreach (var side in new[] { "front", "sideFront", "side", "sideBack", "back" }) EngineHost.Set(set, side, sprite);
        // GetFields without binding flags returns only public fields: each FlipSpritesAnimationSet
        // slot gets the one shared set, each AnimationSettings slot a new instance, and fields of
        // any other type keep their values.
        foreach (var f in typeof(PlayerAnimationInfo).GetFields())
            if (f.FieldType == typeof(FlipSpritesAnimationSet)) f.SetValue(looks.animationInfo, set);
            else if (f.FieldType == typeof(AnimationSettings)) f.SetValue(looks.animationInfo, new AnimationSettings());
        // Visuals are assigned only after the animation info is filled.
        player.visuals = looks;
        return player;
    }

    static void Floor()
    {
        // PlayerInfo.settings is reached through the type, so this default ground is shared by
        // everything in the test; each caller replaces it with a fresh GroundOptions asset.
        PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
        var floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>();
        // A 100 × 1 × 100 box centred at y −0.5 gives a slab whose top face lies at y 0 and spans
        // −50 to 50 on x and z.
        floor.transform.localScale = new Vector3(100, 1, 100);
        floor.transform.position = new Vector3(0, -0.5f, 0);
    }

    // The inventory's display, which a DefaultPlayer refreshes
    static void Hud()
    {
        var hud = new GameObject("Inventory").AddComponent<Inventory>();
        // Each name is used twice, as the Inventory field set and as the name of the GameObject
        // holding its Image.
        foreach (var image in new[] { "enduranceDisplay", "extraEnduranceDisplay", "coinImage" })
            EngineHost.Set(hud, image, new GameObject(image).AddComponent<Image>());
        foreach (var fader in new[] { "enduranceFader", "coinFader" })
            EngineHost.Set(hud, fader, new GameObject(fader).AddComponent<CanvasGroupFader>());
        EngineHost.Set(hud, "coinCountText", new GameObject("Coins").AddComponent<TMPro.TextMeshProUGUI>());
        EngineHost.Set(hud, "essenceUI", new GameObject("Essence").AddComponent<EssenceUI>());
        EngineHost.Set(hud, "shortcuts", new GameObject("Shortcuts"));
        // The CanvasGroup sits on the Inventory's own GameObject, unlike the other display parts.
        EngineHost.Set(hud, "inventoryGroup", hud.gameObject.AddComponent<CanvasGroup>());
    }

    /// <summary>
    /// Registers a PlayerInfo holding exactly one player entry: its camera lives on a new Camera
    /// object whose controller is disabled right after it is added, and actionButton stays null
    /// unless a caller passes one, as the mole test does.
    /// </summary>
    static void World(Player main, PseudoParent actionButton = null)
    {
        var cam = new GameObject("Camera");
        var controller = cam.AddComponent<PlayerCameraController>();
        controller.enabled = false;
        EngineHost.Set(new GameObject("PlayerInfo").AddComponent<PlayerInfo>(), "players",
            new[] { new PlayerInfo.Data { player = main, camera = cam.AddComponent<Camera>(), cameraController = controller, actionButton = actionButton } });
    }

    /// <summary>
    /// A PowerBar prefab whose cursor is a separate, unparented transform; each basketball test
    /// builds one and hands it to every ball it makes.
    /// </summary>
    static PowerBar PowerBarPrefab()
    {
        var bar = EngineHost.CreatePrefab("PowerBar").AddComponent<PowerBar>();
        EngineHost.Set(bar, "cursor", new GameObject("Cursor").transform);
        return bar;
    }

    /// <summary>
    /// A ball prefab of the given kind with a trigger sphere, kinematic rigidbody, trail, BallInfo
    /// and a BallCharger bound to the given power bar, plus an Animator child.
    /// </summary>
    static GameObject Ball(string name, BallInfo.BallKind kind, PowerBar bar)
    {
        var ball = EngineHost.CreatePrefab(name);
        ball.AddComponent<SphereCollider>().isTrigger = true;
        ball.AddComponent<Rigidbody>().isKinematic = true;
        ball.AddComponent<TrailRenderer>();
        ball.AddComponent<BallInfo>().ballKind = kind;
        EngineHost.Set(ball.AddComponent<BallCharger>(), "powerBar", bar);
        new GameObject("Animation").AddComponent<Animator>().transform.SetParent(ball.transform);
        return ball;
    }

    /// <summary>
    /// Builds a BasketballCompetitor under the game root at the given position and score; its three
    /// Part children become the target, the animation parent and a skinned-mesh part with a
    /// Standard material.
    /// </summary>
    static BasketballCompetitor Competitor(Transform game, Vector3 position, uint score, Player player)
    {
        var go = new GameObject("Competitor");
        go.transform.SetParent(game);
        go.transform.position = position;
        go.AddComponent<Animator>();
        var parts = new Transform[3];
        for (int i = 0; i < 3; i++) { parts[i] = new GameObject("Part" + i).transform; parts[i].SetParent(go.transform, false); }
        parts[2].gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        // The check uses Unity's bool conversion, so a null player skips this; a given player
        // becomes the competitor's child and gets a Hand child with a sphere collider, while the
        // main competitor, built with null, has neither.
        if (player) { player.transform.SetParent(go.transform); new GameObject("Hand").AddComponent<SphereCollider>().transform.SetParent(player.transform); }
        var competitor = go.AddComponent<BasketballCompetitor>();
        // The starting score is written straight into the _score field instead of going through
        // SetScore.
        EngineHost.Set(competitor, "_score", score);
        EngineHost.Set(competitor, "scoreText", new GameObject("Score").AddComponent<TMPro.TextMeshProUGUI>());
        EngineHost.Set(competitor, "target", parts[0]);
        EngineHost.Set(competitor, "animationParent", parts[1]);
        // Every sprite and part field gets its own empty GameObject named after the field.
        foreach (var field in new[] { "hitSprite", "failSprite", "oneUpSprite", "threeUpSprite", "killedSprite", "sizeTrigger", "toilet", "stand", "basket", "net", "deadStand" })
            EngineHost.Set(competitor, field, new GameObject(field));
        return competitor;
    }

    [Fact]
    public void BasketballShotsThroughThePowerBarScoreUntilTheRoundIsWon()
    {
        EngineHost.Reset();
        // Seed 3 fixes Unity's random sequence before any component runs, so each run of this
        // round draws the same values.
        Random.InitState(3);
        // The savegame exists, with pixel mode off, before Build creates the components.
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        DefaultPlayer hero = null, rival = null;
        BasketballCompetitor mine = null, theirs = null;
        BasketballGame game = null;
        ScoreInvestigatorBattleRoyale investigator = null;
        var hearts = new System.Collections.Generic.List<GameObject>();
        EngineHost.Build(() =>
        {
            Floor();
            hero = Athlete("Hero", new Vector3(20, 0.4f, 0));
            World(hero);
            Hud();
            var bar = PowerBarPrefab();
            var root = new GameObject("Game");
            var loot = root.AddComponent<BasketballLootSpawner>();
            EngineHost.Set(loot, "box", EngineHost.CreatePrefab("Box"));
            EngineHost.Set(loot, "specialBalls", new[] { Ball("Heart", BallInfo.BallKind.Heart, bar) });
            // Both additional times are zeroed, leaving lootTime 2 and specialBallTime 100 as the
            // only values set for the spawner.
            foreach (var time in new[] { "lootTimeAdditional", "specialBallTimeAdditional" })
                EngineHost.Set(loot, time, 0f);
            EngineHost.Set(loot, "lootTime", 2f);
            EngineHost.Set(loot, "specialBallTime", 100f);   // no heart ball in this round
            investigator = root.AddComponent<ScoreInvestigatorBattleRoyale>();
            game = root.AddComponent<BasketballGame>();
            investigator.game = game;
            investigator.loseCanvas = new GameObject("Lose");
            EngineHost.Set(investigator, "playerCrown", EngineHost.CreatePrefab("Crown").AddComponent<SmoothParent>());
            EngineHost.Set(investigator, "basketCrown", EngineHost.CreatePrefab("BasketCrown").AddComponent<SmoothParent>());
            // Two heart objects start the list with counterForHearts 2; the assertions expect the
            // list to shrink to 1 when the main competitor loses a point and to grow to 4 after
            // the kill.
            for (int i = 0; i < 2; i++) { var heart = new GameObject("Heart" + i); heart.AddComponent<Animator>(); hearts.Add(heart); }
            EngineHost.Set(investigator, "heartsPerScore", hearts);
            EngineHost.Set(investigator, "counterForHearts", 2);
            var heartPrefab = EngineHost.CreatePrefab("HeartPrefab");
            heartPrefab.AddComponent<Animator>();
            EngineHost.Set(investigator, "heartParentPrefab", heartPrefab);
            EngineHost.Set(investigator, "heartsPositionTransfrom", new GameObject("Hearts").transform);
            // Balls the game spawns come from this Default-kind prefab, sharing the one power bar.
            EngineHost.Set(game, "spawnBall", Ball("Ball", BallInfo.BallKind.Default, bar).GetComponent<BallCharger>());
            EngineHost.Set(game, "lootSpawner", loot);
            EngineHost.Set(game, "scoreInvestigator", investigator);
            // The main competitor starts at score 2 with no player; the rival's competitor, built
            // below, starts at 1, so a single hit on it ends it.
            mine = Competitor(root.transform, new Vector3(0, 0, 30), 2, null);
            EngineHost.Set(investigator, "mainCompetitor", mine);
            rival = Athlete("Rival", new Vector3(-3, 0.4f, 0));
            var input = rival.gameObject.AddComponent<BasketballInput>();
            // With hitRatio and directRatio both at 1, the assertions expect the rival's shot to
            // be a direct hit on the main competitor.
            EngineHost.Set(input, "hitRatio", 1f);
            EngineHost.Set(input, "directRatio", 1f);
            theirs = Competitor(root.transform, new Vector3(0, 0, -30), 1, rival);
        });
        // won counts winEvent calls on the investigator.
        var won = TestScene.CountCalls(investigator.gameObject, TestScene.Field<UltEvent>(investigator, "winEvent"));
        PlayerInfo.GetPlayer().camera = null;         // the sprites face no camera: FlipSprites shows their front
        // Each player aims at the other side: the hero at the rival's competitor, the rival at the
        // main one.
        hero.target = theirs;
        rival.target = mine;

        // the field gets a ball for each living player; the opponent walks to the nearest, the hero takes the other
        EngineHost.Step(130);
        Assert.Equal(2, game.balls.Count);
        // Placing the hero right on the second ball makes that ball its pick-up; two frames later
        // the ball is expected to be the hero's child.
        hero.transform.position = game.balls[1].transform.position;
        EngineHost.Step(2);
        // A BallShooter on a player is what the assertions below treat as holding a ball, so it is
        // read only after the pick-up.
        var heroShooter = hero.GetComponent<BallShooter>();
        var heroBall = game.balls[1].GetComponent<BallInfo>();
        Assert.Equal(hero.transform, heroBall.transform.parent);

        // the opponent shoots when its bar shows the state it wants: a direct hit costs the main competitor a point
        for (int i = 0; i < 600 && !rival.GetComponent<BallShooter>(); i++) EngineHost.Step(1);
        Assert.NotNull(rival.GetComponent<BallShooter>());
        for (int i = 0; i < 300 && rival.GetComponent<BallShooter>(); i++) EngineHost.Step(1);
        // 120 more frames let the shot reach the basket before the score is checked.
        EngineHost.Step(120);
        Assert.Equal(1u, mine.score);
        Assert.Single(hearts);

        // the hero shoots in the bar's success zone: the rival's last point is gone, the round is won
        while (heroShooter.activePowerBar.state != PowerBar.State.Succeed) EngineHost.Step(1);
        hero.Attack(true);
        Assert.Equal(PowerBar.State.Hit, heroBall.state);
        EngineHost.Step(120);
        // The rival's competitor falls from 1 to dead, the main competitor's score goes from 1 to
        // 4 with one kill, and the rival is expected to be destroyed, so its Unity bool is false.
        Assert.True(theirs.isDead);
        Assert.Equal(4u, mine.score);
        Assert.Equal(1, mine.killCounter);
        Assert.Equal(4, hearts.Count);
        Assert.NotEqual(0, won.calls);
        Assert.False(rival);
        // With lootTime 2 the spawner is expected to have put a Box clone into the scene by now.
        Assert.NotNull(GameObject.Find("Box(Clone)"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BasketballRoundIsLostWhenTheMainCompetitorsLastPointIsHit()
    {
        EngineHost.Reset();
        // The same seed as the winning round, so this round's random draws also repeat from run to
        // run.
        Random.InitState(3);
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        DefaultPlayer rival = null;
        BasketballCompetitor mine = null;
        ScoreInvestigatorBattleRoyale investigator = null;
        EngineHost.Build(() =>
        {
            Floor();
            World(Athlete("Hero", new Vector3(20, 0.4f, 0)));
            Hud();
            var bar = PowerBarPrefab();
            var root = new GameObject("Game");
            var loot = root.AddComponent<BasketballLootSpawner>();
            // Both timers at 100 keep loot and heart balls out of this round.
            EngineHost.Set(loot, "lootTime", 100f);
            EngineHost.Set(loot, "specialBallTime", 100f);
            investigator = root.AddComponent<ScoreInvestigatorBattleRoyale>();
            var game = root.AddComponent<BasketballGame>();
            investigator.game = game;
            investigator.loseCanvas = new GameObject("Lose");
            // The lose canvas starts inactive so the assertion below can see the lose path switch
            // it on.
            investigator.loseCanvas.SetActive(false);
            EngineHost.Set(investigator, "playerCrown", EngineHost.CreatePrefab("Crown").AddComponent<SmoothParent>());
            EngineHost.Set(investigator, "basketCrown", EngineHost.CreatePrefab("BasketCrown").AddComponent<SmoothParent>());
            var heart = new GameObject("Heart");
            heart.AddComponent<Animator>();
            EngineHost.Set(investigator, "heartsPerScore", new System.Collections.Generic.List<GameObject> { heart });
            // One heart with counterForHearts 1, matching the main competitor's single point.
            EngineHost.Set(investigator, "counterForHearts", 1);
            EngineHost.Set(game, "spawnBall", Ball("Ball", BallInfo.BallKind.Default, bar).GetComponent<BallCharger>());
            EngineHost.Set(game, "lootSpawner", loot);
            EngineHost.Set(game, "scoreInvestigator", investigator);
            // The main competitor starts at 1: one direct hit from the rival kills it.
            mine = Competitor(root.transform, new Vector3(0, 0, 30), 1, null);
            EngineHost.Set(investigator, "mainCompetitor", mine);
            rival = Athlete("Rival", new Vector3(-3, 0.4f, 0));
            var input = rival.gameObject.AddComponent<BasketballInput>();
            EngineHost.Set(input, "hitRatio", 1f);
            EngineHost.Set(input, "directRatio", 1f);
            // The rival's competitor is the only one with a player, so the rival is the only
            // thrower in this round.
            Competitor(root.transform, new Vector3(0, 0, -30), 1, rival);
        });
        var lost = TestScene.CountCalls(investigator.gameObject, TestScene.Field<UltEvent>(investigator, "loseEvent"));
        PlayerInfo.GetPlayer().camera = null;
        rival.target = mine;

        // the opponent takes a ball and hits the main competitor's basket: its last point is gone, the round is lost
        for (int i = 0; i < 1200 && !mine.isDead; i++) EngineHost.Step(1);
        EngineHost.Step(5);
        Assert.True(mine.isDead);
        Assert.NotEqual(0, lost.calls);
        Assert.True(investigator.loseCanvas.activeSelf);
        // After the loss, PlayerInfo is expected to be blocked and time scaled down to 0.15.
        Assert.True(PlayerInfo.blocked);
        Assert.Equal(0.15f, Time.timeScale);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BasketballRivalHoldingABallIsKilledAndDropsIt()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        DefaultPlayer hero = null, rival = null;
        BasketballCompetitor theirs = null;
        GameObject ball = null;
        EngineHost.Build(() =>
        {
            Floor();
            hero = Athlete("Hero", new Vector3(20, 0.4f, 0));
            World(hero);
            Hud();
            var bar = PowerBarPrefab();
            var root = new GameObject("Game");
            var loot = root.AddComponent<BasketballLootSpawner>();
            EngineHost.Set(loot, "lootTime", 100f);
            EngineHost.Set(loot, "specialBallTime", 100f);
            var investigator = root.AddComponent<ScoreInvestigatorBattleRoyale>();
            var game = root.AddComponent<BasketballGame>();
            investigator.game = game;
            EngineHost.Set(investigator, "playerCrown", EngineHost.CreatePrefab("Crown").AddComponent<SmoothParent>());
            EngineHost.Set(investigator, "basketCrown", EngineHost.CreatePrefab("BasketCrown").AddComponent<SmoothParent>());
            var prefab = Ball("Ball", BallInfo.BallKind.Default, bar);
            EngineHost.Set(game, "spawnBall", prefab.GetComponent<BallCharger>());
            EngineHost.Set(game, "lootSpawner", loot);
            EngineHost.Set(game, "scoreInvestigator", investigator);
            // The second competitor is built but not given to the investigator as its main
            // competitor in this test.
            Competitor(root.transform, new Vector3(0, 0, 30), 2, null);
            rival = Athlete("Rival", new Vector3(-3, 0.4f, 0));
            rival.gameObject.AddComponent<BasketballInput>();
            theirs = Competitor(root.transform, new Vector3(0, 0, -30), 1, rival);
            // The ball is instantiated at the rival's position, so the rival picks it up within
            // the first frames without moving.
            ball = Object.Instantiate(prefab, rival.transform.position, Quaternion.identity);
        });

        // the rival takes the ball; its last point gone, it leaves the field and lets the ball go
        EngineHost.Step(2);
        Assert.Equal(rival.transform, ball.transform.parent);
        // SetScore with the hero drops the rival's competitor from 1 to 0; two frames later it is
        // dead, the rival destroyed, and the ball unparented with its pick-up sphere disabled.
        theirs.SetScore(hero, 0);
        EngineHost.Step(2);
        Assert.True(theirs.isDead);
        Assert.False(rival);
        Assert.Null(ball.transform.parent);
        Assert.False(ball.GetComponent<SphereCollider>().enabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BallHolderThatIsHitDropsTheBallForOthersAndWithoutBallIsStunned()
    {
        EngineHost.Reset();
        FloatingPlayer holder = null, thief = null;
        EnemyInterrupter interrupter = null;
        GameObject ball = null;
        EngineHost.Build(() =>
        {
            // The holder at x 5 and the thief at x −5 are ten units apart, far beyond the reach of
            // the ball's unit trigger sphere.
            holder = Hero("Holder", new Vector3(5, 0, 0));
            thief = Hero("Thief", new Vector3(-5, 0, 0));
            World(holder);
            interrupter = holder.gameObject.AddComponent<EnemyInterrupter>();
            EngineHost.Set(interrupter, "spriteHit", new GameObject("Hit"));
            EngineHost.Set(interrupter, "spriteSteal", new GameObject("Steal"));
            var bar = PowerBarPrefab();
            // The ball is placed on the holder, so the holder picks it up within two frames.
            ball = Object.Instantiate(Ball("Ball", BallInfo.BallKind.Default, bar), new Vector3(5, 0, 0), Quaternion.identity);
        });

        EngineHost.Step(2);
        Assert.NotNull(holder.GetComponent<BallShooter>());
        // The first hit on a holder is expected to drop the ball without stunning it.
        interrupter.OnAttacked();
        EngineHost.Step(2);
        Assert.Null(holder.GetComponent<BallShooter>());
        Assert.Null(ball.transform.parent);
        Assert.False(holder.isStunned);
        // Moving the thief onto the dropped ball lets it take the ball, which shows the drop left
        // the ball free for others.
        thief.transform.position = ball.transform.position;
        EngineHost.Step(2);
        Assert.NotNull(thief.GetComponent<BallShooter>());
        Assert.Equal(thief.transform, ball.transform.parent);

        // A second hit, now that the holder has no ball, is expected to stun at once, without a
        // stepped frame.
        interrupter.OnAttacked();
        Assert.True(holder.isStunned);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RouletteWheelsOnlyStopOnPossibleUpgradesUntilTheOutfitsAreComplete()
    {
        EngineHost.Reset();
        // Seed 1 fixes the wheel results for this test.
        Random.InitState(1);
        Savegame.self = new Savegame("Test", new SaveLocation());
        // Three outfits built from the constructor values shown; the expected end has outfit 0's
        // healing and stamina both at 11.
        Savegame.self.outfitInfos = new[] { new OutfitInfo(10 + 16 * 11), new OutfitInfo(11 + 16 * 11), new OutfitInfo(11 + 16 * 11) };
        RouletteManager roulette = null;
        var chosen = new System.Collections.Generic.List<int>();
        EngineHost.Build(() =>
        {
            roulette = new GameObject("Roulette").AddComponent<RouletteManager>();
            // Each tuple gives the RouletteManager field to fill, the roulette method its onChosen
            // calls, and the wheel's number of never-marks: 3, 2 and 3.
            var wheels = new[] { ("colorWheel", "SetRandomColor", 3), ("typeWheel", "SetRandomType", 2), ("factorWheel", "SetRandomFactor", 3) };
            for (int w = 0; w < 3; w++)
            {
                var wheel = new GameObject(wheels[w].Item1).AddComponent<RandomWheel>();
                var marks = new GameObject[wheels[w].Item3];
                for (int i = 0; i < marks.Length; i++) marks[i] = new GameObject("Never" + i);
                EngineHost.Set(wheel, "wheel", wheel.transform);
                EngineHost.Set(wheel, "neverMarks", marks);
                // Spin durations rise 0.5, 1.0 and 1.5 from the color wheel to the factor wheel.
                EngineHost.Set(wheel, "spinDuration", 0.5f + w * 0.5f);
                // onChosen is read as UltEventBase so a persistent call can be added without
                // knowing each wheel's generic event type.
                var onChosen = TestScene.Field<UltEventBase>(wheel, "onChosen");
                onChosen.AddPersistentCall(roulette, wheels[w].Item2);
                // Only the color wheel's event is cast to UltEvent<int>, so chosen records the
                // color index of each round.
                if (w == 0) ((UltEvent<int>)onChosen).DynamicCalls += chosen.Add;
                EngineHost.Set(roulette, wheels[w].Item1, wheel);
                // Each wheel's Spin is added to onStartRoulette, so one StartRoulette call spins
                // all three wheels.
                TestScene.Field<UltEvent>(roulette, "onStartRoulette").AddPersistentCall(wheel, nameof(RandomWheel.Spin));
            }
        });
        var finished = TestScene.CountCalls(new GameObject("Finished"), TestScene.Field<UltEvent>(roulette, "onFinishRoulette"));
        var completed = TestScene.CountCalls(new GameObject("Completed"), TestScene.Field<UltEvent>(roulette, "onCompleted"));

        // only green's healing has room: the other colors, stamina and the double factor are never chosen
        for (int round = 0; round < 10 && completed.calls == 0; round++)
        {
            roulette.StartRoulette();
            EngineHost.Step(100);
            roulette.ApplyRoulette();
        }
        // Every recorded color must be 0.
        Assert.All(chosen, color => Assert.Equal(0, color));
        Assert.NotEqual(0, finished.calls);
        // Every round but one counts as finished; with completed at exactly 1, the assertions
        // expect that remaining round to be the completing one.
        Assert.Equal(chosen.Count - 1, finished.calls);
        Assert.Equal(1, completed.calls);
        Assert.Equal(11, Savegame.self.outfitInfos[0].healing);
        Assert.Equal(11, Savegame.self.outfitInfos[0].stamina);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MineCartRaceRunsFromTheCountdownToTheFinishLineDialog()
    {
        EngineHost.Reset();
        // The race sets its own default ground without Floor, so no floor collider exists; the
        // hero and the cart are kinematic and stay where they are put.
        PlayerInfo.settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();
        FloatingPlayer hero = null;
        RaceCountdown countdown = null;
        FinishLine finish = null;
        Animator cart = null;
        ParticleSystem boost = null;
        TMPro.TextMeshProUGUI timer = null;
        GameObject line = null, winActors = null;
        var dialog = new DialogData { startEvent = new UltEvent(), finishEvent = new UltEvent(), music = new DialogMusic() };
        EngineHost.Build(() =>
        {
            hero = Hero("Hero", new Vector3(0, 0, -10));
            World(hero);
            // The DialogManager gets its music AudioSource before the win dialog can start.
            EngineHost.Set(new GameObject("Dialog Box").AddComponent<DialogManager>(), "musicSource", new GameObject("Music").AddComponent<AudioSource>());

            var sprites = new GameObject("Rider").AddComponent<MeshRenderer>().gameObject.AddComponent<FlipSprites>();
            cart = new GameObject("Enemy Cart").AddComponent<Animator>();
            cart.transform.position = new Vector3(5, 0, -10);
            cart.gameObject.AddComponent<BoxCollider>();
            cart.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // EnemyRaceSpeed checks the cart's own transform and plays the cart's own particle
            // system.
            var speed = cart.gameObject.AddComponent<EnemyRaceSpeed>();
            EngineHost.Set(speed, "checkTransform", cart.transform);
            EngineHost.Set(speed, "boostParticles", boost = cart.gameObject.AddComponent<ParticleSystem>());
            var look = ScriptableObject.CreateInstance<FlipSpritesAnimationSet>();
            foreach (var side in new[] { "front", "sideFront", "side", "sideBack", "back" }) EngineHost.Set(look, side, new Material(Shader.Find("Standard")));
            var rider = cart.gameObject.AddComponent<EnemyRaceInput>();
            // Walking and standing share one animation set whose five sides use Standard
            // materials.
            foreach (var field in new[] { "walkingAnimations", "standingAnimations" }) EngineHost.Set(rider, field, look);
            EngineHost.Set(rider, "enemy", sprites);
            EngineHost.Set(rider, "axisRotator", cart.gameObject.AddComponent<AxisRotator>());
            EngineHost.Set(rider, "enterPosition", cart.transform);
            var pad = new GameObject("Boost Pad");
            // The pad is a trigger at x 5, z 0; moving the cart to that point makes the two
            // overlap.
            pad.transform.position = new Vector3(5, 0, 0);
            pad.AddComponent<BoxCollider>().isTrigger = true;
            pad.AddComponent<EnemyRaceBoost>();

            line = new GameObject("Finish Line");
            // The finish line starts inactive with its gate collider disabled; the countdown's
            // startEvent is what activates it.
            line.SetActive(false);
            line.transform.position = new Vector3(0, 0, 20);
            var gate = line.AddComponent<BoxCollider>();
            gate.isTrigger = true;
            gate.enabled = false;
            finish = line.AddComponent<FinishLine>();
            var winDialog = line.AddComponent<MultiDialog>();
            EngineHost.Set(winDialog, "dialogs", new[] { new ParsingDialogData { data = dialog } });
            EngineHost.Set(finish, "winDialog", winDialog);
            foreach (var field in new[] { "timerCanvas", "winActors", "audience" }) EngineHost.Set(finish, field, new GameObject(field));
            // winActors is read back after Set, so the test holds the very object the FinishLine
            // uses.
            winActors = TestScene.Field<GameObject>(finish, "winActors");

            countdown = new GameObject("Countdown").AddComponent<RaceCountdown>();
            countdown.gameObject.SetActive(false);
            EngineHost.Set(countdown, "timerUI", timer = new GameObject("Timer").AddComponent<TMPro.TextMeshProUGUI>());
            // The persistent SetActive(true) call links the countdown's start to the finish line.
            TestScene.Field<UltEvent>(countdown, "startEvent").AddPersistentCall(line, nameof(GameObject.SetActive), true);
        });
        var won = TestScene.CountCalls(line, TestScene.Field<UltEvent>(finish, "winEvent"));
        var dialogs = TestScene.CountCalls(new GameObject("Dialogs"), dialog.startEvent);

        // the countdown starts the race and counts down
        countdown.gameObject.SetActive(true);
        // 30 frames after the countdown object is activated, the line is active and the timer is
        // expected to read 59:50.
        EngineHost.Step(30);
        Assert.True(line.activeSelf);
        Assert.Equal("59:50", timer.text);

        // the opponent's cart runs faster over a boost pad, then slows down to its ground's speed again
        cart.transform.position = new Vector3(5, 0, 0);
        // Two frames on the pad give an animator speed of 2.5 with the boost particles playing;
        // 180 frames off it, the speed is back to 1 and the particles have stopped.
        EngineHost.Step(2);
        Assert.Equal(2.5f, cart.GetFloat("speed"));
        Assert.True(boost.isPlaying);
        cart.transform.position = new Vector3(5, 0, 10);
        EngineHost.Step(180);
        Assert.Equal(1f, cart.GetFloat("speed"));
        Assert.False(boost.isPlaying);

        // boosted on water, the cart runs at the water's share of the boost, step after step
        PlayerInfo.settings.defaultGround.groundType = GroundOptions.GroundType.Water;
        PlayerInfo.settings.defaultGround.speed = 0.5f;
        cart.transform.position = new Vector3(5, 0, 0);
        EngineHost.Step(10);
        Assert.Equal(1.25f, cart.GetFloat("speed"));
        // The shared ground is set back to default type and speed 1 and the cart moved off the
        // pad, so later frames run at normal speed.
        PlayerInfo.settings.defaultGround.groundType = GroundOptions.GroundType.Default;
        PlayerInfo.settings.defaultGround.speed = 1f;
        cart.transform.position = new Vector3(5, 0, 10);
        EngineHost.Step(180);

        // the line opens after its delay and counts the player only after both laps; then the player wins and the dialog starts
        EngineHost.Step(600);
        hero.transform.position = line.transform.position;
        EngineHost.Step(2);
        // The first touch, with no laps counted, must not fire winEvent.
        Assert.Equal(0, won.calls);
        // Moving away and back gives the trigger a new enter; staying inside would raise no
        // further enter.
        hero.transform.position = Vector3.zero;
        EngineHost.Step(2);
        // Two calls count both laps without driving the hero around the track.
        finish.IncreaseTriggerCount();
        finish.IncreaseTriggerCount();
        hero.transform.position = line.transform.position;
        EngineHost.Step(2);
        // The counted touch fires winEvent once, starts the win dialog once and activates the win
        // actors.
        Assert.Equal(1, won.calls);
        Assert.Equal(1, dialogs.calls);
        Assert.True(winActors.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Replaces a non-public instance field, looked up on the target's type and then on its direct
    /// base type only, with a new value whose public fields each come from value(fieldType,
    /// fieldName). The value is created boxed, so FieldInfo.SetValue changes the boxed copy in
    /// place; setting fields on an unboxed struct copy would be lost. If neither type declares the
    /// field, field is null and the next line throws.
    /// </summary>
    static void SetStruct(Object target, string fieldName, System.Func<System.Type, string, object> value)
    {
        var type = target.GetType();
        var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic) ?? type.BaseType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
        object boxed = System.Activator.CreateInstance(field.FieldType);
        // GetFields without flags covers only public fields; non-public members of the new value
        // keep their defaults.
        foreach (var f in field.FieldType.GetFields()) f.SetValue(boxed, value(f.FieldType, f.Name));
        field.SetValue(target, boxed);
    }

    /// <summary>
    /// A PlayAudio with its own AudioSource and two silent mono clips of 4410 samples at 44100 Hz,
    /// each 4410 / 44100 = 0.1 s long.
    /// </summary>
    static PlayAudio Audio(string name)
    {
        var audio = new GameObject(name).AddComponent<PlayAudio>();
        audio.source = audio.gameObject.AddComponent<AudioSource>();
        EngineHost.Set(audio, "audioClipArray", new[] { AudioClip.Create("a", 4410, 1, 44100, false), AudioClip.Create("b", 4410, 1, 44100, false) });
        return audio;
    }

    [Fact]
    public void HalfpipeTricksInTheAirScoreWithTheirComboUntilTheTimeJudgesTheScore()
    {
        EngineHost.Reset();
        HalfpipeController bale = null;
        BaleAnimationController animation = null;
        Transform rider = null, jumpPos = null;
        ParticleSystem combo = null;
        EngineHost.Build(() =>
        {
            // Three line points form a dip: x −4 and x 4 at height 0, the middle one at y −1.
            var points = new Transform[3];
            for (int i = 0; i < 3; i++) points[i] = new GameObject("Point" + i).transform;
            points[0].position = new Vector3(-4, 0, 0);
            points[1].position = new Vector3(0, -1, 0);
            points[2].position = new Vector3(4, 0, 0);
            // CheckPoints named Gold and Lose match the challenge's location strings below; the
            // judged counter finds Gold by name.
            var gold = new GameObject("Gold").AddComponent<CheckPoint>();
            new GameObject("Lose").AddComponent<CheckPoint>();

            var go = new GameObject("Bale");
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            var clips = new RuntimeAnimatorController();
            // Clip lengths give Ollie 0.3 s, Grind 1 s and Spin 2 s, the trick names SetStruct
            // assigns below.
            foreach (var (state, length) in new[] { ("Idle", 0.01f), ("Ollie", 0.3f), ("Grind", 1f), ("Spin", 2f) })
                clips.AddState(state, new AnimationClip { length = length });
            go.AddComponent<Animator>().runtimeAnimatorController = clips;
            animation = go.AddComponent<BaleAnimationController>();
            foreach (var text in new[] { "lastTricksList", "lastTrickScore", "currentAirScore", "multiplicator", "lastTrickName", "totalScore", "oneEighty" })
                EngineHost.Set(animation, text, new GameObject(text).AddComponent<Text>());
            // Each field of the audio struct gets its own PlayAudio named after the field.
            SetStruct(animation, "audioPlayers", (type, name) => Audio(name));
            var mover = go.AddComponent<BaleMover>();
            EngineHost.Set(mover, "rotatingBallen", new GameObject("Ballen"));
            var player = go.AddComponent<HalfpipePlayerController>();
            rider = new GameObject("Rider").transform;
            jumpPos = new GameObject("Jump").transform;
            jumpPos.SetParent(go.transform);
            // jumpPos sits 2 units above the bale as its child; during a trick the rider is
            // expected there, and back at the bale afterwards.
            jumpPos.localPosition = Vector3.up * 2;
            EngineHost.Set(player, "player", rider);
            EngineHost.Set(player, "balePos", go.transform);
            EngineHost.Set(player, "jumpPos", jumpPos);

            bale = go.AddComponent<HalfpipeController>();
            // The bale's controller itself is registered as the player.
            World(bale);
            bale.animationController = animation;
            bale.playerController = player;
            EngineHost.Set(bale, "baleMover", mover);
            var camera = new GameObject("Halfpipe Camera").AddComponent<CameraRotator>();
            EngineHost.Set(camera, "camera", camera.gameObject.AddComponent<Camera>());
            EngineHost.Set(camera, "follow", go.transform);
            EngineHost.Set(bale, "cameraRotator", camera);
            EngineHost.Set(bale, "countdown", new GameObject("Countdown").AddComponent<Text>().gameObject.AddComponent<Countdown>());
            // The inner Set's return value is what becomes the textureChange field, a
            // HalfpipeTextureChange with an empty renderer array.
            EngineHost.Set(bale, "textureChange", EngineHost.Set(go.AddComponent<HalfpipeTextureChange>(), "renderers", new Renderer[0]));
            EngineHost.Set(bale, "linePoints", points);
            EngineHost.Set(bale, "PerfectLandingImage", new GameObject("Perfect").AddComponent<Image>());
            EngineHost.Set(bale, "trickAudio", Audio("Tricks"));
            foreach (var set in new[] { "defaultTricks", "leftTricks", "rightTricks" })
                SetStruct(bale, set, (type, name) => { var trick = System.Activator.CreateInstance(type); type.GetField("name").SetValue(trick, name == "quickTrick" ? "Ollie" : name == "mediumTrick" ? "Grind" : "Spin"); return trick; });
            // Quick tricks score 60 and medium tricks 100.
            EngineHost.Set(bale, "shortTrickScore", 60u);
            EngineHost.Set(bale, "mediumTrickScore", 100u);
            var challenge = ScriptableObject.CreateInstance<HalfpipeChallenge>();
            challenge.maxHeight = 9;
            challenge.maxDuration = challenge.initialDuration = 3;
            challenge.duration = 6;
            // A single goal of 150 points at the Gold checkpoint.
            challenge.scoreInfos = new[] { new HalfpipeChallenge.ScoreInfo { score = 150, location = "Gold" } };
            challenge.loseLocation = "Lose";
            challenge.heightLocation = "";
            bale.halfpipeChallenge = challenge;

            var particles = new GameObject("Combo Particles");
            // The combo particles' trigger stands on the last line point.
            particles.transform.position = points[2].position;
            particles.AddComponent<BoxCollider>().isTrigger = true;
            var comboParticles = particles.AddComponent<ParticlesOnHalfpipeCombo>();
            EngineHost.Set(comboParticles, "controller", bale);
            EngineHost.Set(comboParticles, "particlesCombo1", combo = particles.AddComponent<ParticleSystem>());
            EngineHost.Set(comboParticles, "particlesCombo2", particles.AddComponent<ParticleSystem>());
        });
        var judged = TestScene.CountCalls(GameObject.Find("Gold"), GameObject.Find("Gold").GetComponent<CheckPoint>().spawnEvent);

        // a quick trick in the air, then a medium one: the rider jumps off the bale while they last
        while (!bale.inAir) EngineHost.Step(1);
        bale.Jump(true);
        EngineHost.Step(3);
        Assert.Equal(jumpPos.position, rider.position);
        EngineHost.Step(20);
        bale.Attack(true);
        EngineHost.Step(70);
        Assert.Equal("+160", TestScene.Field<Text>(animation, "currentAirScore").text);

        // landing adds the air score; the medium trick made a combo that the landing's particles show
        while (bale.inAir) EngineHost.Step(1);
        EngineHost.Step(2);
        Assert.Equal(160u, animation.score);
        Assert.Equal(HalfpipeController.ComboStage.Stage1, bale.comboStage);
        Assert.True(combo.isPlaying);
        Assert.Equal(bale.transform.position, rider.position);

        // when the time is up, the score reaches the gold goal
        EngineHost.Step(400);
        Assert.NotEqual(0, judged.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ScoreCheckerNamesTheBestScoreboardInItsDialog()
    {
        EngineHost.Reset();
        var essences = new Essence[3];
        // Three Essence prefabs are shared by both scoreboards; the first is also each digit's
        // default essence.
        for (int i = 0; i < 3; i++) essences[i] = EngineHost.CreatePrefab("Digit" + i).AddComponent<Essence>();
        var boards = new EssenceScoreboard[2];
        ScoreChecker checker = null;
        var dialog = new DialogData { startEvent = new UltEvent(), finishEvent = new UltEvent(), music = new DialogMusic() };
        var onStart = new[] { new UltEvent(), new UltEvent() };
        EngineHost.Build(() =>
        {
            World(Hero("Hero", Vector3.zero));
            EngineHost.Set(new GameObject("Dialog Box").AddComponent<DialogManager>(), "musicSource", new GameObject("Music").AddComponent<AudioSource>());
            // Each of the two boards gets one EssenceObject digit with one EssenceChange per
            // essence kind.
            for (int b = 0; b < 2; b++)
            {
                var digit = new GameObject("Digit");
                digit.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                var essence = digit.AddComponent<EssenceObject>();
                essence.changes = new GameObject("Changes");
                foreach (var kind in essences)
                {
                    var change = essence.changes.AddComponent<EssenceChange>();
                    change.kind = kind;
                    change.materials = new[] { new Material(Shader.Find("Standard")) };
                }
                EngineHost.Set(essence, "defaultEssence", essences[0]);
                boards[b] = new GameObject("Board" + b).AddComponent<EssenceScoreboard>();
                EngineHost.Set(boards[b], "essences", essences);
                EngineHost.Set(boards[b], "digits", new[] { essence });
            }
            checker = new GameObject("Score Checker").AddComponent<ScoreChecker>();
            var winnerDialog = checker.gameObject.AddComponent<MultiDialog>();
            EngineHost.Set(winnerDialog, "dialogs", new[] { new ParsingDialogData { data = dialog } });
            EngineHost.Set(checker, "dialog", winnerDialog);
            // scores is a private array whose element type is never named here, so it is built
            // through reflection with two elements.
            var field = typeof(ScoreChecker).GetField("scores", BindingFlags.Instance | BindingFlags.NonPublic);
            var scores = System.Array.CreateInstance(field.FieldType.GetElementType(), 2);
            for (int b = 0; b < 2; b++)
            {
                // Each element's public fields are filled by name before scores.SetValue stores
                // it: score with the board, name with Player0 or Player1, onStart with the
                // matching event, every other field with a new UltEvent.
                object info = System.Activator.CreateInstance(scores.GetType().GetElementType());
                foreach (var f in info.GetType().GetFields())
                    f.SetValue(info, f.Name == "score" ? boards[b] : f.Name == "name" ? "Player" + b : f.Name == "onStart" ? onStart[b] : new UltEvent());
                scores.SetValue(info, b);
            }
            field.SetValue(checker, scores);
        });
        // Two frames pass before the onStart handlers are attached, so only calls after setup are
        // counted.
        EngineHost.Step(2);
        var started = new int[2];
        for (int b = 0; b < 2; b++) { int index = b; onStart[b].DynamicCalls += () => started[index]++; }
        var dialogs = TestScene.CountCalls(checker.gameObject, dialog.startEvent);

        // Board 1 holds the higher number, 2; CheckScore is expected to start only board 1's
        // onStart and one dialog.
        boards[0].number = 1;
        boards[1].number = 2;
        // Reading the number back confirms the board keeps the value it was given.
        Assert.Equal(2u, boards[1].number);
        checker.CheckScore();
        Assert.Equal(new[] { 0, 1 }, started);
        Assert.Equal(1, dialogs.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BarrelJumperLandsOnTheBarrelItAimsAtAndDiesOnAnObstacle()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        int reloads = 0;
        // Registering World with a callback that counts reloads lets the test see the reload that
        // death triggers.
        EngineHost.RegisterScene("World", 2, () => reloads++);
        BarrelJumper jumper = null;
        Stick stick = null;
        Barrel[] barrels = new Barrel[3];
        EngineHost.Build(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                var go = new GameObject("Barrel" + i);
                // x = i × i × 2 places the barrels at 0, 2 and 8: the jumper starts on barrel 0,
                // barrel 1 is near, barrel 2 far.
                go.transform.position = new Vector3(i * i * 2, 0, 0);
                go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
                barrels[i] = go.AddComponent<Barrel>();
                EngineHost.Set(barrels[i], "par", go.AddComponent<ParticleSystem>());
            }
            var cursor = new GameObject("Cursor").AddComponent<PlayerCursor>();
            EngineHost.Set(cursor, "looker", cursor.transform);
            var body = new GameObject("Jumper");
            body.AddComponent<BoxCollider>();
            body.AddComponent<Rigidbody>().isKinematic = true;
            stick = body.AddComponent<Stick>();
            jumper = body.AddComponent<BarrelJumper>();
            jumper.cursor = cursor;
            // The jumper is set onto barrel 0 before World registers it.
            jumper.SetBarrel(barrels[0]);
            World(jumper);
        });
        var landed = TestScene.CountCalls(barrels[1].gameObject, TestScene.Field<UltEvent>(barrels[1], "onEnter"));
        var died = TestScene.CountCalls(jumper.gameObject, TestScene.Field<UltEvent>(jumper, "onDie"));

        // the stick points at the near barrel (the far one is out of reach): it lights up, and a jump lands on it
        stick.move = Vector3.right;
        EngineHost.Step(3);
        Assert.Equal(1f, barrels[1].GetComponent<Renderer>().material.GetFloat(ShaderID.noRegion.emission));
        Assert.Equal(0f, barrels[2].GetComponent<Renderer>().material.GetFloat(ShaderID.noRegion.emission));
        jumper.Jump(true);
        EngineHost.Step(40);
        Assert.Equal(1, landed.calls);
        // The landing leaves the jumper 0.7 units above barrel 1's position.
        Assert.Equal(barrels[1].transform.position + Vector3.up * 0.7f, jumper.transform.position);

        // an enemy following its waypoints into the barrel field's trigger shows up at the jumper, with its spawn effect first
        var enemy = EngineHost.CreatePrefab("Enemy Sprite");
        for (int i = 0; i < 4; i++) new GameObject("Part" + i).transform.SetParent(enemy.transform);
        new GameObject("Bone").transform.SetParent(enemy.transform.GetChild(2));
        var skin = new GameObject("Skin").AddComponent<SkinnedMeshRenderer>();
        skin.enabled = false;
        skin.transform.SetParent(enemy.transform.GetChild(2));
        enemy.transform.GetChild(3).gameObject.AddComponent<Animation>().enabled = false;
        enemy.transform.GetChild(3).gameObject.SetActive(false);
        EngineHost.Build(() =>
        {
            var gate = new GameObject("Enemy Gate");
            // The gate is 10 units away on z; the follower at speed 10 walks into its trigger.
            gate.transform.position = new Vector3(0, 0, 10);
            gate.AddComponent<BoxCollider>().isTrigger = true;
            EngineHost.Set(gate.AddComponent<AddEnemyToBarrel>(), "enemySprite", enemy);
            var follower = new GameObject("Recorder");
            follower.AddComponent<BoxCollider>();
            follower.AddComponent<Rigidbody>().isKinematic = true;
            var waypoints = follower.AddComponent<SimpleFollowWaypoints>();
            waypoints.waypoints = new[] { gate.transform };
            waypoints.speed = 10;
        });
        EngineHost.Step(130);
        // The clone is expected as the jumper's last child, its skin renderer now enabled and its
        // fourth part still inactive.
        var clone = jumper.transform.GetChild(jumper.transform.childCount - 1);
        Assert.Equal("Enemy Sprite(Clone)", clone.name);
        Assert.True(clone.GetChild(2).GetChild(1).GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.False(clone.GetChild(3).gameObject.activeSelf);

        // an obstacle kills it: the game reloads from the savegame
        var obstacle = new GameObject("Obstacle");
        obstacle.AddComponent<BoxCollider>().isTrigger = true;
        obstacle.AddComponent<BarrelObstacle>();
        // The obstacle's trigger is placed on the jumper, so the contact happens in the next
        // frames.
        obstacle.transform.position = jumper.transform.position;
        EngineHost.Step(3);
        Assert.Equal(1, died.calls);
        Assert.Empty(EngineHost.Exceptions);
        Assert.Equal(1, reloads);
    }

    [Fact]
    public void MoleBellCallsItsMoleAndEachMoleHandsOnToTheNext()
    {
        EngineHost.Reset();
        FloatingPlayer hero = null;
        MoleBell bell = null;
        var moles = new MoleCaller[2];
        Mole levelMole = null;
        Transform hole = null;
        EngineHost.Build(() =>
        {
            hero = Hero("Hero", new Vector3(-3, 0, 0));
            World(hero, new GameObject("Action Button").AddComponent<PseudoParent>());
            // The loop runs from 1 down to 0 so moles[1] already exists when moles[0]'s nextMole
            // is set to it.
            for (int i = 1; i >= 0; i--)
            {
                var go = new GameObject("Mole" + i);
                var renderer = go.AddComponent<MeshRenderer>();
                renderer.enabled = false;
                moles[i] = go.AddComponent<MoleCaller>();
                EngineHost.Set(moles[i], "renderer", renderer);
                EngineHost.Set(moles[i], "flipSprites", go.AddComponent<FlipSprites>());
                EngineHost.Set(moles[i], "animator", go.AddComponent<Animator>());
                EngineHost.Set(moles[i], "waveSwitcher", go.AddComponent<WaveSwitcher>());
                EngineHost.Set(moles[i], "appearParticles", go.AddComponent<ParticlePauser>());
                EngineHost.Set(moles[i], "appearSprite", new Material(Shader.Find("Standard")));
                EngineHost.Set(moles[i], "nextMole", i == 0 ? moles[1] : null);
            }
            var body = new GameObject("Bell").AddComponent<Rigidbody>();
            // With gravity off, the bell's velocity is exactly what KnockBack and ResetBell set.
            body.useGravity = false;
            bell = body.gameObject.AddComponent<MoleBell>();
            EngineHost.Set(bell, "rigidbody", body);
            EngineHost.Set(bell, "referenceTransform", body.transform);
            EngineHost.Set(bell, "force", 2f);
            EngineHost.Set(bell, "mole", moles[0]);

            var sprite = new GameObject("Sprite");
            levelMole = new GameObject("Level Mole").AddComponent<Mole>();
            sprite.transform.SetParent(levelMole.transform);
            EngineHost.Set(levelMole, "sprite", sprite);
            hole = new GameObject("Hole").transform;
            hole.position = new Vector3(5, 0, 0);
        });
        var bellBody = bell.GetComponent<Rigidbody>();
        var appeared = new[] { 0, 0 };
        for (int i = 0; i < 2; i++) { int index = i; TestScene.Field<UltEvent>(moles[i], "appearEvent").DynamicCalls += () => appeared[index]++; }

        // the bell swings away from the player who hits it, and calls its mole, which comes up after its delay
        bell.KnockBack();
        Assert.Equal(new Vector3(2, 0, 0), bellBody.velocity);
        bell.ResetBell();
        Assert.Equal(Vector3.zero, bellBody.velocity);
        bell.CallMole();
        // The mole is expected to appear after more than 30 and at most 70 frames.
        EngineHost.Step(30);
        Assert.Equal(0, appeared[0]);
        EngineHost.Step(40);
        Assert.Equal(1, appeared[0]);
        Assert.True(moles[0].GetComponent<Renderer>().enabled);

        // going down again, the mole hides the action button and hands on to the next mole
        moles[0].Disappear();
        moles[0].FinishDisappear();
        Assert.False(PlayerInfo.GetPlayer().actionButton.gameObject.activeSelf);
        Assert.False(moles[0].GetComponent<Renderer>().enabled);
        EngineHost.Step(80);
        Assert.Equal(1, appeared[1]);

        // a level mole sinks, moves to its new hole under ground, and comes up there
        levelMole.Disappear(hole);
        levelMole.Appear();
        EngineHost.Step(30);
        Assert.Equal(Vector3.zero, levelMole.transform.position);
        EngineHost.Step(120);
        Assert.Equal(hole.position, levelMole.transform.position);
        Assert.Equal(Vector3.zero, levelMole.transform.GetChild(0).localPosition);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FountainQuicksandFlowsOnlyOnceItsBoxIsGone()
    {
        EngineHost.Reset();
        StartWithAnimation sand = null;
        GameObject box = null;
        EngineHost.Build(() =>
        {
            var clips = new RuntimeAnimatorController();
            clips.AddState("Idle");
            clips.AddState("Flow");
            var go = new GameObject("Fountain");
            go.AddComponent<Animator>().runtimeAnimatorController = clips;
            sand = go.AddComponent<StartWithAnimation>();
            EngineHost.Set(sand, "stateName", "Flow");
            var mover = go.AddComponent<FontaineMover>();
            box = new GameObject("Box");
            EngineHost.Set(mover, "boxRenderer", box.AddComponent<MeshRenderer>());
            EngineHost.Set(mover, "sandschaum", new[] { new GameObject("Foam0").transform, new GameObject("Foam1").transform });
            // Two foam transforms with two scales; once the box is gone, Foam0 is expected at the
            // second scale, Vector3.one × 2.
            EngineHost.Set(mover, "scale", new[] { Vector3.one, Vector3.one * 2 });
        });

        EngineHost.Step(2);
        Assert.True(sand.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Flow"));
        // While the box exists, the Flow state is already current but at speed 0; destroying the
        // box raises the speed to 0.5.
        Assert.Equal(0f, sand.speed);
        Object.Destroy(box);
        EngineHost.Step(2);
        Assert.Equal(0.5f, sand.speed);
        Assert.Equal(Vector3.one * 2, GameObject.Find("Foam0").transform.localScale);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void StadtRallyCountsItsBasketsShowsTheWayAndRestartsWhenTheTimeRunsOut()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        // a basket stand: the stand's fifth child is the basket that judges the ball, its last child the goal ring
        var target = EngineHost.CreatePrefab("Target");
        var stand = new GameObject("Stand").transform;
        stand.SetParent(target.transform);
        for (int i = 0; i < 6; i++) new GameObject("Part" + i).transform.SetParent(stand);
        // Index 4 is the fifth part, the basket, raised 3 units; the sixth part, index 5, receives
        // the goal ring's sphere collider one unit up.
        var basket = stand.GetChild(4).gameObject;
        basket.transform.localPosition = new Vector3(0, 3, 0);
        basket.AddComponent<BoxCollider>().isTrigger = true;
        var judge = basket.AddComponent<BasketInvestigatorStadtRally>();
        EngineHost.Set(judge, "thisAnimatorStaender", basket.AddComponent<Animator>());
        var sprites = new GameObject("Score Sprites");
        sprites.transform.SetParent(target.transform);
        new GameObject("Hit").transform.SetParent(sprites.transform);
        new GameObject("Miss").transform.SetParent(sprites.transform);
        EngineHost.Set(judge, "scoreSprites", sprites);
        stand.GetChild(5).gameObject.AddComponent<SphereCollider>().transform.localPosition = new Vector3(0, 1, 0);

        int builds = 0;
        StadtRallyController rally = null;
        DefaultPlayer hero = null;
        Transform arrow = null;
        // The whole scene is built in the registered callback, so each load counts a build and
        // rebuilds hero, rally and arrow.
        EngineHost.RegisterScene("Rally", 3, () =>
        {
            builds++;
            Floor();
            hero = Athlete("Hero", new Vector3(0, 0.4f, -10));
            World(hero);
            Hud();
            // Strength 40: holding LeftShift for 20 frames is expected to lift the hero more than
            // half a unit.
            EngineHost.Set(new GameObject("Cheats").AddComponent<CheaterScript>(), "strength", 40f);
            rally = new GameObject("StadtRallyController").AddComponent<StadtRallyController>();
            // Both targets are the same prefab; after one hit the basket text reads 1/2.
            rally.targets = new[] { target, target };
            EngineHost.Set(rally, "plusTimePerHit", 5f);
            foreach (var text in new[] { "timeCounterText", "plusTimeText", "howManyBasketsText" })
                EngineHost.Set(rally, text, new GameObject(text).AddComponent<TMPro.TextMeshProUGUI>());
            EngineHost.Set(rally, "arrowMesh", new GameObject("Arrow Mesh"));
            var way = new GameObject("Arrow").AddComponent<FollowPlayerAndShowWay>();
            arrow = way.transform;
            EngineHost.Set(way, "stadtRallyController", rally);
        });
        SceneManager.LoadScene("Rally");
        EngineHost.Step(3);

        // the arrow floats before the camera and points along the ground to the goal ring of the current stand
        var ring = rally.actualTarget.transform.GetChild(0).GetChild(5).position;
        // The arrow's forward is compared with the direction to the ring flattened onto the ground
        // plane, with less than one degree allowed.
        Assert.True(Vector3.Angle(arrow.forward, Vector3.ProjectOnPlane(ring - arrow.position, Vector3.up)) < 1f);

        // holding the cheat key lifts the player
        float ground = hero.transform.position.y;
        Input.SetKey(KeyCode.LeftShift, true);
        EngineHost.Step(20);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.True(hero.transform.position.y > ground + 0.5f);

        // the player takes the ball (its power bar follows it) and shoots it in the bar's green zone; the ball in the basket
        // scores it: the stand sinks away, the count and the time go up, the next stand comes
        var ball = new GameObject("Ball");
        ball.AddComponent<SphereCollider>().isTrigger = true;
        ball.AddComponent<BoxCollider>().isTrigger = true;    // what the basket feels, when the pick-up sphere is off
        ball.AddComponent<Rigidbody>().isKinematic = true;
        ball.AddComponent<TrailRenderer>();
        ball.AddComponent<Animator>();
        ball.AddComponent<MeshRenderer>();
        var shooter = ball.AddComponent<ParabolaShooter>();
        var bar = EngineHost.CreatePrefab("Power Bar");
        bar.AddComponent<PseudoParent>();
        var zones = new GameObject("Bar").transform;           // the cursor, the green zone and the direct zone
        zones.SetParent(bar.transform);
        for (int i = 0; i < 3; i++) new GameObject("Zone" + i).transform.SetParent(zones);
        // Along x, the green zone is 0.85 wide and the direct zone 0.33.
        zones.GetChild(1).localScale = new Vector3(0.85f, 0.25f, 0.25f);
        zones.GetChild(2).localScale = new Vector3(0.33f, 0.25f, 0.25f);
        var power = bar.AddComponent<PowerBar>();
        EngineHost.Set(power, "cursor", zones.GetChild(0));
        EngineHost.Set(power, "succeedZone", zones.GetChild(1));
        EngineHost.Set(power, "directZone", zones.GetChild(2));
        EngineHost.Set(shooter, "powerBar", bar);
        var first = rally.actualTarget;
        // The shooter aims at the first target's basket, index 4 of its stand.
        EngineHost.Set(shooter, "target", first.transform.GetChild(0).GetChild(4));
        EngineHost.Set(shooter, "velocity", 10f);
        ball.transform.position = hero.transform.position;
        EngineHost.Step(3);
        Assert.NotNull(shooter.cacheBar);
        while (shooter.cacheBar.GetComponent<PowerBar>().state != PowerBar.State.Succeed) EngineHost.Step(1);
        hero.Attack(true);
        // Up to 300 frames until the first target is destroyed; the ball is then destroyed before
        // the checks.
        for (int i = 0; i < 300 && first; i++) EngineHost.Step(1);
        Object.Destroy(ball);
        EngineHost.Step(2);
        Assert.False(first);
        Assert.Equal(1, rally.counter);
        Assert.Equal("1/2", TestScene.Field<TMPro.TextMeshProUGUI>(rally, "howManyBasketsText").text);
        Assert.NotNull(rally.actualTarget);

        // when the time runs out the round starts again
        EngineHost.Step(3300);
        Assert.Equal(2, builds);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LinearRouteLeadsItsPlayerFromPointToPointAndHandsOverAtTheEnd()
    {
        EngineHost.Reset();
        FloatingPlayer walker = null;
        LinearRouteInput route = null;
        var points = new LinearRouteInfo[2];
        EngineHost.Build(() =>
        {
            for (int i = 0; i < 2; i++)
            {
                points[i] = new GameObject("Point" + i).AddComponent<LinearRouteInfo>();
                // Points at z 5 and 10, each with reach range 0.5 and speed 1.
                points[i].transform.position = new Vector3(0, 0, 5 * (i + 1));
                points[i].data = new TargetInput.Data { range = 0.5f, speed = 1f };
            }
            walker = Hero("Walker", Vector3.zero);
            World(walker);
            route = walker.gameObject.AddComponent<LinearRouteInput>();
            EngineHost.Set(route, "routeInfos", points);
            EngineHost.Set(route, "loop", false);
            // A Stick with zero move takes over once the route ends, holding the walker where it
            // arrived.
            EngineHost.Set(route, "nextInput", walker.gameObject.AddComponent<Stick>());
        });
        var reached = new System.Collections.Generic.List<string>();
        // The lambda captures the foreach variable, which C# creates anew for each iteration, so
        // each handler adds its own point's name.
        foreach (var point in points) point.reachEvent.DynamicCalls += () => reached.Add(point.name);

        EngineHost.Step(90);
        Assert.Equal(new[] { "Point0" }, reached);
        EngineHost.Step(90);
        Assert.Equal(new[] { "Point0", "Point1" }, reached);
        // Reaching the last point with loop off leaves the route disabled.
        Assert.False(route.enabled);
        EngineHost.Step(30);
        // 9.5 to 10.5 is the last point's z of 10 plus or minus its range of 0.5.
        Assert.InRange(walker.transform.position.z, 9.5f, 10.5f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SnokkoGarbageThrownAtTheCanWinsFromTheFrontAndLosesFromBehind()
    {
        EngineHost.Reset();
        Random.InitState(1);
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        DefaultPlayer hero = null;
        SnokkoGarbage garbage = null;
        Transform can = null;
        var played = new Counter[2];
        EngineHost.Build(() =>
        {
            Floor();
            hero = Athlete("Hero", new Vector3(0, 0.4f, 0));
            World(hero);
            Hud();
            var mobil = new GameObject("Snokko").AddComponent<SnokkoMobil>();
            can = new GameObject("Can").transform;
            // The can stands at z 6 turned 180° about y, so its forward faces −z, toward the hero
            // near z 0.
            can.position = new Vector3(0, 0.5f, 6);
            can.rotation = Quaternion.Euler(0, 180, 0);
            can.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            mobil.target = can;
            mobil.colliders = new System.Collections.Generic.List<Collider>();
            mobil.animationTransform = new GameObject("Throw Animation").transform;
            var spot = new GameObject("Garbage Spot");
            spot.AddComponent<DelayedEvent>();
            var go = new GameObject("Garbage");
            go.transform.SetParent(spot.transform);
            // The garbage sits at z 1, just ahead of the hero at the origin, scaled to 0.3.
            go.transform.position = new Vector3(0, 0.5f, 1);
            go.transform.localScale = Vector3.one * 0.3f;
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<MeshCollider>();
            var mesh = new GameObject("Mesh").AddComponent<MeshRenderer>();
            mesh.material = new Material(Shader.Find("Standard"));
            mesh.transform.SetParent(go.transform);
            garbage = go.AddComponent<SnokkoGarbage>();
            garbage.velocity = 10;
            var trigger = new GameObject("Trigger");
            trigger.transform.SetParent(go.transform, false);
            garbage.playerTrigger = trigger.AddComponent<SphereCollider>();
            garbage.playerTrigger.isTrigger = true;
            // The trigger's enter event calls enterTrigger on the garbage, so walking into the
            // trigger is what takes the garbage.
            TestScene.Field<UltEventBase>(trigger.AddComponent<PlayerEventTrigger>(), "enter").AddPersistentCall(garbage, nameof(SnokkoGarbage.enterTrigger));
            var hand = new GameObject("Hand").transform;
            new GameObject("Holder").transform.SetParent(hand);
            garbage.show = new GameObject("Shown");
            garbage.show.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            garbage.show.transform.SetParent(hand.GetChild(0));
            // Index 0 wires winAnim and mobil.win, index 1 the lose pair.
            var directors = new[] { "Win", "Lose" };
            for (int i = 0; i < 2; i++)
            {
                var director = new GameObject(directors[i]).AddComponent<PlayableDirector>();
                var timeline = director.gameObject.AddComponent<TimelinePlayer>();
                if (i == 0) { garbage.winAnim = timeline; mobil.win = director; }
                else { garbage.looseAnim = timeline; mobil.loose = director; }
            }
        });

        played[0] = TestScene.CountCalls(garbage.winAnim.gameObject, TestScene.Field<UltEvent>(garbage.winAnim, "onStart"));
        played[1] = TestScene.CountCalls(garbage.looseAnim.gameObject, TestScene.Field<UltEvent>(garbage.looseAnim, "onStart"));

        // the player walks into the garbage's trigger, takes it, and throws it with an attack from before the can
        EngineHost.Step(2);
        hero.transform.position = garbage.transform.position;
        EngineHost.Step(3);
        Assert.True(garbage.show.activeSelf);
        // Thrown from near z 1 toward the can's front, the garbage is expected to start the win
        // timeline only.
        hero.Attack(true);
        EngineHost.Step(90);
        Assert.Empty(EngineHost.Exceptions);
        Assert.Equal(new[] { 1, 0 }, new[] { played[0].calls, played[1].calls });

        // thrown from behind the can, it misses
        garbage.GarbageRespawn();
        // After the respawn the hero steps out of the trigger to z −5 for 130 frames, takes the
        // garbage again, then moves to z 12, behind the can.
        hero.transform.position = new Vector3(0, 0.4f, -5);
        EngineHost.Step(130);
        hero.transform.position = garbage.transform.position;
        EngineHost.Step(3);
        hero.transform.position = new Vector3(0, 0.4f, 12);
        EngineHost.Step(2);
        hero.Attack(true);
        EngineHost.Step(90);
        Assert.Equal(new[] { 1, 1 }, new[] { played[0].calls, played[1].calls });
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TrainingStationTakesThePlayerInAndItsCoachJudgesTheTricksTried()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        // The Global scene is registered with an empty build callback and loaded additively,
        // keeping the current scene loaded.
        EngineHost.RegisterScene("Global", 9, () => { });
        SceneManager.LoadScene("Global", LoadSceneMode.Additive);
        EngineHost.Step(1);                          // where Enterables keep their holders
        FloatingPlayer hero = null;
        TrainingstationController station = null;
        Transform rider = null, jumpPos = null, location = null;
        var dialogs = new DialogData[4];
        EngineHost.Build(() =>
        {
            hero = Hero("Hero", Vector3.zero);
            // The hero's device is a Stick; entering the station hands over that same device, as
            // asserted below.
            hero.device = hero.gameObject.AddComponent<Stick>();
            hero.cursor = new GameObject("Cursor").AddComponent<PlayerCursor>();
            EngineHost.Set(hero.cursor, "looker", hero.cursor.transform);
            World(hero);
            Hud();
            EngineHost.Set(new GameObject("Dialog Box").AddComponent<DialogManager>(), "musicSource", new GameObject("Music").AddComponent<AudioSource>());

            var go = new GameObject("Trainingsstation");
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            var clips = new RuntimeAnimatorController();
            foreach (var (state, length) in new[] { ("Idle", 0.01f), ("Ollie", 0.3f), ("Grind", 1f), ("Spin", 2f) })
                clips.AddState(state, new AnimationClip { length = length });
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = clips;
            var animation = go.AddComponent<BaleAnimationController>();
            foreach (var text in new[] { "lastTricksList", "lastTrickScore", "currentAirScore", "multiplicator", "lastTrickName", "totalScore", "oneEighty" })
                EngineHost.Set(animation, text, new GameObject(text).AddComponent<Text>());
            SetStruct(animation, "audioPlayers", (type, name) => Audio(name));
            var mover = go.AddComponent<BaleMover>();
            EngineHost.Set(mover, "rotatingBallen", new GameObject("Ballen"));
            station = go.AddComponent<TrainingstationController>();
            go.AddComponent<Enterable>();
            station.animationController = animation;
            station.playerController = go.AddComponent<HalfpipePlayerController>();
            EngineHost.Set(station, "baleMover", mover);
            EngineHost.Set(station, "baleAnimator", animator);
            rider = new GameObject("Rider").transform;
            // The rider starts inactive and is shown only while training.
            rider.gameObject.SetActive(false);
            jumpPos = new GameObject("Jump").transform;
            jumpPos.position = Vector3.up * 2;
            location = new GameObject("Location").transform;
            // After leaving, the hero is expected to stand at this location, z −3.
            location.position = new Vector3(0, 0, -3);
            // Each tuple pairs a station field name with the transform it receives.
            foreach (var (field, value) in new[] { ("player", rider), ("jumpPos", jumpPos), ("balePos", go.transform), ("location", location), ("dialogCamera", new GameObject("Coach Camera").transform) })
                EngineHost.Set(station, field, value);
            var ui = new GameObject("Training UI");
            ui.SetActive(false);
            EngineHost.Set(station, "UI", ui);
            EngineHost.Set(station, "trickAudio", Audio("Tricks"));
            foreach (var set in new[] { "defaultTricks", "leftTricks", "rightTricks" })
                SetStruct(station, set, (type, name) => { var trick = System.Activator.CreateInstance(type); type.GetField("name").SetValue(trick, name == "quickTrick" ? "Ollie" : name == "mediumTrick" ? "Grind" : "Spin"); return trick; });
            EngineHost.Set(station, "shortTrickScore", 60u);
            var coach = new GameObject("Coach").AddComponent<MultiDialog>();
            // Four coach dialogs; the assertions follow which start: index 1 after one kind of
            // trick, index 3 after all three.
            for (int i = 0; i < 4; i++) dialogs[i] = new DialogData { startEvent = new UltEvent(), finishEvent = new UltEvent(), music = new DialogMusic() };
            EngineHost.Set(coach, "dialogs", System.Array.ConvertAll(dialogs, data => new ParsingDialogData { data = data }));
            EngineHost.Set(station, "dialog", coach);
        });
        var crossHair = new GameObject("Cross Hair");
        crossHair.SetActive(false);
        // The player gets an inactive cross hair before training starts.
        PlayerInfo.GetPlayer().crossHair = crossHair.AddComponent<CrossHair>();
        var said = new int[4];
        for (int i = 0; i < 4; i++) { int index = i; dialogs[i].startEvent.DynamicCalls += () => said[index]++; }
        EngineHost.Step(2);

        // entering hands the player's device over to the station; its rider and UI come, the coach goes
        station.StartTraining();
        Assert.Same(station, PlayerInfo.GetMainPlayer());
        Assert.False(hero.gameObject.activeSelf);
        Assert.Same(hero.device, station.device);
        Assert.True(rider.gameObject.activeSelf && TestScene.Field<GameObject>(station, "UI").activeSelf);
        Assert.False(GameObject.Find("Coach"));

        // a quick trick: the rider jumps while it lasts, its score counts into the air score
        station.Jump(true);
        EngineHost.Step(3);
        Assert.Equal(jumpPos.position, rider.position);
        EngineHost.Step(30);
        Assert.Equal(station.transform.position, rider.position);
        Assert.Equal("+60", TestScene.Field<Text>(station.animationController, "currentAirScore").text);

        // leaving, the player stands at the station's location, and the coach judges one kind of trick tried
        station.Leave();
        Assert.Same(hero, PlayerInfo.GetMainPlayer());
        Assert.Equal(location.position, hero.transform.position);
        Assert.False(rider.gameObject.activeSelf);
        Assert.Equal(new[] { 0, 1, 0, 0 }, said);

        // all three kinds tried make the coach's last dialog; once won, the coach says nothing
        station.StartTraining();
        // A new training clears the air score text.
        Assert.Equal("", TestScene.Field<Text>(station.animationController, "currentAirScore").text);
        // Jump, Attack and Throw each get 150 frames, so all three kinds of trick are tried.
        foreach (var trick in new System.Action<bool>[] { station.Jump, station.Attack, station.Throw }) { trick(true); EngineHost.Step(150); }
        station.Leave();
        Assert.Equal(new[] { 0, 1, 0, 1 }, said);
        // With won set, entering and leaving starts no coach dialog.
        station.won = true;
        station.StartTraining();
        station.Leave();
        Assert.Equal(new[] { 0, 1, 0, 1 }, said);
        Assert.Empty(EngineHost.Exceptions);
    }

    // The player's stick: the move input a device gives the player it steers.
    private sealed class Stick : Controller
    {
        /// <summary>
        /// Zero by default, so a freshly added Stick gives its player no movement until a test sets
        /// this.
        /// </summary>
        public Vector3 move;
        /// <summary>
        /// Runs on each update of the player it steers and overwrites absoluteMovement instead of
        /// adding to it.
        /// </summary>
        protected override void OnPlayerUpdate(Player player) => player.absoluteMovement = move;
    }
}
