/*
 * Receives the system broadcast sent once the device finishes booting. It is declared through the
 * attributes with an intent filter for that action and is not exported to other apps.
 */
using Android.Content;
using Android.Gms.Common;

namespace SOLDETRO.Platforms.Android
{
    [global::Android.Content.BroadcastReceiver(Enabled = true, Label = "Reboot complete receiver", Exported = false)]
    [global::Android.App.IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class BootReceiver : global::Android.Content.BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Only an intent whose action is boot-completed enters this branch. Any other action
            // is passed over.
            if (intent.Action == "android.intent.action.BOOT_COMPLETED")
            {

            }
        }
    }
}
