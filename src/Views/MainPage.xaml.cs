/*
 * Shows the logged-in user's menu, marks menu entries with counts of new notifications, sends taps
 * either to Shell navigation or to logout, and offers an app update. The constructor takes the
 * menu list from Tools.CurrentUser, registers the OneSignal push subscription id, starts the
 * notification count fetch and hands the list to ItemsViewModel. Opening a section stores the time
 * it was viewed in preferences and resets its badge through Tools. The update path goes from
 * CheckUpdatesAsync to an Android download service. StartDownload, DownloadFileAsync and
 * LaunchInstaller provide a download with a progress popup and then open the package installer.
 */
using System.ComponentModel;
using System.Timers;
using SOLDETRO.Helpers;
using SOLDETRO.Models;
using SOLDETRO.ViewModels;
using OneSignalSDK.DotNet;
namespace SOLDETRO.Views;

[DesignTimeVisible(false)]
public partial class MainPage : ContentPage
{
    /// <summary>
    /// Bound as the page's BindingContext in the constructor. Every later step that sets
    /// IsRefreshing or reads Items relies on that assignment having been reached.
    /// </summary>
    ItemsViewModel viewModel;
    private INotificationManager notificationManager;
    /// <summary>
    /// Makes the update check run only on the first OnAppearing of this page instance, even though
    /// OnAppearing fires every time the page comes back into view.
    /// </summary>
    private bool hasStartedDownload;
    private ProgressBar downloadProgressBar;
    private Label progressLabel;
    /// <summary>
    /// Handed to DownloadPopup so that cancelling in the popup ends the download started with its
    /// token.
    /// </summary>
    public CancellationTokenSource _cts;
    /// <summary>
    /// The same list instance is stored in Tools.UserMenuItems and mutated in place by UpdateMenus,
    /// so badge changes show up through both references.
    /// </summary>
    List<MasterPageItem> UserMenu = new();

    public MainPage()
    {
      InitializeComponent();
      
      // Any exception during setup is swallowed, and the page keeps whatever was assigned before
      // the failing step.
      try
      {
           lversion.Text = "v" + VersionTracking.CurrentVersion;
            Tools.UserMenuItems = null;
            UserMenu = Tools.CurrentUser.Menus;
            // demandeFCMToken and CheckNotifs are async void: each runs up to its first await and
            // then returns. Errors they raise later are not seen by the surrounding catch.
            demandeFCMToken();
            CheckNotifs();
            // This runs before the notification counts arrive. When they do arrive, UpdateMenus
            // edits this same list, so the menu items already handed to the view model carry the
            // badges.
            Tools.UserMenuItems = UserMenu;
          BindingContext = viewModel = new ItemsViewModel();
          viewModel.SetItems(UserMenu);
          viewModel.IsRefreshing = true;
            Title = PreferenceHelper.Get("fullname", "");
      }
       catch (Exception)
       {
       }
    }
    /// <summary>
    /// Asks for notification permission through OneSignal and then through MAUI's PostNotifications
    /// permission. Only when that permission is granted does it send the current push subscription
    /// id to Tools.SendFCMToken, and it also subscribes to later id changes so new ids are sent as
    /// well. Empty or null ids are never sent.
    /// </summary>
    private async void demandeFCMToken()
    {
        await OneSignal.Notifications.RequestPermissionAsync(true);
        PermissionStatus status = await Permissions.RequestAsync<Permissions.PostNotifications>();
        if (status == PermissionStatus.Granted)
        {
            string fcmToken = OneSignal.User.PushSubscription.Id;
            if (!string.IsNullOrEmpty(fcmToken))
            {
                await Tools.SendFCMToken(fcmToken);
            }
            // Each call adds another handler. It is called once per page construction.
            OneSignal.User.PushSubscription.Changed+= async delegate(object? sender, OneSignalSDK.DotNet.Core.User.Subscriptions.PushSubscriptionChangedEventArgs e)
                {
                    string fcmToken = e.State.Current.Id;
                    if (!string.IsNullOrEmpty(fcmToken))
                    {
                        await Tools.SendFCMToken(fcmToken);
                    }
                };
        }
    }
    
