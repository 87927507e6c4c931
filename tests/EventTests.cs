/*
 * Checks EventManager's synchronous dispatch and listener removal. It also covers async, delayed
 * and main-thread queued dispatch over stepped frames, and runs a thread stress test on the queue.
 * The last test checks that BindAbleString raises a change only when its value really changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class EventTests
{
    [Fact]
    public void FireEventCallsTheListenersUntilRemoved()
    {
        Scene.New(Scene.NoServer);
        var got = new List<CustomEventArgs>();
        var other = new List<CustomEventArgs>();
        // Kept in a variable so the same delegate goes to both RegisterEvent and RemoveEvent.
        UnityEngine.Events.UnityAction<CustomEventArgs> listener = got.Add;
        // Firing a name with no listeners is expected to do nothing.
        EventManager.FireEvent("sync-nobody", new CustomEventArgs());
        EventManager.RegisterEvent("sync", listener);
        EventManager.RegisterEvent("sync", other.Add);
        var args = new CustomEventArgs { IntArg = 3 };
        EventManager.FireEvent("sync", args);
        // The listener receives the very args object that was fired.
        Assert.Same(args, Assert.Single(got));
        EventManager.RemoveEvent("sync", listener);
        EventManager.FireEvent("sync", args);
        Assert.Single(got);
        // The other listener is still registered, so it saw both fires.
        Assert.Equal(2, other.Count);
    }

    [Fact]
    public void AsyncDelayedAndQueuedRunOnLaterFrames()
    {
        Scene.New(Scene.NoServer);
        var got = new List<string>();
        EventManager.RegisterEvent("async", a => got.Add("async"));
        EventManager.RegisterEvent("delay", a => got.Add("delay"));
        EventManager.FireAsyncEvent("async");
        EventManager.FireAsyncEventDelay("delay", 0.5f);
        EventManager.QueueRunMainThread(() => got.Add("queued"));
        Assert.Empty(got);
        // Async and queued actions run on the next frame, in the order they were issued. The 0.5
        // delay has not fired after four 0.1 steps, but has after fourteen.
        Scene.Frames(1, 0.1f);
        Assert.Equal(new[] { "async", "queued" }, got);
        Scene.Frames(3, 0.1f);
        Assert.Equal(2, got.Count);
        Scene.Frames(10, 0.1f);
        Assert.Equal(new[] { "async", "queued", "delay" }, got);

        var count = 0;
        // 4 threads × 20000 = 80000 enqueues. count++ runs only on the main thread, so reaching
        // exactly 80000 shows no concurrent enqueue was lost.
        var workers = Enumerable.Range(0, 4).Select(_ => Task.Run(() =>
        {
            for (var i = 0; i < 20000; i++) EventManager.QueueRunMainThread(() => count++);
        })).ToArray();
        Scene.Until(() => workers.All(w => w.IsCompleted) && count == 80000);
    }

    [Fact]
    public void BindAblePropertyRaisesOnlyOnChange()
    {
        var changes = new List<(string, string)>();
        var property = new BindAbleString();
        property.onValueChange += (now, old) => changes.Add((now, old));
        property.Value = "a";
        // Setting the same value again raises nothing; the first change reports null as the old
        // value.
        property.Value = "a";
        property.Value = "b";
        Assert.Equal(new[] { ("a", (string)null), ("b", "a") }, changes);
    }
}
