/*
 * Scene tests for shared combat and trigger parts: attackers hurting and knocking back a player,
 * rules for teams and invulnerability, crates breaking into debris, and the collision and
 * player-trigger event relays. NewPlayer, NewClaw and NewCrate build the objects. Each test moves
 * a claw into overlap or toggles it with Swing, steps EngineHost frames, and then checks lives,
 * stun, velocity, BlinkAndDisappear counts or UltEvent call counts. Every test starts with
 * EngineHost.Reset and ends by asserting that no exceptions were recorded.
 */
using UltEvents;
using UnityEngine;
using Xunit;

public class EntityTests
{
    // A floating player with a solid box, a body that knockback pushes, and lives kept by an enemy damageable.
    private static FloatingPlayer NewPlayer()
    {
        var player = new GameObject("Player").AddComponent<FloatingPlayer>();
        // With gravity off, the player stays where it is placed until knockback moves it.
        player.gameObject.AddComponent<Rigidbody>().useGravity = false;
        player.gameObject.AddComponent<DynamicBody>();
        player.gameObject.AddComponent<BoxCollider>();
        player.gameObject.AddComponent<Attackable>();
        player.damageable = player.gameObject.AddComponent<EnemeyDamageable>();
        player.damageable.maxLives = 3;
        // A knockback of 50 on x comes back in the first test as a velocity of -50, away from a
        // claw standing at +x.
        player.knockbackAsAttacked = new Vector2(50f, 0f);
        return player;
    }

    // A hitbox: a trigger with an Attacker, far away until a test moves it in.
    private static Attacker NewClaw(Transform parent = null)
    {
        var claw = new GameObject("Claw");
        claw.transform.SetParent(parent);
        // At x = 50 the claw touches nothing until a test moves it.
        claw.transform.position = new Vector3(50f, 0f, 0f);
        claw.AddComponent<SphereCollider>().isTrigger = true;
        // The kinematic rigidbody lets the trigger register overlaps while tests move it by its
        // transform.
        claw.AddComponent<Rigidbody>().isKinematic = true;
        return claw.AddComponent<Attacker>();
    }

