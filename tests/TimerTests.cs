using UnityEngine;
using Xunit;

public class TimerTests
{
    [Fact]
    public void TimerPlaysItsTicksAndEndsAfterItsTime()
    {
        EngineHost.Reset();
        Counter counter;
        Timer timer = null;
        AudioSource tick = null, end = null;
        EngineHost.Build(() =>
        {
            var go = new GameObject("Timer");
            tick = go.AddComponent<AudioSource>();
            end = go.AddComponent<AudioSource>();
            tick.clip = AudioClip.Create("tick", 44100 * 10, 1, 44100, false);
            end.clip = AudioClip.Create("end", 44100, 1, 44100, false);
            timer = go.AddComponent<Timer>();
            EngineHost.Set(timer, "time", 2);
            EngineHost.Set(timer, "tick", tick);
            EngineHost.Set(timer, "end", end);
        });
        counter = TestScene.CountCalls(timer.gameObject, TestScene.Field<UltEvents.UltEvent>(timer, "endTimer"));

        timer.StartTimer();
        EngineHost.Step(60);
        Assert.True(tick.isPlaying);
        Assert.Equal(0, counter.calls);

        EngineHost.Step(70);
        Assert.False(tick.isPlaying);
        Assert.True(end.isPlaying);
        Assert.Equal(1, counter.calls);

        timer.StartTimer();                 // a new time a second in: only the new timer ends, two seconds later
        EngineHost.Step(60);
        timer.StartNewTimer(2);
        EngineHost.Step(70);
        Assert.True(tick.isPlaying);
        Assert.Equal(1, counter.calls);
        EngineHost.Step(60);
        Assert.Equal(2, counter.calls);
        Assert.Empty(EngineHost.Exceptions);
    }
}
