/*
 * Turns a broadcast intent into a local notification. The id, title, message, page and extra
 * values are read from the intent's extras and passed to AndroidNotificationManager.Show.
 */
using Android.App;
using Android.Content;
using SOLDETRO.Views;

namespace SOLDETRO.Platforms.Android
{

    [global::Android.App.Service(Exported = false)]
    [BroadcastReceiver(Enabled = true, Exported = false, Label = "Local Notifications Broadcast Receiver")]
    public class AlarmHandler : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Intents without extras are ignored. With extras, a missing "id" or "page" falls back
            // to 0.
            if (intent?.Extras != null)
            {
                int id = intent.GetIntExtra("id", 0);
                string title = intent.GetStringExtra("title");
                string message = intent.GetStringExtra("message");
                // The integer extra is cast straight to PageId, so 0 maps to whatever PageId
                // member has value 0.
                PageId page = (PageId)intent.GetIntExtra("page", 0);
                string extra = intent.GetStringExtra("extra");

                // The shared Instance is used when one exists. Otherwise a new manager is built
                // just for this notification.
                var manager = AndroidNotificationManager.Instance ?? new AndroidNotificationManager();
                manager.Show(id, title, message, page, extra);
            }
        }
    }
}