    [Fact]
    public void AttackersHitLowersLivesKnocksBackAndEndsTheStunnersStun()
    {
        EngineHost.Reset();
        FloatingPlayer player = null;
        Attacker claw = null;
        EngineHost.Build(() =>
        {
            player = NewPlayer();
            claw = NewClaw();
            var field = new GameObject("Shock Field");
            var box = field.AddComponent<BoxCollider>();
            box.isTrigger = true;
            // A trigger box 40 wide, centred on the origin, contains the player. groundedOnly
            // false lets it stun the floating player.
            box.size = new Vector3(40f, 4f, 4f);
            var stunner = field.AddComponent<Stunner>();
            EngineHost.Set(stunner, "groundedOnly", false);
            EngineHost.Set(stunner, "time", 0.25f);
            EngineHost.Set(stunner, "stunTime", 1f);
        });
        var attacks = TestScene.CountCalls(claw.gameObject, TestScene.Field<UltEvent>(claw, "onAttack"));

        // Forty frames inside the field stun the player without costing a life.
        EngineHost.Step(40);
        Assert.True(player.isStunned);
        Assert.Equal(3, player.damageable.currentLives);

        // The player's unit box ends at x = 0.5, and the claw sphere of radius 0.5 centred at 0.9
        // reaches back to 0.4, so the two overlap.
        claw.transform.position = new Vector3(0.9f, 0f, 0f);
        EngineHost.Step(10);
        Assert.Equal(1, attacks.calls);
        Assert.Equal(2, player.damageable.currentLives);
        Assert.False(player.isStunned);
        Assert.InRange(player.body.velocity.x, -50.01f, -49.99f); // knocked away from the claw at 50 m/s
        Assert.True(player.transform.position.x < 0f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void HitsSpareFriendsAndTheInvulnerableUntilTheirTimeIsUp()
    {
        EngineHost.Reset();
        FloatingPlayer player = null;
        Attacker claw = null, friendlyClaw = null;
        EngineHost.Build(() =>
        {
            player = NewPlayer();
            // A kinematic player is not moved by knockback, so it stays under both claws.
            player.GetComponent<Rigidbody>().isKinematic = true;
            claw = NewClaw();
            var companion = new GameObject("Companion").AddComponent<Entity>();
            // The companion's team is the player, so its claw counts as a friend.
            companion._team = player;
            friendlyClaw = NewClaw(companion.transform);
        });
        EngineHost.Step(40);
        // The friendly claw sits right on the player, yet after five frames no life is lost.
        friendlyClaw.transform.position = Vector3.zero;
        EngineHost.Step(5);
        Assert.Equal(3, player.damageable.currentLives);

        claw.transform.position = new Vector3(0.9f, 0f, 0f);
        EngineHost.Step(5);
        Swing(claw); // a second swing while the player blinks
        Assert.Equal(2, player.damageable.currentLives);
        // While the player blinks after the hit, Stun refuses and returns false.
        Assert.False(player.Stun(1f));

        // 260 frames outlast the blinking, so the next swing lands and takes a second life.
        EngineHost.Step(260);
        Swing(claw);
        Assert.Equal(1, player.damageable.currentLives);
        Assert.Empty(EngineHost.Exceptions);
    }

    // A crate that breaks into splinters, beside a disabled hitbox that a swing enables.
    private static Destructible NewCrate(GameObject splinter, byte lifes, float x = 0f)
    {
        // The crate gets a solid unit box, an Attackable, a DebrisEffect whose debris is the one
        // splinter prefab, and the given lives.
        var obj = new GameObject("Crate");
        obj.transform.position = new Vector3(x, 0f, 0f);
        obj.AddComponent<BoxCollider>();
        obj.AddComponent<Attackable>();
        EngineHost.Set(obj.AddComponent<DebrisEffect>(), "debris", new[] { splinter });
        var crate = obj.AddComponent<Destructible>();
        EngineHost.Set(crate, "lifes", lifes);
        return crate;
    }

    /// <summary>
    /// Disables and re-enables the claw, then steps five frames so the hit has landed before the
    /// caller checks anything.
    /// </summary>
    private static void Swing(Attacker claw)
    {
        claw.enabled = false;
        claw.enabled = true; // the swing hits what the hitbox touches
        EngineHost.Step(5);
    }

    [Fact]
    public void DestructibleBreaksIntoDebrisWhenItsLivesAreGone()
    {
        EngineHost.Reset();
        Destructible crate = null;
        Attacker claw = null;
        // The remains prefab is created before Build and set as the crate's remaining object.
        GameObject remains = EngineHost.CreatePrefab("Broken Crate");
        EngineHost.Build(() =>
        {
            crate = NewCrate(EngineHost.CreatePrefab("Splinter"), 2);
            EngineHost.Set(crate, "remaining", remains);
            claw = NewClaw();
            // The disabled claw already overlaps the crate, so only Swing makes it hit.
            claw.enabled = false;
            claw.transform.position = new Vector3(0.9f, 0f, 0f);
        });
        var died = TestScene.CountCalls(claw.gameObject, crate.death);
        EngineHost.Step(5);
        Assert.Empty(Object.FindObjectsOfType<BlinkAndDisappear>());

        // The first of two lives gone leaves the crate standing with two BlinkAndDisappear
        // objects.
        Swing(claw);
        Assert.True(crate);
        Assert.Equal(2, Object.FindObjectsOfType<BlinkAndDisappear>().Length);

        // The second hit destroys the crate and fires death once, bringing the BlinkAndDisappear
        // total to six, and a clone of the remains appears.
        Swing(claw);
        Assert.False(crate);
        Assert.Equal(1, died.calls);
        Assert.Equal(6, Object.FindObjectsOfType<BlinkAndDisappear>().Length);
        Assert.NotNull(GameObject.Find("Broken Crate(Clone)"));

        // After 240 frames every BlinkAndDisappear object is gone.
        EngineHost.Step(240);
        Assert.Empty(Object.FindObjectsOfType<BlinkAndDisappear>());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RobustCratesNeedHardHitsAndBreakIntoThePooledDebris()
    {
        EngineHost.Reset();
        Destructible crate = null, stone = null;
        Attacker claw = null;
        EngineHost.Build(() =>
        {
            var splinter = EngineHost.CreatePrefab("Splinter");
            crate = NewCrate(splinter, 1);
            // The stone crate at x = 1.8 has its box starting at 1.3, inside the claw's reach of
            // 1.4.
            stone = NewCrate(splinter, 1, 1.8f);
            stone.robustness = 1;
            claw = NewClaw();
            claw.enabled = false;
            claw.transform.position = new Vector3(0.9f, 0f, 0f); // touches both
        });
        EngineHost.Step(5);
        Swing(claw);
        // A plain swing breaks the ordinary crate but not the stone with robustness 1.
        Assert.False(crate);
        Assert.True(stone);
        EngineHost.Step(240);

        // Raising the claw's hardness to 1 lets the next swing break the stone.
        claw.data.hardness = 1;
        Swing(claw);
        Assert.False(stone);
        // The count is four whether or not inactive objects are included.
        Assert.Equal(4, Object.FindObjectsOfType<BlinkAndDisappear>().Length);
        Assert.Equal(4, Object.FindObjectsOfType<BlinkAndDisappear>(true).Length);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CollisionEventsFireOnContactsAndOnceForThePlayersColliders()
    {
        EngineHost.Reset();
        FloatingPlayer player = null;
        CollisionEvents plate = null, gate = null;
        Rigidbody ball = null;
        EngineHost.Build(() =>
        {
            player = NewPlayer();
            var feet = new GameObject("Feet");
            feet.transform.SetParent(player.transform);
            // The feet sphere sits one unit below the player. When the player is lifted by 3, it
            // stays inside the gate's 4-high area while the body box does not.
            feet.transform.localPosition = new Vector3(0f, -1f, 0f);
            feet.AddComponent<SphereCollider>();
            var camera = new GameObject("Camera");
            var controller = camera.AddComponent<PlayerCameraController>();
            controller.enabled = false;
            // The player is registered in PlayerInfo with a camera whose controller is disabled.
            EngineHost.Set(new GameObject("Player Info").AddComponent<PlayerInfo>(), "players",
                new[] { new PlayerInfo.Data { player = player, camera = camera.AddComponent<Camera>(), cameraController = controller } });

            plate = new GameObject("Plate").AddComponent<CollisionEvents>();
            plate.transform.position = new Vector3(10f, 0f, 0f);
            // The plate is a solid 4 by 4 slab at x = 10. The ball above it at y = 2 falls onto it
            // under gravity.
            plate.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
            // The plate's private _enabled flag is switched on.
            EngineHost.Set(plate, "_enabled", true);
            ball = new GameObject("Ball").AddComponent<Rigidbody>();
            ball.gameObject.AddComponent<SphereCollider>();
            ball.position = new Vector3(10f, 2f, 0f);

            // The gate is a trigger volume 4 on each side at z = 10.
            gate = new GameObject("Gate").AddComponent<CollisionEvents>();
            gate.transform.position = new Vector3(0f, 0f, 10f);
            var area = gate.gameObject.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.size = new Vector3(4f, 4f, 4f);
        });
        Counter landed = TestScene.CountCalls(plate.gameObject, TestScene.Field<UltEvent>(plate, "enter"));
        Counter left = TestScene.CountCalls(ball.gameObject, TestScene.Field<UltEvent>(plate, "leave"));
        Counter entered = TestScene.CountCalls(gate.gameObject, TestScene.Field<UltEvent>(gate, "enterTrigger"));
        Counter exited = TestScene.CountCalls(player.gameObject, TestScene.Field<UltEvent>(gate, "leaveTrigger"));

        // Sixty frames let the ball fall and touch the plate once, with no leave yet.
        EngineHost.Step(60);
        Assert.Equal(1, landed.calls);
        Assert.Equal(0, left.calls);
        // Lifting the ball to y = 5 ends the contact and fires leave.
        ball.transform.position = new Vector3(10f, 5f, 0f);
        EngineHost.Step(2);
        Assert.Equal(1, left.calls);

        // Moving the player into the gate fires enterTrigger once, even though both its box and
        // its feet overlap.
        player.transform.position = new Vector3(0f, 0f, 10f);
        EngineHost.Step(2);
        Assert.Equal(1, entered.calls);
        player.transform.position = new Vector3(0f, 3f, 10f); // the feet still inside
        EngineHost.Step(2);
        Assert.Equal(0, exited.calls);
        // The player's last collider leaves the gate, so leaveTrigger fires once and enterTrigger
        // stays at one.
        player.transform.position = Vector3.zero;
        EngineHost.Step(2);
        Assert.Equal(1, entered.calls);
        Assert.Equal(1, exited.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PlayerTriggerEventsFireWhenThePlayersTriggerEntersAndLeavesTheirArea()
    {
        EngineHost.Reset();
        FloatingPlayer player = null;
        PlayerTriggerEvents events = null;
        EngineHost.Build(() =>
        {
            player = NewPlayer();
            var trigger = new GameObject("Player Trigger");
            trigger.transform.SetParent(player.transform);
            trigger.AddComponent<SphereCollider>().isTrigger = true;
            // The player's trigger is a child sphere with radius 0.5 and a PlayerTrigger.
            trigger.AddComponent<PlayerTrigger>();

            events = new GameObject("Cave").AddComponent<PlayerTriggerEvents>();
            events.transform.position = new Vector3(10f, 0f, 0f);
            // The two parts sit at x = 8.5 and 11.5, each 2 wide, covering 7.5 to 9.5 and 10.5 to
            // 12.5.
            foreach (var x in new[] { -1.5f, 1.5f })
            {
                var part = new GameObject("Part");
                part.transform.SetParent(events.transform);
                part.transform.localPosition = new Vector3(x, 0f, 0f);
                var box = part.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(2f, 2f, 2f);
            }
        });
        Counter entered = TestScene.CountCalls(events.gameObject, TestScene.Field<UltEvent>(events, "enter"));
        Counter left = TestScene.CountCalls(player.gameObject, TestScene.Field<UltEvent>(events, "leave"));
        EngineHost.Step(2);
        // After two frames the area's parts are on the PlayerTriggerable layer.
        Assert.Equal(LayerMask.NameToLayer("PlayerTriggerable"), events.transform.GetChild(0).gameObject.layer);

        // At x = 10 the trigger sphere spans 9.5 to 10.5, touching both parts. Moving to 11.5
        // leaves it in just the right part, and enter has still fired only once.
        player.transform.position = new Vector3(10f, 0f, 0f); // touches both parts
        EngineHost.Step(2);
        player.transform.position = new Vector3(11.5f, 0f, 0f);
        EngineHost.Step(2);
        Assert.Equal(1, entered.calls);
        Assert.Equal(0, left.calls);
        // Leaving both parts fires leave once.
        player.transform.position = Vector3.zero;
        EngineHost.Step(2);
        Assert.Equal(1, left.calls);

        // At x = 8.5 the player is inside the left part, which counts as a second entry.
        player.transform.position = new Vector3(8.5f, 0f, 0f);
        EngineHost.Step(2);
        events.gameObject.SetActive(false); // the area goes away while the player is inside
        // Deactivating the area while the player is inside fires leave a second time.
        Assert.Equal(2, entered.calls);
        Assert.Equal(2, left.calls);
        Assert.Empty(EngineHost.Exceptions);
    }
}
