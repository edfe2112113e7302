/*
 * Local notifications on Android: shown at once, or at a later time through an alarm that
 * AlarmHandler receives. A tapped notification opens MainActivity with its page.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;

namespace SOLDETRO.Platforms.Android
{
    public class AndroidNotificationManager : INotificationManager
    {
        /// <summary>
        /// Initialize creates this channel, and every notification that Show builds is posted on
        /// it.
        /// </summary>
        const string channelId = "default";
        static Context context => global::Android.App.Application.Context;

        /// <summary>
        /// Initialize sets this to the most recent manager that ran it, which gives static access
        /// to that manager.
        /// </summary>
        public static AndroidNotificationManager Instance { get; private set; }
        public event EventHandler NotificationReceived;

        public AndroidNotificationManager() => Initialize();

        public void Initialize()
        {
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(new NotificationChannel(channelId, "Notifications", NotificationImportance.Default));
            Instance = this;
        }

        /// <summary>
        /// When notifyTime is null, the notification is shown at once. Otherwise an alarm
        /// broadcasts the same extras to AlarmHandler at that time, and the notification appears
        /// only after AlarmHandler handles the broadcast.
        /// </summary>
        public void SendNotification(int id, string title, string message, PageId page, string ExtraInfo, DateTime? notifyTime = null)
        {
            if (notifyTime == null)
            {
                Show(id, title, message, page, ExtraInfo);
                return;
            }
            var intent = Extras(new Intent(context, typeof(AlarmHandler)), id, title, message, page, ExtraInfo);
            // The notification id is used as the request code, so alarms with different ids are
            // kept as separate pending intents.
            var alarm = PendingIntent.GetBroadcast(context, id, intent, PendingIntentFlags.Immutable);
            var alarms = (AlarmManager)context.GetSystemService(Context.AlarmService);
            // new DateTimeOffset reads a Local or Unspecified time as local time and a Utc time as
            // UTC. The result is then turned into epoch milliseconds, which is the wall clock that
            // RtcWakeup alarms use. Such an alarm also wakes the device.
            alarms.Set(AlarmType.RtcWakeup, new DateTimeOffset(notifyTime.Value).ToUnixTimeMilliseconds(), alarm);
        }

        /// <summary>
        /// The event is raised with a null sender, so handlers read everything they need from the
        /// NotificationEventArgs.
        /// </summary>
        public void ReceiveNotification(int id, string title, string message, PageId page, string ExtraInfo) =>
            NotificationReceived?.Invoke(null, new NotificationEventArgs { Id = id, Title = title, Message = message, Page = page, ExtraInfo = ExtraInfo });

        /// <summary>
        /// Removes the notification that has been posted under this id.
        /// </summary>
        public void DeleteNotification(int id) => NotificationManagerCompat.From(context).Cancel(id);

        public void Show(int id, string title, string message, PageId page, string extra)
        {
            // Tapping the notification starts MainActivity with these extras. SetAutoCancel then
            // removes the notification once it is tapped.
            var intent = Extras(new Intent(context, typeof(MainActivity)), id, title, message, page, extra);
            var notification = new NotificationCompat.Builder(context, channelId)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Resource.Drawable.bellnew)
                .SetContentIntent(PendingIntent.GetActivity(context, id, intent, PendingIntentFlags.Immutable))
                .SetAutoCancel(true)
                .Build();
            NotificationManagerCompat.From(context).Notify(id, notification);
        }

        /// <summary>
        /// Whoever receives these intents must read these exact keys. The page is stored as its
        /// integer value, not as the enum.
        /// </summary>
        static Intent Extras(Intent intent, int id, string title, string message, PageId page, string extra) =>
            intent.PutExtra("id", id).PutExtra("title", title).PutExtra("message", message).PutExtra("page", (int)page).PutExtra("extra", extra);
    }
}
