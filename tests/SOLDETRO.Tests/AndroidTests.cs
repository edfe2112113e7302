/*
 * Exercises the Android parts of the app on the headless phone: the update offered at sign-in,
 * with its download, completion notification and install intent, the receiver that installs an APK
 * on broadcast, and the alarm receiver's notification. The tests share static lists of posted
 * notifications and started activities, so a test clears the lists it inspects before it acts. The
 * download finishes off the test thread, so WaitForNotification polls for it instead of reading
 * the list once.
 */
using Android.App;
using Android.Content;
using SOLDETRO.Platforms.Android;

namespace SOLDETRO.Tests;

public class AndroidTests
{
    /// <summary>
    /// Polls the posted notifications up to 100 times, 100 ms apart (about 10 s in all), and
    /// returns the first one the predicate accepts, otherwise it throws TimeoutException. The
    /// list's lock is held only while searching and is released during each sleep.
    /// </summary>
    static PostedNotification WaitForNotification(Func<PostedNotification, bool> which)
    {
        for (int i = 0; i < 100; i++)
        {
            lock (NotificationManager.Posted)
                if (NotificationManager.Posted.FirstOrDefault(which) is PostedNotification found)
                    return found;
            Thread.Sleep(100);
        }
        throw new TimeoutException("no such notification");
    }

    [Fact]
    public void AcceptedUpdateDownloadsTheApkThenOffersToInstallIt()
    {
        // Clearing both lists keeps notifications and activities from earlier tests from matching,
        // and it is what lets Single() at the end find just the install activity.
        lock (NotificationManager.Posted) NotificationManager.Posted.Clear();
        Android.App.Application.StartedActivities.Clear();
        // Raising versionEtu in the server data above the app's own version makes sign-in offer
        // the update, and the recorded alerts show it was accepted.
        using var device = Phone.SignIn("etudiant", "etu2026", out _, data => data["versions"]["versionEtu"] = "1.1.0");
        Assert.Contains("[alert] Mise à jour disponible: Une nouvelle version de l'application est disponible. -> Mettre à jour", device.Dialogs);
        Assert.Contains("[alert] Téléchargement: Le téléchargement de la mise à jour va démarrer dans la barre de notification. -> OK", device.Dialogs);
        // This notification text only appears once the download has completed, so waiting for it
        // also waits for the file to be written.
        var done = WaitForNotification(n => n.Text == "Touchez pour installer la mise à jour");
        string apk = Path.Combine(FileSystem.AppDataDirectory, "soldetro.apk");
        // The downloaded file must equal, byte for text, the APK the server serves from its files
        // folder.
        Assert.Equal(System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "files", "soldetro.apk")), System.IO.File.ReadAllText(apk));
        // Sending the notification's ContentIntent must start exactly one activity, typed as an
        // Android package archive.
        done.Notification.ContentIntent.Send();
        Assert.Equal("application/vnd.android.package-archive", Android.App.Application.StartedActivities.Single().Type);
    }

    [Fact]
    public void FailedUpdateDownloadOffersNoInstall()
    {
        lock (NotificationManager.Posted) NotificationManager.Posted.Clear();
        string apk = Path.Combine(AppContext.BaseDirectory, "files", "soldetro.apk");
        System.IO.File.Move(apk, apk + ".away"); // the server has no APK to send
        // The finally block moves the APK back even when an assertion fails, so later tests still
        // have a file to download.
        try
        {
            using var device = Phone.SignIn("etudiant", "etu2026", out _, data => data["versions"]["versionEtu"] = "1.1.0");
            Assert.Contains("[alert] Téléchargement: Le téléchargement de la mise à jour va démarrer dans la barre de notification. -> OK", device.Dialogs);
            // Waits up to about 10 s for DownloadService to leave the running services. The
            // assertions then check that it stopped and that no install notification was posted.
            for (int i = 0; i < 100 && Android.App.Application.RunningServices.Any(s => s is DownloadService); i++)
                Thread.Sleep(100);
            Assert.DoesNotContain(Android.App.Application.RunningServices, s => s is DownloadService);
            lock (NotificationManager.Posted)
                Assert.DoesNotContain(NotificationManager.Posted, n => n.Text == "Touchez pour installer la mise à jour");
        }
        finally { System.IO.File.Move(apk + ".away", apk); }
    }

    [Fact]
    public void DeclinedUpdateDownloadsNothing()
    {
        using var device = Phone.Start(out _, data => data["versions"]["versionEtu"] = "1.1.0");
        device.Type("UserNameEntry", "etudiant");
        device.Type("PasswordEntry", "etu2026");
        // The answer is set before the tap that raises the dialog, and it shows up as Annuler on
        // the update alert.
        device.Answer("no");
        Assert.Contains("[alert] Mise à jour disponible: Une nouvelle version de l'application est disponible. -> Annuler", device.Tap("btn_login"));
        Assert.False(System.IO.File.Exists(Path.Combine(FileSystem.AppDataDirectory, "soldetro.apk")));
    }

    [Fact]
    public void InstallerReceiverInstallsOnlyAnApkOfTheAppsFolder()
    {
        using var device = Phone.Start(out _);
        var context = Android.App.Application.Context;
        // One APK is written inside the app's data folder and one outside it, in the device home.
        // Only the inside path may lead to an install.
        string inside = Path.Combine(FileSystem.AppDataDirectory, "soldetro.apk"), outside = Path.Combine(device.Home, "other.apk");
        System.IO.File.WriteAllText(inside, "apk");
        System.IO.File.WriteAllText(outside, "apk");
        Android.App.Application.StartedActivities.Clear();
        // A broadcast naming the outside file must start nothing. The inside file must start
        // exactly one ActionView activity.
        context.SendBroadcast(new Intent("com.soldetro.INSTALL_APK").PutExtra("apk_path", outside));
        Assert.Empty(Android.App.Application.StartedActivities);
        context.SendBroadcast(new Intent("com.soldetro.INSTALL_APK").PutExtra("apk_path", inside));
        var install = Assert.Single(Android.App.Application.StartedActivities);
        Assert.Equal(Intent.ActionView, install.Action);
    }

    [Fact]
    public void AlarmShowsItsNotification()
    {
        using var device = Phone.Start(out _);
        var context = Android.App.Application.Context;
        // The notification is expected to carry the intent's id (42) as its own id, together with
        // the given title and message. Tapping it must start an activity whose last intent keeps
        // the page extra.
        context.SendBroadcast(new Intent(context, typeof(AlarmHandler)).PutExtra("id", 42).PutExtra("title", "Rappel")
            .PutExtra("message", "Examen demain à 9h").PutExtra("page", (int)PageId.Calendrier_Exam));
        var shown = WaitForNotification(n => n.Id == 42);
        Assert.Equal(("Rappel", "Examen demain à 9h"), (shown.Title, shown.Text));
        shown.Notification.ContentIntent.Send();
        Assert.Equal((int)PageId.Calendrier_Exam, Android.App.Application.StartedActivities.Last().GetIntExtra("page", -1));
    }
}
