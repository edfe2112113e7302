/*
 * Drives a login screen that switches between a sign-in grid and a password-reset grid, both
 * declared in the page markup. The constructor picks the starting grid. OnAppearing logs analytics
 * and prefills the credentials. Connect_clicked checks connectivity and calls Tools.CheckLogin; a
 * successful login either switches to the reset grid or runs chargerProfil. chargerProfil fills
 * the profile for the user type, publishes the user through Tools.CurrentUser, loads configs,
 * persists identity data and replaces the main page with AppShell. Tools.CurrentUser and which
 * grid is visible are the state these methods share.
 */
using Android.OS;
using SOLDETRO.Helpers;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;

namespace SOLDETRO.Views;

public partial class LoginPage : ContentPage
{
    /// <summary>
    /// Starts true so the password is masked; UpdateEyeIcon keeps the entry and the eye icon
    /// consistent with this flag.
    /// </summary>
    private bool isPasswordHidden = true;
    public LoginPage(loginType log)
	{
		InitializeComponent();
        // Only loginType.ChangePwd opens on the reset grid; every other value shows the sign-in
        // grid.
        if (log == loginType.ChangePwd)
        {
            logingrid.IsVisible = false;
            changegrid.IsVisible = true;
        }
        else
        {
            logingrid.IsVisible = true;
            changegrid.IsVisible = false;
        }
        lversion.Text = $"v{VersionTracking.CurrentVersion}";

    }

    protected override async void OnAppearing()
    {

        base.OnAppearing();
        UpdateEyeIcon();
        // Takes the first ABI the device reports, or "unknown" when the list is null or empty.
        var abi = Build.SupportedAbis?.FirstOrDefault() ?? "unknown";
        Tools.Analytics.LogArchCPU(abi);
        Tools.Analytics.LogScreenView("Login", null);
        // Not awaited, so prefilling the entries finishes asynchronously after OnAppearing
        // returns.
        showAuth();

    }

    private async void showAuth()
    {
        UserNameEntry.Text = await SecureStorageHelper.GetAsync("username");
        PasswordEntry.Text = await SecureStorageHelper.GetAsync("password");

        // Clears the cached menu items whenever the login page appears.
        Tools.UserMenuItems = null;
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            // The alert is discarded rather than awaited, so prefilling continues while it is
            // shown.
            _ = DisplayAlert("Erreur de connexion!", "Network is Not Available", "Ok");
        }

