// Stand-in for OneSignalSDK.DotNet: initialisation, log level, the permission prompt and this phone's push subscription.
namespace OneSignalSDK.DotNet
{
    /// <summary>
    /// The OneSignal SDK. What the app sends is kept: <see cref="AppId"/>, Debug.LogLevel,
    /// Notifications.Permission. The push subscription gets its id at Initialize (one id per
    /// process), which raises its Changed event.
    /// </summary>
    public static class OneSignal
    {
        private static readonly Implementation Instance = new();

        public static Core.Debug.IDebugManager Debug => Instance.Debug;

        public static Core.Notifications.INotificationsManager Notifications => Instance.Notifications;

        public static Core.User.IUserManager User => Instance.User;

        /// <summary>The app id passed to the last Initialize, or null.</summary>
        public static string AppId => Instance.AppId;

        public static void Initialize(string appId) => Instance.Initialize(appId);

        private sealed class Implementation : Core.IOneSignal
        {
            private readonly Subscriber subscription = new();
            public string AppId { get; private set; }
            public Core.Debug.IDebugManager Debug { get; } = new DebugManager();
            public Core.Notifications.INotificationsManager Notifications { get; } = new NotificationsManager();
            public Core.User.IUserManager User => subscription;

            public void Initialize(string appId)
            {
                AppId = appId;
                subscription.Subscribe();
            }
        }

        private sealed class DebugManager : Core.Debug.IDebugManager
        {
            public Core.Debug.LogLevel LogLevel { get; set; } = Core.Debug.LogLevel.WARN;
        }

        private sealed class NotificationsManager : Core.Notifications.INotificationsManager
        {
            public bool Permission { get; private set; }

            /// <summary>The person allows notifications.</summary>
            public Task<bool> RequestPermissionAsync(bool fallbackToSettings)
            {
                // fallbackToSettings is ignored and no system prompt is shown. OneSignal asks the
                // person and can report a refusal.
                Permission = true;
                return Task.FromResult(true);
            }
        }

        private sealed class Subscriber : Core.User.IUserManager, Core.User.Subscriptions.IPushSubscription
        {
            /// <summary>
            /// New ids are made at every process start, whereas OneSignal keeps a device's
            /// subscription across app launches.
            /// </summary>
            private static readonly string SubscriptionId = Guid.NewGuid().ToString("D");
            private static readonly string PushToken = Guid.NewGuid().ToString("N");

            public Core.User.Subscriptions.IPushSubscription PushSubscription => this;
            public string Id { get; private set; } = "";
            public string Token { get; private set; } = "";
            public bool OptedIn { get; private set; }
            public event EventHandler<Core.User.Subscriptions.PushSubscriptionChangedEventArgs> Changed;

            internal void Subscribe()
            {
                // The early return means only the first Initialize gives the subscription its id
                // and raises Changed. Later calls with another app id leave the subscription as it
                // was.
                if (Id.Length > 0)
                    return;
                var previous = new State("", "", false);
                Id = SubscriptionId;
                Token = PushToken;
                OptedIn = true;
                var current = new State(Id, Token, OptedIn);
                // Changed is raised synchronously inside Initialize, so only handlers attached
                // before Initialize see it. OneSignal reports the id later, after its server has
                // created the subscription.
                Changed?.Invoke(this, new Core.User.Subscriptions.PushSubscriptionChangedEventArgs(
                    new Core.User.Subscriptions.PushSubscriptionChangedState(previous, current)));
            }

            private sealed record State(string Id, string Token, bool OptedIn) : Core.User.Subscriptions.IPushSubscriptionState;
        }
    }
}

namespace OneSignalSDK.DotNet.Core
{
    public interface IOneSignal
    {
        Debug.IDebugManager Debug { get; }
        Notifications.INotificationsManager Notifications { get; }
        User.IUserManager User { get; }
        void Initialize(string appId);
    }
}

namespace OneSignalSDK.DotNet.Core.Debug
{
    public enum LogLevel { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }

    public interface IDebugManager
    {
        LogLevel LogLevel { get; set; }
    }
}

namespace OneSignalSDK.DotNet.Core.Notifications
{
    public interface INotificationsManager
    {
        /// <summary>Whether the app may show notifications.</summary>
        bool Permission { get; }
        Task<bool> RequestPermissionAsync(bool fallbackToSettings);
    }
}

namespace OneSignalSDK.DotNet.Core.User
{
    public interface IUserManager
    {
        Subscriptions.IPushSubscription PushSubscription { get; }
    }
}

namespace OneSignalSDK.DotNet.Core.User.Subscriptions
{
    public interface IPushSubscriptionState
    {
        string Id { get; }
        string Token { get; }
        bool OptedIn { get; }
    }

    public interface IPushSubscription : IPushSubscriptionState
    {
        event EventHandler<PushSubscriptionChangedEventArgs> Changed;
    }

    public sealed class PushSubscriptionChangedEventArgs : EventArgs
    {
        public PushSubscriptionChangedEventArgs(PushSubscriptionChangedState state) { State = state; }
        public PushSubscriptionChangedState State { get; }
    }

    public sealed class PushSubscriptionChangedState
    {
        public PushSubscriptionChangedState(IPushSubscriptionState previous, IPushSubscriptionState current)
        {
            Previous = previous;
            Current = current;
        }
        public IPushSubscriptionState Previous { get; }
        public IPushSubscriptionState Current { get; }
    }
}
