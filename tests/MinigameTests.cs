using System.Reflection;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MinigameTests
{
    [Fact]
    public void QuickTimeCountsItsPressesUntilItsEndAndRestarts()
    {
        EngineHost.Reset();
        QuickTime quickTime = null;
        var events = new[] { new UltEvent(), new UltEvent(), new UltEvent() };
        EngineHost.Build(() =>
        {
            quickTime = new GameObject("QuickTime").AddComponent<QuickTime>();
            EngineHost.Set(quickTime, "doneCountEvents", events);
            EngineHost.Set(quickTime, "amount", 2);
        });
        var calls = new int[3];
        for (int i = 0; i < 3; i++) { int index = i; events[i].DynamicCalls += () => calls[index]++; }
        void Press() { Input.SetKey(KeyCode.L, true); EngineHost.Step(1); Input.SetKey(KeyCode.L, false); EngineHost.Step(1); }

        Press();
        Press();
        Assert.Equal(new[] { 1, 0, 0 }, calls);
        EngineHost.Step(130);
        Press();
        Assert.Equal(new[] { 1, 1, 0 }, calls);
        EngineHost.Step(70);
        Assert.Equal(new[] { 1, 1, 1 }, calls);

        quickTime.RestartQuickTime();
        EngineHost.Step(130);
        Press();
        Assert.Equal(new[] { 2, 1, 1 }, calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    static FloatingPlayer Hero(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        var hero = go.AddComponent<FloatingPlayer>();
        // DefaultPlayer's attack (OnAttackStart) shoots a held ball
        hero.SwitchAttackAction(() => { var shooter = hero.GetComponent<BallShooter>(); if (shooter) shooter.ShootBall(); });
        return hero;
    }

    static void World(Player main)
    {
        var cam = new GameObject("Camera");
        var controller = cam.AddComponent<PlayerCameraController>();
        controller.enabled = false;
        EngineHost.Set(new GameObject("PlayerInfo").AddComponent<PlayerInfo>(), "players",
            new[] { new PlayerInfo.Data { player = main, camera = cam.AddComponent<Camera>(), cameraController = controller } });
    }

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

    static BasketballCompetitor Competitor(Transform game, Vector3 position, uint score, Player player)
    {
        var go = new GameObject("Competitor");
        go.transform.SetParent(game);
        go.transform.position = position;
        go.AddComponent<Animator>();
        var parts = new Transform[3];
        for (int i = 0; i < 3; i++) { parts[i] = new GameObject("Part" + i).transform; parts[i].SetParent(go.transform, false); }
        parts[2].gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null);
        if (player) { player.transform.SetParent(go.transform); new GameObject("Hand").AddComponent<SphereCollider>().transform.SetParent(player.transform); }
        var competitor = go.AddComponent<BasketballCompetitor>();
        EngineHost.Set(competitor, "_score", score);
        EngineHost.Set(competitor, "scoreText", new GameObject("Score").AddComponent<TMPro.TextMeshProUGUI>());
        EngineHost.Set(competitor, "target", parts[0]);
        EngineHost.Set(competitor, "animationParent", parts[1]);
        foreach (var field in new[] { "hitSprite", "failSprite", "oneUpSprite", "threeUpSprite", "killedSprite", "sizeTrigger", "toilet", "stand", "basket", "net", "deadStand" })
            EngineHost.Set(competitor, field, new GameObject(field));
        return competitor;
    }

    [Fact]
    public void BasketballShotsThroughThePowerBarScoreUntilTheRoundIsWon()
    {
        EngineHost.Reset();
        Random.InitState(3);
        FloatingPlayer hero = null, rival = null;
        BasketballCompetitor mine = null, theirs = null;
        BasketballGame game = null;
        ScoreInvestigatorBattleRoyale investigator = null;
        var hearts = new System.Collections.Generic.List<GameObject>();
        EngineHost.Build(() =>
        {
            hero = Hero("Hero", new Vector3(20, 0, 0));
            World(hero);
            var bar = EngineHost.CreatePrefab("PowerBar").AddComponent<PowerBar>();
            EngineHost.Set(bar, "cursor", new GameObject("Cursor").transform);
            var root = new GameObject("Game");
            var loot = root.AddComponent<BasketballLootSpawner>();
            EngineHost.Set(loot, "box", EngineHost.CreatePrefab("Box"));
            EngineHost.Set(loot, "specialBalls", new[] { Ball("Heart", BallInfo.BallKind.Heart, bar) });
            foreach (var time in new[] { "lootTime", "lootTimeAdditional", "specialBallTime", "specialBallTimeAdditional" })
                EngineHost.Set(loot, time, time.EndsWith("Additional") ? 0f : 2f);
            investigator = root.AddComponent<ScoreInvestigatorBattleRoyale>();
            game = root.AddComponent<BasketballGame>();
            investigator.game = game;
            investigator.loseCanvas = new GameObject("Lose");
            EngineHost.Set(investigator, "playerCrown", EngineHost.CreatePrefab("Crown").AddComponent<SmoothParent>());
            EngineHost.Set(investigator, "basketCrown", EngineHost.CreatePrefab("BasketCrown").AddComponent<SmoothParent>());
            for (int i = 0; i < 2; i++) { var heart = new GameObject("Heart" + i); heart.AddComponent<Animator>(); hearts.Add(heart); }
            EngineHost.Set(investigator, "heartsPerScore", hearts);
            EngineHost.Set(investigator, "counterForHearts", 2);
            var heartPrefab = EngineHost.CreatePrefab("HeartPrefab");
            heartPrefab.AddComponent<Animator>();
            EngineHost.Set(investigator, "heartParentPrefab", heartPrefab);
            EngineHost.Set(investigator, "heartsPositionTransfrom", new GameObject("Hearts").transform);
            EngineHost.Set(game, "spawnBall", Ball("Ball", BallInfo.BallKind.Default, bar).GetComponent<BallCharger>());
            EngineHost.Set(game, "lootSpawner", loot);
            EngineHost.Set(game, "scoreInvestigator", investigator);
            mine = Competitor(root.transform, new Vector3(0, 0, 30), 2, null);
            EngineHost.Set(investigator, "mainCompetitor", mine);
            rival = Hero("Rival", new Vector3(-20, 0, 0));
            var input = rival.gameObject.AddComponent<BasketballInput>();
            EngineHost.Set(input, "hitRatio", 1f);
            EngineHost.Set(input, "directRatio", 1f);
            theirs = Competitor(root.transform, new Vector3(0, 0, -30), 1, rival);
        });
        var won = TestScene.CountCalls(investigator.gameObject, TestScene.Field<UltEvent>(investigator, "winEvent"));
        PlayerInfo.blocked = true;
        hero.target = theirs;
        rival.target = mine;

        // the field gets a ball for each living player; each player takes one
        EngineHost.Step(130);
        Assert.Equal(2, game.balls.Count);
        rival.transform.position = game.balls[0].transform.position;
        hero.transform.position = game.balls[1].transform.position;
        EngineHost.Step(2);
        var heroShooter = hero.GetComponent<BallShooter>();
        var heroBall = game.balls[1].GetComponent<BallInfo>();
        Assert.Equal(hero.transform, heroBall.transform.parent);

        // the opponent shoots when its bar shows the state it wants: a direct hit costs the main competitor a point
        PlayerInfo.blocked = false;
        for (int i = 0; i < 300 && rival.GetComponent<BallShooter>(); i++) EngineHost.Step(1);
        PlayerInfo.blocked = true;
        EngineHost.Step(120);
        Assert.Equal(1u, mine.score);
        Assert.Single(hearts);

        // the hero shoots in the bar's success zone: the rival's last point is gone, the round is won
        while (heroShooter.activePowerBar.state != PowerBar.State.Succeed) EngineHost.Step(1);
        hero.Attack(true);
        Assert.Equal(PowerBar.State.Hit, heroBall.state);
        EngineHost.Step(120);
        Assert.True(theirs.isDead);
        Assert.Equal(4u, mine.score);
        Assert.Equal(1, mine.killCounter);
        Assert.Equal(4, hearts.Count);
        Assert.NotEqual(0, won.calls);
        Assert.False(rival);
        Assert.NotNull(GameObject.Find("Box(Clone)"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RouletteWheelsOnlyStopOnPossibleUpgradesUntilTheOutfitsAreComplete()
    {
        EngineHost.Reset();
        Random.InitState(1);
        Savegame.self = new Savegame("Test", new SaveLocation());
        Savegame.self.outfitInfos = new[] { new OutfitInfo(10 + 16 * 11), new OutfitInfo(11 + 16 * 11), new OutfitInfo(11 + 16 * 11) };
        RouletteManager roulette = null;
        var chosen = new System.Collections.Generic.List<int>();
        EngineHost.Build(() =>
        {
            roulette = new GameObject("Roulette").AddComponent<RouletteManager>();
            var wheels = new[] { ("colorWheel", "SetRandomColor", 3), ("typeWheel", "SetRandomType", 2), ("factorWheel", "SetRandomFactor", 3) };
            for (int w = 0; w < 3; w++)
            {
                var wheel = new GameObject(wheels[w].Item1).AddComponent<RandomWheel>();
                var marks = new GameObject[wheels[w].Item3];
                for (int i = 0; i < marks.Length; i++) marks[i] = new GameObject("Never" + i);
                EngineHost.Set(wheel, "wheel", wheel.transform);
                EngineHost.Set(wheel, "neverMarks", marks);
                EngineHost.Set(wheel, "spinDuration", 0.5f + w * 0.5f);
                var onChosen = TestScene.Field<UltEventBase>(wheel, "onChosen");
                onChosen.AddPersistentCall(roulette, wheels[w].Item2);
                if (w == 0) ((UltEvent<int>)onChosen).DynamicCalls += chosen.Add;
                EngineHost.Set(roulette, wheels[w].Item1, wheel);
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
        Assert.All(chosen, color => Assert.Equal(0, color));
        Assert.NotEqual(0, finished.calls);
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
            EngineHost.Set(new GameObject("Dialog Box").AddComponent<DialogManager>(), "musicSource", new GameObject("Music").AddComponent<AudioSource>());

            var sprites = new GameObject("Rider").AddComponent<MeshRenderer>().gameObject.AddComponent<FlipSprites>();
            cart = new GameObject("Enemy Cart").AddComponent<Animator>();
            cart.transform.position = new Vector3(5, 0, -10);
            cart.gameObject.AddComponent<BoxCollider>();
            cart.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var speed = cart.gameObject.AddComponent<EnemyRaceSpeed>();
            EngineHost.Set(speed, "checkTransform", cart.transform);
            EngineHost.Set(speed, "boostParticles", boost = cart.gameObject.AddComponent<ParticleSystem>());
            var look = ScriptableObject.CreateInstance<FlipSpritesAnimationSet>();
            foreach (var side in new[] { "front", "sideFront", "side", "sideBack", "back" }) EngineHost.Set(look, side, new Material((Shader)null));
            var rider = cart.gameObject.AddComponent<EnemyRaceInput>();
            foreach (var field in new[] { "walkingAnimations", "standingAnimations" }) EngineHost.Set(rider, field, look);
            EngineHost.Set(rider, "enemy", sprites);
            EngineHost.Set(rider, "axisRotator", cart.gameObject.AddComponent<AxisRotator>());
            EngineHost.Set(rider, "enterPosition", cart.transform);
            var pad = new GameObject("Boost Pad");
            pad.transform.position = new Vector3(5, 0, 0);
            pad.AddComponent<BoxCollider>().isTrigger = true;
            pad.AddComponent<EnemyRaceBoost>();

            line = new GameObject("Finish Line");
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
            winActors = TestScene.Field<GameObject>(finish, "winActors");

            countdown = new GameObject("Countdown").AddComponent<RaceCountdown>();
            countdown.gameObject.SetActive(false);
            EngineHost.Set(countdown, "timerUI", timer = new GameObject("Timer").AddComponent<TMPro.TextMeshProUGUI>());
            TestScene.Field<UltEvent>(countdown, "startEvent").AddPersistentCall(line, nameof(GameObject.SetActive), true);
        });
        var won = TestScene.CountCalls(line, TestScene.Field<UltEvent>(finish, "winEvent"));
        var dialogs = TestScene.CountCalls(new GameObject("Dialogs"), dialog.startEvent);

        // the countdown starts the race and counts down
        countdown.gameObject.SetActive(true);
        EngineHost.Step(30);
        Assert.True(line.activeSelf);
        Assert.Equal("59:50", timer.text);

        // the opponent's cart runs faster over a boost pad, then slows down to its ground's speed again
        cart.transform.position = new Vector3(5, 0, 0);
        EngineHost.Step(2);
        Assert.Equal(2.5f, cart.GetFloat("speed"));
        Assert.True(boost.isPlaying);
        cart.transform.position = new Vector3(5, 0, 10);
        EngineHost.Step(180);
        Assert.Equal(1f, cart.GetFloat("speed"));
        Assert.False(boost.isPlaying);

        // the line opens after its delay and counts the player only after both laps; then the player wins and the dialog starts
        EngineHost.Step(600);
        hero.transform.position = line.transform.position;
        EngineHost.Step(2);
        Assert.Equal(0, won.calls);
        hero.transform.position = Vector3.zero;
        EngineHost.Step(2);
        finish.IncreaseTriggerCount();
        finish.IncreaseTriggerCount();
        hero.transform.position = line.transform.position;
        EngineHost.Step(2);
        Assert.Equal(1, won.calls);
        Assert.Equal(1, dialogs.calls);
        Assert.True(winActors.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    static void SetStruct(Object target, string fieldName, System.Func<System.Type, string, object> value)
    {
        var type = target.GetType();
        var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic) ?? type.BaseType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
        object boxed = System.Activator.CreateInstance(field.FieldType);
        foreach (var f in field.FieldType.GetFields()) f.SetValue(boxed, value(f.FieldType, f.Name));
        field.SetValue(target, boxed);
    }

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
            var points = new Transform[3];
            for (int i = 0; i < 3; i++) points[i] = new GameObject("Point" + i).transform;
            points[0].position = new Vector3(-4, 0, 0);
            points[1].position = new Vector3(0, -1, 0);
            points[2].position = new Vector3(4, 0, 0);
            var gold = new GameObject("Gold").AddComponent<CheckPoint>();
            new GameObject("Lose").AddComponent<CheckPoint>();

            var go = new GameObject("Bale");
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            var clips = new RuntimeAnimatorController();
            foreach (var (state, length) in new[] { ("Idle", 0.01f), ("Ollie", 0.3f), ("Grind", 1f), ("Spin", 2f) })
                clips.AddState(state, new AnimationClip { length = length });
            go.AddComponent<Animator>().runtimeAnimatorController = clips;
            animation = go.AddComponent<BaleAnimationController>();
            foreach (var text in new[] { "lastTricksList", "lastTrickScore", "currentAirScore", "multiplicator", "lastTrickName", "totalScore", "oneEighty" })
                EngineHost.Set(animation, text, new GameObject(text).AddComponent<Text>());
            SetStruct(animation, "audioPlayers", (type, name) => Audio(name));
            var mover = go.AddComponent<BaleMover>();
            EngineHost.Set(mover, "rotatingBallen", new GameObject("Ballen"));
            var player = go.AddComponent<HalfpipePlayerController>();
            rider = new GameObject("Rider").transform;
            jumpPos = new GameObject("Jump").transform;
            jumpPos.SetParent(go.transform);
            jumpPos.localPosition = Vector3.up * 2;
            EngineHost.Set(player, "player", rider);
            EngineHost.Set(player, "balePos", go.transform);
            EngineHost.Set(player, "jumpPos", jumpPos);

            bale = go.AddComponent<HalfpipeController>();
            World(bale);
            bale.animationController = animation;
            bale.playerController = player;
            EngineHost.Set(bale, "baleMover", mover);
            var camera = new GameObject("Halfpipe Camera").AddComponent<CameraRotator>();
            EngineHost.Set(camera, "camera", camera.gameObject.AddComponent<Camera>());
            EngineHost.Set(camera, "follow", go.transform);
            EngineHost.Set(bale, "cameraRotator", camera);
            EngineHost.Set(bale, "countdown", new GameObject("Countdown").AddComponent<Text>().gameObject.AddComponent<Countdown>());
            EngineHost.Set(bale, "textureChange", EngineHost.Set(go.AddComponent<HalfpipeTextureChange>(), "renderers", new Renderer[0]));
            EngineHost.Set(bale, "linePoints", points);
            EngineHost.Set(bale, "PerfectLandingImage", new GameObject("Perfect").AddComponent<Image>());
            EngineHost.Set(bale, "trickAudio", Audio("Tricks"));
            foreach (var set in new[] { "defaultTricks", "leftTricks", "rightTricks" })
                SetStruct(bale, set, (type, name) => { var trick = System.Activator.CreateInstance(type); type.GetField("name").SetValue(trick, name == "quickTrick" ? "Ollie" : name == "mediumTrick" ? "Grind" : "Spin"); return trick; });
            EngineHost.Set(bale, "shortTrickScore", 60u);
            EngineHost.Set(bale, "mediumTrickScore", 100u);
            var challenge = ScriptableObject.CreateInstance<HalfpipeChallenge>();
            challenge.maxHeight = 9;
            challenge.maxDuration = challenge.initialDuration = 3;
            challenge.duration = 6;
            challenge.scoreInfos = new[] { new HalfpipeChallenge.ScoreInfo { score = 150, location = "Gold" } };
            challenge.loseLocation = "Lose";
            challenge.heightLocation = "";
            bale.halfpipeChallenge = challenge;

            var particles = new GameObject("Combo Particles");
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
    public void BarrelJumperLandsOnTheBarrelItAimsAtAndDiesOnAnObstacle()
    {
        EngineHost.Reset();
        Savegame.self = new Savegame("Test", new SaveLocation()) { pixelmodeActive = false };
        int reloads = 0;
        EngineHost.RegisterScene("World", 2, () => reloads++);
        BarrelJumper jumper = null;
        Stick stick = null;
        Barrel[] barrels = new Barrel[3];
        EngineHost.Build(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                var go = new GameObject("Barrel" + i);
                go.transform.position = new Vector3(i * i * 2, 0, 0);
                go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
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
        Assert.Equal(barrels[1].transform.position + Vector3.up * 0.7f, jumper.transform.position);

        // an obstacle kills it: the game reloads from the savegame
        var obstacle = new GameObject("Obstacle");
        obstacle.AddComponent<BoxCollider>().isTrigger = true;
        obstacle.AddComponent<BarrelObstacle>();
        obstacle.transform.position = jumper.transform.position;
        EngineHost.Step(3);
        Assert.Equal(1, died.calls);
        Assert.Empty(EngineHost.Exceptions);
        Assert.Equal(1, reloads);
    }

    // The player's stick: the move input a device gives the player it steers.
    private sealed class Stick : Controller
    {
        public Vector3 move;
        protected override void OnPlayerUpdate(Player player) => player.absoluteMovement = move;
    }
}