        // Values from an active session override the ones just read from secure storage.
        if (Tools.CurrentUser.isLoggedin)
        {
            UserNameEntry.Text = Tools.CurrentUser.Username;
            PasswordEntry.Text = Tools.CurrentUser.Password;
        }
    }

    async void Connect_clicked(object sender, EventArgs e)
    {
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            Tools.EnableActivityIndicator(activity, true);

            await Task.Delay(1000);

            try
            {
                // Any exception from this call or from chargerProfil below lands in the catch and
                // is reported as a network error.
                UserInfos user = await Tools.CheckLogin(UserNameEntry.Text, PasswordEntry.Text);
                if (user.isConnected)
                {
                    Tools.CurrentUser = user;

                    // When a password change is required, the server message is shown and the
                    // reset grid opens; the profile is not loaded, although Tools.CurrentUser is
                    // already set.
                    if(user.pwdChange)
                    {
                        await DisplayAlert(user.message.title, user.message.message, "Ok");
                        logingrid.IsVisible = false;
                        changegrid.IsVisible = true;
                    }
                    else
                        await chargerProfil(user);
                    Tools.EnableActivityIndicator(activity, false);

                }
                else
                {
                    Tools.EnableActivityIndicator(activity, false);
                    await DisplayAlert(user.message.title, user.message.message, "Ok");
                }

            }
            catch (Exception error)
            {
                Tools.EnableActivityIndicator(activity, false);
                await DisplayAlert("Erreur de connexion!", "Network is Not Available", "Ok");

            }
        }
        else
        {
            await DisplayAlert("Echec de Connexion!","Veuillez Vérifier votre connexion!","OK");
            Tools.EnableActivityIndicator(activity, false);
        }
    }

    async Task chargerProfil(UserInfos newuser)
    {
        // Each handled type fetches its profile on a worker thread, then derives GMail and UId
        // from it; any other type skips straight to publishing the user.
        switch (newuser.Type)
        {
            case TypeUser.Enseignant: 
                newuser.Profile_Ens= await Task<Profile_Enseignant>.Run(() => { return newuser.Profile_Ens = Tools.GetProfileEns_mini(newuser); });
                newuser.GMail = newuser.Profile_Ens.GoogleEmail;
                newuser.UId = newuser.Profile_Ens.PiD;
                break;
            case TypeUser.Etudiant:
                newuser.Profile_Etu = await Task<Profile_Etudiant>.Run(() => { return newuser.Profile_Etu = Tools.GetProfileEtu_mini(newuser); });
                newuser.GMail = newuser.Profile_Etu.Google_Email;
                newuser.UId = newuser.Profile_Etu.NCE;
                break;
            // Reads Tools.CurrentUser, which equals newuser because Connect_clicked assigned it
            // just before; GMail and UId are fixed values instead of profile fields.
            case TypeUser.Gest:
                newuser.Profile_Gest = await Task<Profile_Gest>.Run(() => { return newuser.Profile_Gest = Tools.GetProfileGest_mini(Tools.CurrentUser); });
                newuser.GMail = "contact@campus.example";
                newuser.UId = "9999";
                break;
        }
        // Assigned before LoadConfigs and AppShell so that both see the freshly loaded user;
        // swapping MainPage comes last and leaves this page.
        Tools.CurrentUser = newuser;
        Tools.Configs = Tools.LoadConfigs(Tools.Institut);
        // StoreInfos is not awaited, so the shell can appear before the secure-storage writes
        // complete.
        StoreInfos(newuser);
        Application.Current.MainPage = new AppShell();
    }

    static async void StoreInfos(UserInfos user)
    {
        PreferenceHelper.Set("id",user.id);
        // Stores the enum's numeric value as text, so reading it back needs an int parse and cast.
        PreferenceHelper.Set("type", ((int)user.Type).ToString());

        // Teachers give PiD, Gest users give id_User, and every other type falls through to the
        // student NCE.
        string identifiant  = user.Type == TypeUser.Enseignant ? user.Profile_Ens.PiD : user.Type == TypeUser.Gest ? user.Profile_Gest.id_User : user.Profile_Etu.NCE;
        PreferenceHelper.Set("identifiant", identifiant);

        string fullname = user.Type == TypeUser.Enseignant ? user.Profile_Ens.FullName : user.Type == TypeUser.Gest ? user.Profile_Gest.FullName : user.Profile_Etu.FullName;
        PreferenceHelper.Set("fullname", fullname);

        PreferenceHelper.Set("gmail", user.GMail);
        PreferenceHelper.Set("utoken", user.utoken);

        await SecureStorageHelper.SaveAsync("username", user.Username);
        await SecureStorageHelper.SaveAsync("password", user.Password);
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        logingrid.IsVisible =false;
        changegrid.IsVisible = true;
    }

    private void btn_reset_cancel_Clicked(object sender, EventArgs e)
    {
        logingrid.IsVisible = true;
        changegrid.IsVisible = false;
    }

    private async void btn_reset_send_Clicked(object sender, EventArgs e)
    {
        // Validation runs before the connectivity check, so an invalid email returns without
        // showing the spinner.
        if (!Tools.IsValidEmail(emailEntry.Text))
        {
            await DisplayAlert("⚠️", "Adresse email invalide", "OK");
            return;
        }

        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            Tools.EnableActivityIndicator(activity, true);

            await Task.Delay(1000);

            try
            {
                apiReponse reponse = await Tools.SendResetEmail(emailEntry.Text);
                // A successful request returns the user to the sign-in grid; on failure the reset
                // grid stays open for another attempt.
                if (reponse.result)
                {
                    await DisplayAlert("✅", reponse.message, "Ok");
                    logingrid.IsVisible = true;
                    changegrid.IsVisible = false;
                    Tools.EnableActivityIndicator(activity, false);
                }
                else
                {
                    await DisplayAlert("⚠️ Erreur!", reponse.message, "Ok");
                    Tools.EnableActivityIndicator(activity, false);
                }
            }
            catch (Exception error)
            {
                Tools.EnableActivityIndicator(activity, false);
                await DisplayAlert("Erreur de connexion!", "Network is Not Available", "Ok");

            }
        }
        else
        {
            await DisplayAlert("Echec de Connexion!", "Veuillez Vérifier votre connexion!", "OK");
            Tools.EnableActivityIndicator(activity, false);
        }
        

    }

    private void OnTogglePasswordVisibilityClicked(object sender, EventArgs e)
    {
        // Flips the mask state; UpdateEyeIcon below also reapplies it to the entry.
        isPasswordHidden = !isPasswordHidden;
        PasswordEntry.IsPassword = isPasswordHidden;
        UpdateEyeIcon();
    }

    private void UpdateEyeIcon()
    {
        // A hidden password shows eye_open.png and a visible one shows eye_closed.png; the entry's
        // IsPassword is set here too so OnAppearing applies the same state.
        string eyeIcon = isPasswordHidden ? "eye_open.png" : "eye_closed.png";
        PasswordEntry.IsPassword = isPasswordHidden;
        ((ImageButton)FindByName("EyeButton")).Source = eyeIcon;
    }
}
