/*
 * Application entry point: it switches entries with ClassId "NoteInput" to a decimal numeric
 * keyboard on Android, shows a loading page, then InitApp picks the first real page. With internet
 * and stored credentials it logs in again, merges the fresh token and menus into the stored user,
 * loads the type-specific profile and configs, and opens AppShell; otherwise it opens LoginPage in
 * change-password or login mode.
 */
using CommunityToolkit.Mvvm.Input;
using SOLDETRO.Helpers;
using SOLDETRO.Models;
using SOLDETRO.Services;
using SOLDETRO.Views;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core;
using OneSignalSDK.DotNet.Core.Debug;
namespace SOLDETRO;

public partial class App : Application
{
    public static object ParentWindow { get; set; } = null!;
    public App()
    {
        InitializeComponent();
         // The mapping applies to every Entry handler created afterward, so it is added before any
         // page exists; the key listener accepts digits, dot and comma, so either decimal
         // separator can be typed.
         Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("DecimalKeyboard", (handler, view) =>
         {
             if (view is Microsoft.Maui.Controls.Entry entry &&
                 entry.ClassId == "NoteInput")
             {
                 ((AndroidX.AppCompat.Widget.AppCompatEditText)handler.PlatformView).InputType =
                     Android.Text.InputTypes.ClassNumber |
                     Android.Text.InputTypes.NumberFlagDecimal |
                     Android.Text.InputTypes.NumberFlagSigned;

                 ((AndroidX.AppCompat.Widget.AppCompatEditText)handler.PlatformView).KeyListener =
                     Android.Text.Method.DigitsKeyListener.GetInstance("0123456789.,");
             }
         });
        // InitApp is async void and returns at its first await, so this placeholder stays visible
        // until InitApp assigns the real page.
        MainPage = new LoadingPage();
        InitApp();
    }
    private async void InitApp()
    {
        OneSignal.Debug.LogLevel = LogLevel.VERBOSE;
        OneSignal.Initialize("YOUR_ONESIGNAL_APP_ID");

        
        DependencyService.Register<MockDataStore>();
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {

            var user = await LoadStoredInfos();
            if (user.isLoggedin)
            {
            // Stored credentials are checked again against the server instead of trusting the
            // saved token.
            UserInfos NewUser = Tools.CheckLogin(user.Username, user.Password).Result;
            if (NewUser.isConnected && !NewUser.pwdChange)
            {
                // Only the new token and menus are taken from the fresh login; the stored id,
                // type, identifier and email are kept.
                user.utoken = NewUser.utoken;
                user.Menus = NewUser.Menus;
                Tools.CurrentUser = user;
                user = setProfile(user);
                Tools.CurrentUser = user;
                // Configs are loaded only after CurrentUser holds the completed user.
                Tools.Configs = Tools.LoadConfigs(Tools.Institut);
                MainPage = new AppShell();
            }
            else
            {
                Tools.CurrentUser = NewUser;
                // A successful login that requires a password change opens the change-password
                // form; any failed login opens the plain login form, with CurrentUser holding the
                // login result either way.
                loginType LType = (NewUser.pwdChange) ? loginType.ChangePwd : loginType.Login;
                    MainPage = new LoginPage(LType);
                }
            }
            else
            {
                MainPage = new LoginPage(loginType.Login);
            }
        }
        else
        {
            MainPage = new LoginPage(loginType.Login);
        }
    }
  
    /// <summary>
    /// Fetches the mini profile matching the user type and copies its Google email and identifier
    /// onto the user; managers get a fixed email and the identifier "9999". Without internet, or
    /// for any other type, the user is returned unchanged.
    /// </summary>
    private UserInfos setProfile(UserInfos newuser)
    {
        UserInfos curuser = newuser;
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            switch (newuser.Type)
            {
                case TypeUser.Enseignant:
                    curuser.Profile_Ens = Tools.GetProfileEns_mini(newuser);
                    curuser.GMail = curuser.Profile_Ens.GoogleEmail;
                    curuser.UId = curuser.Profile_Ens.PiD;
                    break;
                case TypeUser.Etudiant:
                    curuser.Profile_Etu = Tools.GetProfileEtu_mini(newuser);
                    curuser.GMail = curuser.Profile_Etu.Google_Email;
                    curuser.UId = curuser.Profile_Etu.NCE;
                    break;
                case TypeUser.Gest:
                    curuser.Profile_Gest = Tools.GetProfileGest_mini(newuser);
                    curuser.GMail = "contact@institute.example";
                    curuser.UId = "9999";
                    break;
            }
        }
        return curuser;
    }
    static async Task<UserInfos> LoadStoredInfos()
    {
        UserInfos res = new UserInfos();
        // An id of "0", which is also the default when nothing is saved, means no stored session.
        if (PreferenceHelper.Get("id", "0") == "0")
        {
            return new UserInfos { id = "0", isLoggedin = false };
        }
        else
        {
            res.id = PreferenceHelper.Get("id", "0");
            res.Username = await SecureStorageHelper.GetAsync("username");
            res.Password = await SecureStorageHelper.GetAsync("password");
            res.UId = PreferenceHelper.Get("identifiant", "");
            res.isLoggedin = true;
            // Enum.Parse throws on a stored text that matches no name or number, and a numeric
            // string such as "1" maps to that value.
            res.Type = (TypeUser)Enum.Parse(typeof(TypeUser), PreferenceHelper.Get("type", "1"));
            res.GMail = PreferenceHelper.Get("gmail", "");
            res.utoken = PreferenceHelper.Get("utoken", "");
        }

        return res;
    }
}
