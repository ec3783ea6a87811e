/*
 * Checks that one Message asset links a MessageSender to its EventMessageReceivers: sender and two
 * receivers share the asset, one receiver is disabled after a first step, and only the enabled
 * receiver's reaction is expected to run when the sender fires.
 */
using UnityEngine;
using Xunit;

public class MessageBusTests
{
    [Fact]
    public void SenderReachesEachEnabledReceiverAndNotADisabledOne()
    {
        EngineHost.Reset();
        var message = ScriptableObject.CreateInstance<Message>();
        EventMessageReceiver enabledReceiver = null, disabledReceiver = null;
        MessageSender sender = null;
        EngineHost.Build(() =>
        {
            enabledReceiver = new GameObject("Door").AddComponent<EventMessageReceiver>();
            disabledReceiver = new GameObject("Lamp").AddComponent<EventMessageReceiver>();
            EngineHost.Set(enabledReceiver, "message", message);
            EngineHost.Set(disabledReceiver, "message", message);
            sender = new GameObject("Lever").AddComponent<MessageSender>();
            EngineHost.Set(sender, "message", message);
        });
        // Counters are attached before the first Step, so they see every call to each receiver's
        // reaction from the start.
        var opened = TestScene.CountCalls(enabledReceiver.gameObject, TestScene.Field<UltEvents.UltEvent>(enabledReceiver, "reaction"));
        var lit = TestScene.CountCalls(disabledReceiver.gameObject, TestScene.Field<UltEvents.UltEvent>(disabledReceiver, "reaction"));
        EngineHost.Step();

        // The disabling comes after a stepped frame, so both receivers have run once while enabled
        // and the enabled flag is the only difference left between them.
        disabledReceiver.enabled = false;
        sender.SendMessage();

        Assert.Equal(1, opened.calls);
        Assert.Equal(0, lit.calls);
        Assert.Empty(EngineHost.Exceptions);
    }
}
