// Stand-in for Mono.Android (Android.App): application, activity, service, manifest attributes, notifications.
namespace Android.App
{
    /// <summary>
    /// The application. <see cref="Context"/> is the one app-wide context: the last application
    /// created, or a plain one when none was.
    /// </summary>
    public class Application : Android.Content.Context
    {
        private static Application current;

        /// <summary>The package name every context reports (the file provider authority starts with it).</summary>
        internal const string PackageNameValue = "com.soldetro";

        /// <summary>Every intent passed to StartActivity, in order (an installer, the calendar, ...).</summary>
        public static List<Android.Content.Intent> StartedActivities { get; } = new();

        /// <summary>The services started and not yet stopped.</summary>
        public static IReadOnlyList<Service> RunningServices => Android.Content.Context.RunningServiceList();

        public Application() { current = this; }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        /// <summary>
        /// When no Application exists yet, one is built here and becomes current; on Android the
        /// runtime sets up the application context.
        /// </summary>
        public static Android.Content.Context Context => current ?? new Application();

        public virtual void OnCreate() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    public class Activity : Android.Content.Context
    {
        /// <summary>The focused native view; a headless screen has none.</summary>
        public Android.Views.View CurrentFocus => null;

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }

    [Flags]
    public enum StartCommandFlags { }

    public abstract class Service : Android.Content.Context
    {
        private readonly List<int> foregroundIds = new();

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId) =>
            StartCommandResult.Sticky;

        public abstract Android.OS.IBinder OnBind(Android.Content.Intent intent);

        public virtual void OnDestroy() { }

        /// <summary>Posts the notification that the service runs under.</summary>
        public void StartForeground(int id, Notification notification)
        {
            lock (foregroundIds) foregroundIds.Add(id);
            NotificationManager.Post(id, notification);
        }

        /// <summary>Leaves the foreground; with <paramref name="removeNotification"/> its notification goes.</summary>
        public void StopForeground(bool removeNotification)
        {
            int[] ids;
            lock (foregroundIds) { ids = foregroundIds.ToArray(); foregroundIds.Clear(); }
            if (removeNotification)
                foreach (int id in ids)
                    NotificationManager.Remove(id);
        }

        /// <summary>
        /// Android's stopSelf only asks the system, which calls onDestroy later; this stub reports
        /// the stop to Context and calls OnDestroy at once on the caller's thread.
        /// </summary>
        public void StopSelf()
        {
            Android.Content.Context.ServiceStopped(this);
            OnDestroy();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public Android.Content.PM.ForegroundService ForegroundServiceType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    /// <summary>A built notification: what the builder was given.</summary>
    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int SmallIcon { get; internal set; }
        public int Priority { get; internal set; }
        public int Defaults { get; internal set; }
        public int Visibility { get; internal set; }
        public bool Ongoing { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public bool OnlyAlertOnce { get; internal set; }
        public int ProgressMax { get; internal set; }
        public int Progress { get; internal set; }
        public bool ProgressIndeterminate { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    /// <summary>A notification in the shade under its id.</summary>
    public sealed record PostedNotification(int Id, string Title, string Text, int Progress, int ProgressMax, Notification Notification);

    public enum NotificationImportance { Default = 3, High = 4 }

    public enum NotificationVisibility { Public = 1 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool ShouldVibrate { get; private set; }
        public bool ShouldShowLights { get; private set; }
        public Android.Net.Uri Sound { get; private set; }

        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
        public void EnableLights(bool lights) => ShouldShowLights = lights;
        /// <summary>
        /// The audio attributes are ignored in this stub.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
    }

    /// <summary>
    /// The notification shade. <see cref="Posted"/> holds what is shown, one entry per id; each
    /// post whose title or text differs from what that id showed prints "[notification] title: text".
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static List<PostedNotification> Posted { get; } = new();

        public static Dictionary<string, NotificationChannel> Channels { get; } = new();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // Here a channel with the same id is replaced whole, while Android keeps an existing
            // channel's sound, vibration and lights.
            lock (Channels) Channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification) => Post(id, notification);

        public void Cancel(int id) => Remove(id);

        internal static void Post(int id, Notification n)
        {
            bool changed;
            lock (Posted)
            {
                int i = Posted.FindIndex(p => p.Id == id);
                changed = i < 0 || Posted[i].Title != n.Title || Posted[i].Text != n.Text;
                var entry = new PostedNotification(id, n.Title, n.Text, n.Progress, n.ProgressMax, n);
                if (i < 0) Posted.Add(entry); else Posted[i] = entry;
            }
            if (changed)
                Console.Out.WriteLine($"[notification] {n.Title}: {n.Text}");
        }

        internal static void Remove(int id)
        {
            lock (Posted) Posted.RemoveAll(p => p.Id == id);
        }
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x04000000 }

    /// <summary>An intent to carry out later (a tapped notification): <see cref="Send"/> carries it out.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Android.Content.Context context;

        private PendingIntent(Android.Content.Context context, Android.Content.Intent intent)
        {
            this.context = context;
            Intent = intent;
        }

        public Android.Content.Intent Intent { get; }

        /// <summary>
        /// requestCode and flags are ignored, so each call builds a new PendingIntent; Android
        /// returns the existing one for a matching request code and intent.
        /// </summary>
        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags) =>
            new(context, intent) { broadcast = false };

        public static PendingIntent GetBroadcast(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags) =>
            new(context, intent) { broadcast = true };

        private bool broadcast;

        public void Send()
        {
            if (broadcast) context.SendBroadcast(Intent);
            else context.StartActivity(Intent);
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    /// <summary>Alarms: at the time given (milliseconds since 1970, UTC) the pending intent is sent.</summary>
    public sealed class AlarmManager : Java.Lang.Object
    {
        /// <summary>
        /// The alarm type is ignored, and the intent is sent from a task continuation when the
        /// delay ends; Android may defer set() alarms and delivers them through the system.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var delay = DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis) - DateTimeOffset.UtcNow;
            Task.Delay(delay > TimeSpan.Zero ? delay : TimeSpan.Zero).ContinueWith(_ => operation.Send());
        }
    }
}
