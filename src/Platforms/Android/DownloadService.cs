/*
 * Runs a foreground data-sync service that downloads the app's APK into the app data directory
 * while showing a progress notification. When the download succeeds, it posts a separate
 * notification that opens the package installer when tapped. OnCreate creates the shared builder
 * and notificationManager fields before OnStartCommand's background task uses them. Progress,
 * completion and failure all rewrite one notification ID. When the task ends, whether it succeeded
 * or failed, the service leaves the foreground and stops itself.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.Maui.Storage;
using System;
using System.IO;
using System.Threading.Tasks;

namespace SOLDETRO.Platforms.Android
{
    [Service(Exported = false, ForegroundServiceType = global::Android.Content.PM.ForegroundService.TypeDataSync)]
    public class DownloadService : Service
    {
        /// <summary>
        /// Shared between InitNotification and the download task, which keeps re-posting this one
        /// builder so the progress notification changes in place.
        /// </summary>
        private NotificationCompat.Builder builder;
        private NotificationManager notificationManager;

        private const string CHANNEL_ID = "download_channel";
        /// <summary>
        /// ID of the foreground and progress notification. Progress, completion and failure updates
        /// all post under it.
        /// </summary>
        private const int NOTIFICATION_ID = 1;

        public override void OnCreate()
        {
            base.OnCreate();
            CreateNotificationChannel();
            InitNotification();
            // A foreground service has to call StartForeground soon after it starts, and this
            // first call needs the builder created just above. The second call uses the same ID
            // and replaces the shown notification with the one from CreateStartNotification. Later
            // progress posts through notificationManager replace it again.
            StartForeground(NOTIFICATION_ID, builder.Build());
            StartForeground(NOTIFICATION_ID, CreateStartNotification());
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // The file name is fixed, so every run downloads to the same path.
            string filePath = Path.Combine(FileSystem.AppDataDirectory, "soldetro.apk");

            // The download runs on the thread pool and is not awaited, so OnStartCommand returns
            // at once.
            Task.Run(async () =>
            {
                // This Progress is created inside Task.Run, where there is no synchronization
                // context, so its callback runs on pool threads.
                var progress = new Progress<DownloadProgress>(dp =>
                {
                    // Casting to double first avoids integer division: 2,500,000 read of
                    // 10,000,000 bytes gives 0.25 × 100 = 25.
                    var percent = (int)((double)dp.TotalRead / dp.TotalBytes * 100);
                    // SetOnlyAlertOnce on the builder stops these frequent re-posts from sounding
                    // or vibrating again.
                    builder.SetProgress(100, percent, false)
                          .SetContentText($"Téléchargé {percent}%");
                    notificationManager.Notify(NOTIFICATION_ID, builder.Build());
                });

                try
                {
                    await Tools.DownloadFileWithHttpWebRequest(Tools.AndroidURL, filePath, progress);

                    // SetProgress(0, 0, false) removes the bar, and clearing ongoing lets the user
                    // swipe the notification away.
                    builder.SetContentText("Téléchargement terminé")
                        .SetProgress(0, 0, false)
                        .SetOngoing(false);

                    await Task.Delay(500);
                    ShowDownloadCompleteNotification(filePath);
                }
                catch (Exception)
                {
                    // Any exception from the download ends up here and shows only as failure text
                    // on the same notification.
                    builder.SetContentText("Échec du téléchargement")
                        .SetProgress(0, 0, false)
                        .SetOngoing(false);
                }

                // Posted on both the success and the failure path, since neither branch re-posts
                // the builder itself.
                notificationManager.Notify(NOTIFICATION_ID, builder.Build());
                // StopForeground(true) leaves the foreground state and removes the notification
                // tied to it. StopSelf then ends the service.
                StopForeground(true);
                StopSelf();
            });

            // Sticky lets the system recreate the service after killing it and call OnStartCommand
            // again, possibly with a null intent. The intent is never read, so such a restart
            // begins the download again.
            return StartCommandResult.Sticky;
        }
        /// <summary>
        /// Returning null makes this a started-only service that clients cannot bind to.
        /// </summary>
        public override IBinder OnBind(Intent intent) => null;
        private void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (API 26). Older versions take the
            // builder's priority and defaults instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // InitNotification and CreateStartNotification register the same CHANNEL_ID again.
                // For an existing channel Android only updates properties such as name and
                // description, so the sound, vibration and lights set here take effect only if
                // this call creates the channel.
                var channel = new NotificationChannel(CHANNEL_ID, "Téléchargements en cours", NotificationImportance.High)
                {
                    Description = "Notification pour installation des mises à jour",
                    LockscreenVisibility = NotificationVisibility.Public
                };

                channel.EnableVibration(true);
                channel.EnableLights(true);
                channel.SetSound(global::Android.Net.Uri.Parse("content://settings/system/notification_sound"),
                    new global::Android.Media.AudioAttributes.Builder()
                        .SetUsage(global::Android.Media.AudioUsageKind.Notification)
                        .SetContentType(global::Android.Media.AudioContentType.Sonification)
                        .Build());

                var manager = (NotificationManager)GetSystemService(NotificationService);
                manager.CreateNotificationChannel(channel);
            }
        }

        /// <summary>
        /// Must run before StartForeground and before any progress update, because it creates the
        /// builder and notificationManager fields they use.
        /// </summary>
        private void InitNotification()
        {
            var context = global::Android.App.Application.Context;

            notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(CHANNEL_ID, "Téléchargements", NotificationImportance.Default)
                {
                    Description = "Canal pour les mises à jour"
                };
                notificationManager.CreateNotificationChannel(channel);
            }

            builder = new NotificationCompat.Builder(context, CHANNEL_ID)
                .SetContentTitle("Téléchargement en cours")
                .SetContentText("Préparation du téléchargement...")
                .SetSmallIcon(Resource.Drawable.bellnew)
                .SetPriority(NotificationCompat.PriorityHigh) // Priorité élevée
                .SetDefaults(NotificationCompat.DefaultAll) // Son et vibrations
                .SetOngoing(true) // Non dismissible par swipe
                .SetAutoCancel(false)
                .SetOnlyAlertOnce(true)
                .SetVisibility(NotificationCompat.VisibilityPublic)
                .SetProgress(100, 0, false);

            notificationManager.Notify(NOTIFICATION_ID, builder.Build());
        }

        /// <summary>
        /// Builds a second notification on the same channel. OnCreate shows it under
        /// NOTIFICATION_ID right after the first StartForeground call.
        /// </summary>
        private global::Android.App.Notification CreateStartNotification()
        {
            var context = global::Android.App.Application.Context;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(CHANNEL_ID, "Téléchargement", NotificationImportance.Default)
                {
                    Description = "Notification de mise à jour"
                };
                var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                manager.CreateNotificationChannel(channel);
            }

            return new NotificationCompat.Builder(context, CHANNEL_ID)
                .SetContentTitle("Mise à jour disponible")
                .SetContentText("Le téléchargement a commencé.")
                .SetSmallIcon(Resource.Drawable.bellnew)
                .SetOngoing(true)
                .SetOnlyAlertOnce(true)
                .Build();
        }

        /// <summary>
        /// Posts a tap-to-install notification whose intent hands the downloaded file to the
        /// package installer. The PendingIntent is created immutable, and Android 12 and later
        /// require its mutability to be stated.
        /// </summary>
        private void ShowDownloadCompleteNotification(string filePath)
        {
            var context = global::Android.App.Application.Context;

            // Créer l'Intent pour l'installation
            var file = new Java.IO.File(filePath);
            file.SetReadable(true);

            var intent = new Intent(Intent.ActionView);

            // Configurer l'URI et les flags
            global::Android.Net.Uri contentUri;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                // Utiliser FileProvider pour Android 7+
                contentUri = FileProvider.GetUriForFile(context,
                    context.PackageName + ".fileprovider", file);

                // This MIME type is what routes the intent to the package installer.
                intent.SetDataAndType(contentUri, "application/vnd.android.package-archive");
                // The read grant lets the installer open the content URI. NewTask is needed
                // because an activity started from a PendingIntent runs outside any existing task.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
            }
            else
            {
                contentUri = global::Android.Net.Uri.FromFile(file);
                intent.SetDataAndType(contentUri, "application/vnd.android.package-archive");
                intent.SetFlags(ActivityFlags.NewTask);
            }

            // Créer PendingIntent
            var pendingIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.Immutable);

            // Notification
            var builder = new NotificationCompat.Builder(context, CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.bellnew)
                .SetContentTitle("Mise à jour disponible")
                .SetContentText("Touchez pour installer la mise à jour")
                .SetPriority(NotificationCompat.PriorityHigh)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .SetDefaults(NotificationCompat.DefaultAll);

            var notification = builder.Build();
            // Different from NOTIFICATION_ID, so the final status post and StopForeground on ID 1
            // leave this install prompt in place.
            var notificationId = 1001;

            NotificationManagerCompat.From(context).Notify(notificationId, notification);
        }
    }
}