    /// <summary>
    /// For each category whose count is above zero, finds the first menu item with the matching
    /// PageId and sets its Notif badge text to that count. A count of 0 leaves the existing badge
    /// unchanged. For example, ntfs.News = 3 with the news item at index 2 sets lst[2].Notif to
    /// "3". The returned list is the same instance that was passed in.
    /// </summary>
    private List<MasterPageItem> UpdateMenus(TypeUser u, List<MasterPageItem> lst, Notif_nbre ntfs)
        {
            int i = -1;
            //news
            if (ntfs.News > 0)
            {
                i = lst.FindIndex(x => x.PageId == PageId.News_Notifs);
                if (i >= 0)
                {
                    // Copying the item out, changing it and writing it back keeps the change in
                    // the list even if MasterPageItem is a value type.
                    var m=lst[i];
                    m.Notif = ntfs.News.ToString();
                    lst[i] = m;
                }
            }
            //absences
            if (ntfs.Absences > 0)
            {
                // Absences and notes use a different page for each user type. A user who is
                // neither Enseignant nor Etudiant matches nothing, so i stays -1 and the badge is
                // skipped.
                i = lst.FindIndex(x => (u== TypeUser.Enseignant && x.PageId == PageId.Absences_Ens) || (u == TypeUser.Etudiant && x.PageId == PageId.Absences_Etu) );
                if (i >= 0)
                {
                    var m = lst[i];
                    m.Notif = ntfs.Absences.ToString();
                    lst[i] = m;
                }
            }
            //Exams
            if (ntfs.Exams > 0)
            {
                i = lst.FindIndex(x => x.PageId == PageId.Calendrier_Exam);
                if (i >= 0)
                {
                    var m = lst[i];
                    m.Notif = ntfs.Exams.ToString();
                    lst[i] = m;
                }
            }
            //notes
            if (ntfs.Notes > 0)
            {
                i = lst.FindIndex(x => (u == TypeUser.Enseignant && x.PageId == PageId.Notes_Ens) || (u == TypeUser.Etudiant && x.PageId == PageId.Notes_Etu));
                if (i >= 0)
                {
                    var m = lst[i];
                    m.Notif = ntfs.Notes.ToString();
                    lst[i] = m;
                }
            }
            //demandes
            if (ntfs.Demandes > 0)
            {
                i = lst.FindIndex(x => x.PageId == PageId.Demandes);
                if (i >= 0)
                {
                    var m = lst[i];
                    m.Notif = ntfs.Demandes.ToString();
                    lst[i] = m;
                }
            }
            
            return lst;
        }

