/*
 * Handles an exported broadcast that carries a file path. If the path resolves to an .apk inside
 * the app data directory, it launches the system installer for that file. A missing or empty path,
 * or a file outside that directory, is ignored without any message.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using Microsoft.Maui.Storage;
using System;
using IOFile = Java.IO.File;

namespace SOLDETRO.Platforms.Android
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { "com.soldetro.INSTALL_APK" })]
    public class InstallerReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // The path comes from the "apk_path" extra. The receiver is exported, so any app can
            // send this broadcast, and the location check below decides whether anything is
            // installed.
            string apkPath = intent.GetStringExtra("apk_path");
            if (!string.IsNullOrEmpty(apkPath))
            {
                var file = new IOFile(apkPath);
                if (!IsApkInAppData(file))
                    return;

                file.SetReadable(true);

                var installIntent = new Intent(Intent.ActionView);
                // NewTask is required to start an activity from a receiver's context, which is not
                // an activity.
                installIntent.SetFlags(ActivityFlags.NewTask);

                // Configurer l'URI et les flags
                global::Android.Net.Uri contentUri;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    // Utiliser FileProvider pour Android 7+
                    contentUri = FileProvider.GetUriForFile(context,
                        context.PackageName + ".fileprovider", file);

                    installIntent.SetDataAndType(contentUri, "application/vnd.android.package-archive");
                    // AddFlags keeps the NewTask flag set above and adds read permission so the
                    // installer can open the content URI.
                    installIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                }
                else
                {
                    contentUri = global::Android.Net.Uri.FromFile(file);
                    installIntent.SetDataAndType(contentUri, "application/vnd.android.package-archive");
                }

                context.StartActivity(installIntent);
            }
        }

        // Canonical paths resolve ".." segments and symbolic links before the comparison, so a
        // path such as <data dir>/../other.apk resolves outside the directory and fails.
        private static bool IsApkInAppData(IOFile file)
        {
            string baseDir = new IOFile(FileSystem.AppDataDirectory).CanonicalPath;
            // The trailing separator keeps a sibling directory that shares the prefix, such as
            // files2 next to files, from passing StartsWith.
            if (!baseDir.EndsWith(IOFile.Separator, StringComparison.Ordinal))
                baseDir += IOFile.Separator;
            string path = file.CanonicalPath;
            // The extension test ignores case, so Update.APK passes.
            return path.StartsWith(baseDir, StringComparison.Ordinal)
                && path.EndsWith(".apk", StringComparison.OrdinalIgnoreCase);
        }
    }
}
