// Stand-in for Xamarin.Forms: Device, DependencyService, the one UI thread (main loop) and the phone the app runs on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>What a phone would show or do. The phone stand-in implements it, and so can a test.</summary>
    public interface IPhone
    {
        bool IsConnected { get; }
        /// <summary>An alert with one button (accept is null) or two; true when accept was tapped.</summary>
        Task<bool> DisplayAlert(Page page, string title, string message, string accept, string cancel);
        Task<string> DisplayActionSheet(Page page, string title, string cancel, string destruction, string[] buttons);
        void Toast(string text);
        void OpenUri(Uri uri);
        void MakePhoneCall(string number);
        void SendEmail(string to, string subject, string message);
        /// <summary>The path of the photo the user picked, or null.</summary>
        Task<string> PickPhoto();
    }

    public static class Device
    {
        public const string Android = "Android";

        /// <summary>The phone the app runs on (stand-in).</summary>
        public static IPhone Phone { get; set; }

        [Obsolete("Use RuntimePlatform")]
        public static TargetPlatform OS => TargetPlatform.Android;
        public static string RuntimePlatform => Android;

        public static void BeginInvokeOnMainThread(Action action) => MainLoop.Current.Post(_ => action(), null);
        public static void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.Current.StartTimer(interval, callback);
        public static void OpenUri(Uri uri) => Phone.OpenUri(uri);

        public static double GetNamedSize(NamedSize size, Type targetElementType)
            => size == NamedSize.Micro ? 10 : size == NamedSize.Medium ? 17 : size == NamedSize.Large ? 22 : 14;
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register<T, T>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (types) { types[typeof(T)] = typeof(TImpl); instances.Remove(typeof(T)); }
        }

        public static T Get<T>() where T : class
        {
            lock (types)
            {
                if (instances.TryGetValue(typeof(T), out var instance)) return (T)instance;
                if (!types.TryGetValue(typeof(T), out var type))
                    type = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                        .Select(d => d.Implementor).FirstOrDefault(typeof(T).IsAssignableFrom);
                if (type == null) return null;
                instance = Activator.CreateInstance(type);
                instances[typeof(T)] = instance;
                return (T)instance;
            }
        }
    }

    /// <summary>
    /// The app's one UI thread: the thread that calls <see cref="Start"/> runs posted work, await continuations,
    /// timers and the user's actions. The phone and the tests run it until the app is idle.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly HashSet<Timer> timers = new HashSet<Timer>();
        readonly Thread thread = Thread.CurrentThread;
        static int operations, waitingForUser, requests;

        MainLoop() { }

        public static new MainLoop Current { get; private set; }

        /// <summary>Exceptions that escaped the app's code on the UI thread.</summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Makes the calling thread the UI thread.</summary>
        public static MainLoop Start()
        {
            Current?.StopTimers();
            operations = waitingForUser = 0;
            Current = new MainLoop();
            SetSynchronizationContext(Current);
            HttpWatch.Start();
            return Current;
        }

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) { queue.Enqueue((d, state)); Monitor.PulseAll(queue); }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        internal static Task<T> WaitForUser<T>(Task<T> answer)
        {
            Interlocked.Increment(ref waitingForUser);
            answer.ContinueWith(_ => Interlocked.Decrement(ref waitingForUser), TaskContinuationOptions.ExecuteSynchronously);
            return answer;
        }

        internal static void Request(int change) => Interlocked.Add(ref requests, change);

        internal void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                bool again = false;
                try { again = callback(); }
                catch (Exception e) { Errors.Add(e); }
                lock (timers)
                {
                    if (again && timers.Contains(timer)) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else { timers.Remove(timer); timer.Dispose(); }
                }
            }, null));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        void StopTimers()
        {
            lock (timers) { foreach (var t in timers) t.Dispose(); timers.Clear(); }
        }

        bool Idle
        {
            get { lock (queue) return queue.Count == 0 && Volatile.Read(ref requests) == 0 && Volatile.Read(ref operations) <= Volatile.Read(ref waitingForUser); }
        }

        bool RunOne(int waitMilliseconds)
        {
            (SendOrPostCallback callback, object state) item;
            lock (queue)
            {
                if (queue.Count == 0 && !Monitor.Wait(queue, waitMilliseconds)) return false;
                if (queue.Count == 0) return false;
                item = queue.Dequeue();
            }
            try { item.callback(item.state); }
            catch (Exception e) { Errors.Add(e); Console.Error.WriteLine(e); }
            return true;
        }

        /// <summary>Runs the app's work until nothing is queued, no request is out and no handler is still running
        /// (but for those waiting for the user); false when the limit came first.</summary>
        public bool RunUntilIdle(TimeSpan limit)
        {
            var clock = Stopwatch.StartNew();
            var quiet = TimeSpan.Zero;
            while (clock.Elapsed < limit)
            {
                if (RunOne(10)) { quiet = TimeSpan.Zero; continue; }
                if (!Idle) { quiet = TimeSpan.Zero; continue; }
                if (quiet == TimeSpan.Zero) quiet = clock.Elapsed;
                else if (clock.Elapsed - quiet > TimeSpan.FromMilliseconds(50)) return true;
            }
            return false;
        }

        /// <summary>Runs the app's work, timers included, for a while.</summary>
        public void RunFor(TimeSpan duration)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < duration) RunOne(10);
        }

        /// <summary>Counts the HTTP requests in flight, response bodies read included, so that a request that nothing
        /// awaits yet still keeps the app busy.</summary>
        sealed class HttpWatch : EventListener
        {
            static HttpWatch watch;

            public static void Start() { if (watch == null) watch = new HttpWatch(); }

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Request(1);
                else if (e.EventName == "RequestStop") Request(-1);
            }
        }
    }
}