        // Timer elapsed event handler
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Notification counts are fetched only when there is internet access and the current
            // user is logged in.
            if (Connectivity.NetworkAccess==NetworkAccess.Internet)
            {
                if (Tools.CurrentUser.isLoggedin)
                {
                    CheckNotifs();
                }
            }
        }

        //CheckNotifs
        private async void CheckNotifs()
        {
            // The user id defaults to "0" when none is stored. Each date defaults to DateTime.Now
            // when its key has never been stored.
            var result = await Tools.getNotifs(PreferenceHelper.Get("id", "0"), PreferenceHelper.Get("datelastpost", DateTime.Now), PreferenceHelper.Get("datelastdemandesview", DateTime.Now), PreferenceHelper.Get("datelastabsview", DateTime.Now));
            var notifs = Tools.GetNewNotifsNbre(result.nbres);
            // Menus are changed only when at least one category has new items.
            if (notifs.All > 0)
            {
                Tools.UserMenuItems = UpdateMenus(Tools.CurrentUser.Type, UserMenu, notifs);
                viewModel.IsRefreshing = true;
            }
        }

    /// <summary>
    /// Shows the activity indicator, waits 1.5 s and reads the tapped MasterPageItem from the
    /// sender's binding context. A NavigatePage item clears its section's badge and then navigates.
    /// Every other ActionType is handled as a logout prompt.
    /// </summary>
    private async void OnItemSelected(object sender, EventArgs e)
    {
            Tools.EnableActivityIndicator(activity, true);
            await Task.Delay(1500);
            var context =(MasterPageItem)((Element)sender).BindingContext;
            switch (context.ActionType)
            {
                case MasterPageItemType.NavigatePage:
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        var page = context.TargetType;
                        UpdateMenusNotifs(Tools.CurrentUser.Type, context.PageId);
                        // The Shell route is the target type's class name, so Shell must know a
                        // route with exactly that name.
                        await Shell.Current.GoToAsync($"{page.Name}");
                    }
                    else
                    {
                        // Without internet, nothing is navigated and the badge is left unchanged.
                        await DisplayAlert("Echec Connexion!", "Veuillez Vérifier votre connexion! ", "OK");
                    }
                    break;
                default:
                    bool action = await this.DisplayAlert("Logout", "Voulez-vous quitter votre compte?", "Yes", "No");
                    if (action)
                    {
                        try
                        {
                            Tools.ClearInfos();
                            // Replaces the whole main page with a new LoginPage, so this Shell and
                            // its pages are dropped.
                            Application.Current.MainPage = new LoginPage(loginType.Login);
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Erreur!", ex.Message, "OK");
                        }
                    }
                   
                    break;
            }
            Tools.EnableActivityIndicator(activity, false);
      }
        /// <summary>
        /// Stores the current time under the section's last-view preference key and asks
        /// Tools.UpdateMasterPage to set that section's badge to 0. For absences, the page id that
        /// was passed in is forwarded as is, so the teacher and student variants share one key.
        /// Page ids not listed here change nothing.
        /// </summary>
        private void UpdateMenusNotifs(TypeUser u, PageId page)
        {
            switch (page)
            {
                case PageId.News_Notifs:
                    PreferenceHelper.Set("datelastnewsview",DateTime.Now);
                    Tools.UpdateMasterPage(PageId.News_Notifs, u, 0);
                    viewModel.IsRefreshing = true;
                    break;
                case PageId.Absences_Ens:
                case PageId.Absences_Etu:
                        PreferenceHelper.Set("datelastabsview", DateTime.Now);
                        Tools.UpdateMasterPage(page, u, 0);
                        viewModel.IsRefreshing = true;
                        break;
                case PageId.Notes_Ens:
                        PreferenceHelper.Set("datelastnotesview", DateTime.Now);
                        Tools.UpdateMasterPage(PageId.Notes_Ens, u, 0);
                        viewModel.IsRefreshing = true;
                        break;
                case PageId.Notes_Etu:
                        PreferenceHelper.Set("datelastnotesview", DateTime.Now);
                        Tools.UpdateMasterPage(PageId.Notes_Etu, u, 0);
                        viewModel.IsRefreshing = true;
                        break;
                case PageId.Calendrier_Exam:
                        PreferenceHelper.Set(Params.datelastexamview, DateTime.Now);
                        Tools.UpdateMasterPage(PageId.Calendrier_Exam, u, 0);
                        viewModel.IsRefreshing = true;
                        break;
                case PageId.Demandes:
                        PreferenceHelper.Set("datelastdemandesview", DateTime.Now);
                        Tools.UpdateMasterPage(PageId.Demandes, u, 0);
                        viewModel.IsRefreshing = true;
                        break;
            }
        }
        /// <summary>
        /// Marks the view model busy while it has no items, runs the update check on the first
        /// appearance and logs a screen view. Exceptions are swallowed.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel.Items.Count == 0)
                viewModel.IsBusy = true;
            try
            {
                if (!hasStartedDownload)
                {
                    // The flag is set before the await, so an appearance that happens while the
                    // update dialog is open does not start a second check.
                    hasStartedDownload = true;
                    await CheckUpdatesAsync();
                }
                Tools.Analytics.LogScreenView("Page d'acceuil", nameof(MainPage));
            }
            catch (Exception)
            {
                return;
            }
        }
        private async Task CheckUpdatesAsync()
    {
        // A true result leads to the update prompt. When the user accepts, a second dialog
        // announces the download and then the download service is started.
        var response = await Tools.CheckLastVersionAsync();
        if (response)
        {
            bool update = await DisplayAlert(
                "Mise à jour disponible",
                $"Une nouvelle version de l'application est disponible.",
                "Mettre à jour",
                "Annuler");

            if (update)
            {
                    await DisplayAlert(
                        "Téléchargement",
                        $"Le téléchargement de la mise à jour va démarrer dans la barre de notification.",
                        "OK");
                    StartDownloadService();
            }
        }
    }

        /// <summary>
        /// The runtime request is needed only on Android 13 (API 33, Tiramisu) and later. Request
        /// code 1001 identifies this request in the activity's permission result.
        /// </summary>
        private void CheckNotificationPermission()
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu)
            {
                var permission = Android.Manifest.Permission.PostNotifications;
                var activity = MainActivity.Instance;

                if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, permission) != Android.Content.PM.Permission.Granted)
                {
                    AndroidX.Core.App.ActivityCompat.RequestPermissions(activity, new[] { permission }, 1001);
                }
            }
        }
        /// <summary>
        /// Exposes the APK through a FileProvider and opens it with an ACTION_VIEW intent of the
        /// package-archive type. The authority is the package name plus ".fileprovider", so it must
        /// match a provider declared for the app.
        /// </summary>
        private void LaunchInstaller(string filePath)
        {
            try
            {
                var context = Android.App.Application.Context;
                var file = new Java.IO.File(filePath);
                file.SetReadable(true);

                var apkUri = AndroidX.Core.Content.FileProvider.GetUriForFile(
                    context,
                    context.PackageName + ".fileprovider",
                    file);

                var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
                intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
                // NewTask is needed because the activity is started from the application context.
                // GrantReadUriPermission lets the installer read the content URI.
                intent.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.GrantReadUriPermission);

                context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // The alert is not awaited, so this method returns right after showing it.
                _ = Application.Current.MainPage.DisplayAlert("Erreur", ex.Message, "OK");
            }
        }
        /// <summary>
        /// From Android 8 (API 26, O) the service is started with StartForegroundService; older
        /// versions use StartService.
        /// </summary>
        public static void StartDownloadService()
        {
            var context = Android.App.Application.Context;
            var intent = new Android.Content.Intent(context, typeof(SOLDETRO.Platforms.Android.DownloadService));

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                context.StartForegroundService(intent);
                return;
            }
            context.StartService(intent);
        }

        /// <summary>
        /// Pushes a modal DownloadPopup that shares the cancellation source and downloads the APK
        /// to "soldetro.apk" in the app data directory. Progress reports go to the popup. It then
        /// removes the popup and launches the installer. The screen is kept on during the download
        /// and turned back off on each exit path.
        /// </summary>
        private async void StartDownload()
        {
            _cts = new CancellationTokenSource();
            var popup = new DownloadPopup();
            _cts = new CancellationTokenSource();
            popup.CancellationSource = _cts;
            await Application.Current.MainPage.Navigation.PushModalAsync(popup);

            string filePath = Path.Combine(FileSystem.AppDataDirectory, "soldetro.apk");

            // Progress<T> captures the synchronization context at construction, so
            // popup.UpdateProgress runs on the thread that created it.
            var progress = new Progress<DownloadProgress>(p =>
            {
                popup.UpdateProgress(p);
            });

            try
            {
                DeviceDisplay.KeepScreenOn = true;
                await Tools.DownloadFileWithHttpWebRequest(Tools.AndroidURL,filePath,progress,_cts.Token);
                // Gives the popup 500 ms on screen before it is removed.
                await Task.Delay(500);
                await Application.Current.MainPage.Navigation.PopModalAsync();
                LaunchInstaller(filePath);
                DeviceDisplay.KeepScreenOn = false;
            }
            catch (OperationCanceledException)
            {
                DeviceDisplay.KeepScreenOn = false;
                await Application.Current.MainPage.Navigation.PopModalAsync();
                await Application.Current.MainPage.DisplayAlert("Annulé", "Le téléchargement a été annulé.", "OK");
            }
            catch (Exception ex)
            {
                DeviceDisplay.KeepScreenOn = false;
                await Application.Current.MainPage.Navigation.PopModalAsync();
                await Application.Current.MainPage.DisplayAlert("Erreur", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Streams the response with ResponseHeadersRead so the body is not buffered first, and
        /// copies it to the file in 16 KB chunks. Progress is reported only when Content-Length is
        /// known and positive. For example, with a length of 1,000,000, the third chunk reports
        /// TotalRead 49152 out of 1,000,000.
        /// </summary>
        public async Task DownloadFileAsync(string url, string destinationFilePath, IProgress<DownloadProgress> progress = null)
        {
            int retryCount = 0;

            while (true)
            {
                try
                {
                    using (var httpClient = new HttpClient())
                    using (var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // A non-success status throws HttpRequestException, which is rethrown and
                        // not retried.
                        response.EnsureSuccessStatusCode();

                        var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                        var canReportProgress = totalBytes > 0;

                        using (var stream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = System.IO.File.Create(destinationFilePath))
                        {
                            var buffer = new byte[16384]; // 16 KB
                            long totalRead = 0;
                            int read;

                            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, read);
                                totalRead += read;

                                if (canReportProgress)
                                {
                                    progress?.Report(new DownloadProgress
                                    {
                                        TotalRead = totalRead,
                                        TotalBytes = totalBytes
                                    });
                                }
                            }

                            await fileStream.FlushAsync();
                        }
                    }

                    break; // Exit loop if download succeeded
                }
                catch (ObjectDisposedException) when (retryCount < 3)
                {
                    retryCount++;
                    await Task.Delay(1000); // Wait 1 sec and retry
                }
                catch (Exception)
                {
                    // The bare throw keeps the original stack trace for the caller.
                    throw;
                }
            }
        }


    }
