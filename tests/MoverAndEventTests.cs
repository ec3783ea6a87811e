/*
 * Drives mover and timed-event components through the engine host's simulated frames and checks
 * positions, counters and fired events. Each test resets the host and builds its objects inside
 * EngineHost.Build. It then attaches call counters to the components' events, steps a number of
 * frames and asserts on the result. Every test ends by requiring that no exception was recorded
 * while stepping.
 */
using UltEvents;
using UnityEngine;
using Xunit;

public class MoverAndEventTests
{
    [Fact]
    public void MoversFollowTheirRoutesOverFrames()
    {
        EngineHost.Reset();
        ConstantMover constant = null;
        Transform homing = null, goal = null, kicked = null;
        ParabolaMover parabola = null;
        EngineHost.Build(() =>
        {
            constant = new GameObject("Lift").AddComponent<ConstantMover>();
            constant.speed = new Vector3(2f, 0f, 0f);
            constant.maxDistance = 3f;
            goal = new GameObject("Goal").transform;
            goal.position = new Vector3(0f, 0f, 10f);
            var mover = new GameObject("Seeker").AddComponent<HomingMover>();
            homing = mover.transform;
            EngineHost.Set(mover, "speed", 5f);
            EngineHost.Set(mover, "goal", goal);
            parabola = new GameObject("Ball").AddComponent<ParabolaMover>();
            kicked = parabola.transform;
            // The parabola's target is the goal's position plus 4 on x, which is why it is
            // expected to land at (4, 0, 10) rather than on the goal itself.
            EngineHost.Set(parabola, "goal", new OffsetTransform(goal, new Vector3(4f, 0f, 0f)));
        });
        var ended = 0;
        // The end event is counted with a plain dynamic call, so the count stays valid even though
        // no counter object is attached.
        constant.endEvent.DynamicCalls += _ => ended++;
        var landed = TestScene.CountCalls(parabola.gameObject, TestScene.Field<UltEvent>(parabola, "onFinishMovement"));
        parabola.StartMovement();

        // The asserted ranges imply 60 frames per second: 30 frames is 0.5 s, so speed 2 gives
        // x≈1, speed 5 gives z≈2.5, and the ball is still in the air.
        EngineHost.Step(30);
        Assert.InRange(constant.transform.position.x, 0.9f, 1.1f);
        Assert.InRange(homing.position.z, 2.4f, 2.6f);
        Assert.True(kicked.position.y > 0.5f);

        EngineHost.Step(90);
        // After 120 frames (2 s), the constant mover would reach x=4 at speed 2. It stops at
        // maxDistance 3 instead and fires endEvent once. The homing mover covers 5×2 = 10 and
        // reaches the goal.
        Assert.Equal(new Vector3(3f, 0f, 0f), constant.transform.position);
        Assert.Equal(1, ended);
        Assert.InRange(homing.position.z, 9.5f, 10.5f);
        Assert.Equal(new Vector3(4f, 0f, 10f), kicked.position);
        Assert.Equal(1, landed.calls);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TimedEventComponentsFireWhenTheirTimePasses()
    {
        EngineHost.Reset();
        DelayedEvent delayed = null;
        PeriodicEvent periodic = null;
        CountEvents counts = null;
        GameObject linked = null, switcher = null;
        EngineHost.Build(() =>
        {
            delayed = new GameObject("Delayed").AddComponent<DelayedEvent>();
            periodic = new GameObject("Periodic").AddComponent<PeriodicEvent>();
            // With equal min and max durations, the period is fixed at 0.5 s. That gives two
            // periodic calls within the 70 frames (≈1.17 s) stepped below.
            EngineHost.Set(periodic, "minDuration", 0.5f);
            EngineHost.Set(periodic, "maxDuration", 0.5f);
            counts = new GameObject("Counts").AddComponent<CountEvents>();
            // Two count events are configured, but only the first is counted. Three Count calls
            // must fire it exactly once.
            EngineHost.Set(counts, "onCountReached", new[] { new UltEvent(), new UltEvent() });
            linked = new GameObject("Bridge");
            switcher = new GameObject("Switch");
            // The switch starts inactive. The asserts below expect LinkActive to copy its active
            // state onto the linked object.
            switcher.SetActive(false);
            EngineHost.Set(switcher.AddComponent<LinkActive>(), "obj", linked);
        });
        var delayedCalls = TestScene.CountCalls(delayed.gameObject, TestScene.Field<UltEvent>(delayed, "theEvent"));
        var periodicCalls = TestScene.CountCalls(periodic.gameObject, TestScene.Field<UltEvent>(periodic, "periodicEvent"));
        var reached = TestScene.Field<UltEvent[]>(counts, "onCountReached");
        var first = TestScene.CountCalls(counts.gameObject, reached[0]);

        delayed.InvokeDelayed(1f);
        // 50 frames ≈ 0.83 s is still short of the 1 s delay. The 20 further frames (≈1.17 s in
        // total) pass it.
        EngineHost.Step(50);
        Assert.Equal(0, delayedCalls.calls);
        EngineHost.Step(20);
        Assert.Equal(1, delayedCalls.calls);
        Assert.Equal(2, periodicCalls.calls);

        counts.Count();
        counts.Count();
        counts.Count();
        Assert.Equal(1, first.calls);

        switcher.SetActive(true);
        Assert.True(linked.activeSelf);
        switcher.SetActive(false);
        Assert.False(linked.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}
