using UnityEngine;
using Xunit;

public class WaverTests
{
    [Fact]
    public void WaveTimerMovesAPositionWaverOutAndBackOverItsWaveTime()
    {
        EngineHost.Reset();
        Transform platform = null;
        EngineHost.Build(() =>
        {
            var go = new GameObject("Platform");
            platform = go.transform;
            var waver = go.AddComponent<PositionWaver>();
            waver.offset = new Vector3(0f, 2f, 0f);
            var timer = go.AddComponent<WaveTimer>();
            timer.waveTime = 2f;
            EngineHost.Set(timer, "updateMode", WaveTimer.UpdateMode.Time);
        });

        EngineHost.Step(30);
        Assert.InRange(platform.position.y, 0.8f, 1.2f);
        EngineHost.Step(30);
        Assert.InRange(platform.position.y, 1.9f, 2f);
        EngineHost.Step(60);
        Assert.InRange(platform.position.y, 0f, 0.1f);
        Assert.Empty(EngineHost.Exceptions);
    }
}
