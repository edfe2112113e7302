// Stand-in for AndroidX (Xamarin.AndroidX.Core, Xamarin.AndroidX.AppCompat): notification builder, permissions, file provider, edit text.
namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityHigh = 1;
        public const int DefaultAll = -1;
        public const int VisibilityPublic = 1;

        public class Builder : Java.Lang.Object
        {
            private readonly Android.App.Notification n = new();

            public Builder(Android.Content.Context context, string channelId) { n.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Builder SetPriority(int priority) { n.Priority = priority; return this; }
            public Builder SetDefaults(int defaults) { n.Defaults = defaults; return this; }
            public Builder SetOngoing(bool ongoing) { n.Ongoing = ongoing; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) { n.OnlyAlertOnce = onlyAlertOnce; return this; }
            public Builder SetVisibility(int visibility) { n.Visibility = visibility; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { n.ContentIntent = intent; return this; }

            public Builder SetProgress(int max, int progress, bool indeterminate)
            {
                n.ProgressMax = max;
                n.Progress = progress;
                n.ProgressIndeterminate = indeterminate;
                return this;
            }

            /// <summary>A snapshot: later changes to the builder don't change notifications built before.</summary>
            public Android.App.Notification Build() => new()
            {
                ChannelId = n.ChannelId, Title = n.Title, Text = n.Text, SmallIcon = n.SmallIcon,
                Priority = n.Priority, Defaults = n.Defaults, Visibility = n.Visibility, Ongoing = n.Ongoing,
                AutoCancel = n.AutoCancel, OnlyAlertOnce = n.OnlyAlertOnce, ProgressMax = n.ProgressMax,
                Progress = n.Progress, ProgressIndeterminate = n.ProgressIndeterminate, ContentIntent = n.ContentIntent,
            };
        }
    }

    /// <summary>The same shade as <see cref="Android.App.NotificationManager"/>.</summary>
    public class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Android.App.NotificationManager manager = new();
        private NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Android.Content.Context context) => new();
        public void Notify(int id, Android.App.Notification notification) => manager.Notify(id, notification);
        public void Cancel(int id) => manager.Cancel(id);
    }

    /// <summary>
    /// RequestPermissions here shows nothing and never calls the activity's
    /// OnRequestPermissionsResult, unlike AndroidX, which delivers the grant results to that
    /// callback even when every permission was already granted.
    /// </summary>
    public static class ActivityCompat
    {
        /// <summary>The permissions are already granted (see ContextCompat), so there is nothing to ask.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) { }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Unlike AndroidX, which returns Denied for any permission the app has not been granted, this
    /// stub returns Granted for every permission name it is given.
    /// </summary>
    public static class ContextCompat
    {
        /// <summary>The person using the headless phone has granted every permission.</summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission) =>
            Android.Content.PM.Permission.Granted;
    }

    /// <summary>
    /// This stub reads no file-provider paths configuration and never rejects a file. AndroidX
    /// throws an IllegalArgumentException for a file outside the configured roots.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>A content URI for the file: content://AUTHORITY/root/ABSOLUTE-PATH.</summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/root" + file.CanonicalPath);
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>The platform text box behind an Entry: its input type and key listener.</summary>
    public class AppCompatEditText : Android.Views.View
    {
        public AppCompatEditText(Android.Content.Context context) : base(context) { }
        public Android.Text.InputTypes InputType { get; set; }
        public Android.Text.IKeyListener KeyListener { get; set; }
    }
}
