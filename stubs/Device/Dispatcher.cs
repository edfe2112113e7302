/*
 * The phone's main thread: one queue of work run by the device's loop, a synchronization context
 * that counts the app's running async handlers, and the MAUI dispatcher over the same queue.
 */
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace SOLDETRO.Device;

class MainThread : SynchronizationContext
{
    readonly BlockingCollection<Action> queue = new();
    int running;
    public int ThreadId { get; } = Environment.CurrentManagedThreadId;
    public Action<Exception> OnError { get; set; } = e => Console.WriteLine($"[error] {e.GetBaseException().Message}");

    public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
    public override void Send(SendOrPostCallback d, object state)
    {
        if (Environment.CurrentManagedThreadId == ThreadId) { d(state); return; }
        using var done = new ManualResetEventSlim();
        queue.Add(() => { try { d(state); } finally { done.Set(); } });
        done.Wait();
    }
    public override void OperationStarted() => Interlocked.Increment(ref running);
    public override void OperationCompleted() => Interlocked.Decrement(ref running);
    public void Enqueue(Action work) => queue.Add(work);

    /// <summary>Runs queued work until the app has no handler running and nothing queued.</summary>
    public void RunUntilIdle(TimeSpan timeout)
    {
        // Unlike a real main thread, queued work runs only while this loop is called. It returns
        // after five empty 20 ms waits with no handler running since the last work taken, or when
        // the timeout passes, even if work is still queued.
        var end = DateTime.UtcNow + timeout;
        int idle = 0;
        while (DateTime.UtcNow < end)
        {
            if (queue.TryTake(out var work, 20))
            {
                idle = 0;
                try { work(); } catch (Exception e) { OnError(e); }
            }
            else if (Volatile.Read(ref running) <= 0 && ++idle >= 5)
                return;
        }
    }
}

class DeviceDispatcher : IDispatcher, IDispatcherProvider
{
    readonly MainThread main;
    public DeviceDispatcher(MainThread main) => this.main = main;
    public IDispatcher GetForCurrentThread() => this;
    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != main.ThreadId;
    public bool Dispatch(Action action) { main.Enqueue(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => main.Enqueue(action));
        return true;
    }
    public IDispatcherTimer CreateTimer() => new Timer(this);

    class Timer : IDispatcherTimer
    {
        readonly DeviceDispatcher dispatcher;
        System.Threading.Timer timer;
        public Timer(DeviceDispatcher dispatcher) => this.dispatcher = dispatcher;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;
        public void Start() => timer = new System.Threading.Timer(_ => dispatcher.Dispatch(() =>
        {
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        public void Stop() { timer?.Dispose(); timer = null; }
    }
}
