using UnityEngine;
using Xunit;

public class TimerTests
{
    sealed class Counter : MonoBehaviour
    {
        public int calls;
        public void Count() => calls++;
    }

    [Fact]
    public void TimerPlaysItsTicksAndEndsAfterItsTime()
    {
        EngineHost.Reset();
        Counter counter = null;
        Timer timer = null;
        AudioSource tick = null, end = null;
        EngineHost.Build(() =>
        {
            var go = new GameObject("Timer");
            counter = go.AddComponent<Counter>();
            tick = go.AddComponent<AudioSource>();
            end = go.AddComponent<AudioSource>();
            tick.clip = AudioClip.Create("tick", 44100 * 10, 1, 44100, false);
            end.clip = AudioClip.Create("end", 44100, 1, 44100, false);
            timer = go.AddComponent<Timer>();
            EngineHost.Set(timer, "time", 2);
            EngineHost.Set(timer, "tick", tick);
            EngineHost.Set(timer, "end", end);
        });
        var endTimer = (UltEvents.UltEvent)typeof(Timer).GetField("endTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(timer);
        endTimer.AddPersistentCall(counter, nameof(Counter.Count));

        timer.StartTimer();
        EngineHost.Step(60);
        Assert.True(tick.isPlaying);
        Assert.Equal(0, counter.calls);

        EngineHost.Step(70);
        Assert.False(tick.isPlaying);
        Assert.True(end.isPlaying);
        Assert.Equal(1, counter.calls);
        Assert.Empty(EngineHost.Exceptions);
    }
}
