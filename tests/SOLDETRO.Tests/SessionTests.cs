/*
 * Covers the session: sign-in for each kind of account and its menu, refused sign-ins, forced
 * password change, the reset e-mail form, staying signed in across restarts, a keystore that
 * fails, sign-out, the home news badge, the update check and push-token registration. Some tests
 * change the server data before start, such as removing a profile or adding news, to steer the app
 * into a case. User reads a user record back from the server to see what the app wrote there.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using Newtonsoft.Json.Linq;
using OneSignalSDK.DotNet;
using SOLDETRO.Device;
using SOLDETRO.Server;

namespace SOLDETRO.Tests;

public class SessionTests
{
    /// <summary>
    /// First() throws when no user has that id.
    /// </summary>
    static JObject User(DeviceHost device, string id) =>
        Phone.Store(device).Data["users"].Children<JObject>().First(u => (string)u["id"] == id);

    /// <summary>
    /// The type argument selects the server's menu list, and the photo argument is the path the
    /// menu header is expected to show, either an uploaded photo or the placeholder.
    /// </summary>
    [Theory]
    [InlineData("etudiant", "etu2026", "1", "sarra benali", "useruploads/etu_photos/E2023001.jpg")]
    [InlineData("enseignant", "ens2026", "2", "karim trabelsi", "useruploads/ens_photos/P201.jpg")]
    [InlineData("gestionnaire", "gest2026", "3", "leila mansour", "noavatar.png")]
    public void SignInShowsTheUsersMenuWhoseEntriesOpenTheirPages(string user, string password, string type, string name, string photo)
    {
        using var device = Phone.SignIn(user, password, out string screen);
        Assert.Contains($"menu: {name} | <", screen);
        Assert.Contains(photo + ">", screen);
        // Entries are expected ordered by Ordre and joined with " | " after Accueil. Each
        // NavigatePage entry must open a page whose class name is its TargetType.
        var menu = Phone.Store(device).Data["menus"][type].OrderBy(m => (int)m["Ordre"]).ToList();
        Assert.Contains("|| Accueil | " + string.Join(" | ", menu.Select(m => (string)m["Title"])), screen);
        Assert.EndsWith("  - Déconnexion\nv1.0.0\n", screen);
        foreach (var entry in menu.Where(m => (string)m["ActionType"] == "NavigatePage"))
        {
            device.Menu((string)entry["Title"]);
            Assert.Equal((string)entry["TargetType"], device.CurrentPage().GetType().Name);
        }
    }

    [Fact]
    public void RefusedSignInShowsTheServersMessageAndStays()
    {
        // The server answers a wrong password with auth false and an alert titled "Mot de passe
        // incorrect". The app shows it and stays on LoginPage.
        using var device = Phone.SignIn("etudiant", "wrong", out string screen);
        Assert.Contains("[alert] Mot de passe incorrect", screen);
        Assert.StartsWith("=== LoginPage ===", screen);
    }

    [Fact]
    public void ProfileThatFailsToLoadShowsTheErrorAndStays()
    {
        // Without profile 201, the teacher's profile query returns null, and the app reports a
        // connection error instead of opening the shell.
        using var device = Phone.SignIn("enseignant", "ens2026", out string screen, d => ((JObject)d["profiles"]).Remove("201"));
        Assert.Contains("[alert] Erreur de connexion!", screen);
        Assert.StartsWith("=== LoginPage ===", screen);
    }

    [Fact]
    public void PasswordToChangeShowsTheMessageThenTheResetForm()
    {
        // Login flags this account with pwdchange, so after the expiry alert the reset form
        // appears in place of the sign-in form.
        using var device = Phone.SignIn("nouveau", "new2026", out string screen);
        Assert.Contains("[alert] Mot de passe expiré", screen);
        Assert.Contains("emailEntry [", screen);
        Assert.DoesNotContain("btn_login", screen);
    }

    [Fact]
    public void ForgotPasswordChecksTheAddressThenAsksTheServer()
    {
        using var device = Phone.Start(out _);
        device.Tap("Mot de passe oublié");
        device.Type("emailEntry", "not-an-address");
        // The malformed address is refused with a local message. The unknown one gets the server's
        // "Aucun compte" answer.
        Assert.Contains("[alert] ⚠️: Adresse email invalide", device.Tap("btn_reset_send"));
        device.Type("emailEntry", "nobody@univ.example");
        Assert.Contains("[alert] ⚠️ Erreur!: Aucun compte", device.Tap("btn_reset_send"));
        device.Type("emailEntry", "karim.trabelsi@univ.example");
        string screen = device.Tap("btn_reset_send");
        Assert.Contains("[alert] ✅: Un e-mail de réinitialisation a été envoyé à karim.trabelsi@univ.example", screen);
        Assert.Contains("btn_login", screen);
        // A single reset request in the server data shows that neither failed attempt was stored.
        Assert.Single(Phone.Store(device).Data["reset_requests"]);
    }

    [Fact]
    public void StoredSignInGoesStraightToTheShellUntilSignOut()
    {
        // All three starts share one home folder, so the second start finds the stored sign-in and
        // opens the shell directly.
        string home = Directory.CreateTempSubdirectory("soldetro-home").FullName;
        using (var device = Phone.Start(out _, home: home))
        {
            device.Type("UserNameEntry", "enseignant");
            device.Type("PasswordEntry", "ens2026");
            device.Tap("btn_login");
        }
        using (var device = Phone.Start(out string screen, home: home))
        {
            Assert.Contains("menu: karim trabelsi", screen);
            // The "yes" set before the menu tap is the answer the sign-out dialog records as Oui.
            device.Answer("yes");
            var watch = System.Diagnostics.Stopwatch.StartNew();
            screen = device.Menu("Déconnexion");
            Assert.Contains("[alert] Déconnexion: Voulez-vous vous déconnecter ? -> Oui", screen);
            Assert.Contains("UserNameEntry [<", screen);
            device.Type("UserNameEntry", "etudiant");
            device.Type("PasswordEntry", "etu2026");
            Assert.Contains("menu: sarra benali", device.Tap("btn_login"));
            // The whole sign-out and second sign-in must finish within DeviceHost.Patience, so no
            // step may stall until it runs out.
            Assert.True(watch.Elapsed < DeviceHost.Patience, $"the device waited out its patience: {watch.Elapsed}");
            device.Answer("yes");
            device.Menu("Déconnexion");
        }
        // After the last sign-out, a new start shows the sign-in page again.
        using (var device = Phone.Start(out string screen, home: home))
            Assert.Contains("=== LoginPage ===", screen);
    }

    /// <summary>
    /// Every member throws, standing for a keystore that cannot be used.
    /// </summary>
    class BrokenKeystore : ISecureStorage
    {
        public Task<string> GetAsync(string key) => throw new InvalidOperationException("keystore unavailable");
        public Task SetAsync(string key, string value) => throw new InvalidOperationException("keystore unavailable");
        public bool Remove(string key) => throw new InvalidOperationException("keystore unavailable");
        public void RemoveAll() => throw new InvalidOperationException("keystore unavailable");
    }

    [Fact]
    public void SignInWithoutSecureStorageKeepsNoSecretInPreferences()
    {
        using var device = Phone.Start(out _);
        // The non-public static SetDefault is reached through reflection to install the failing
        // keystore. Sign-in must still succeed, and neither credential may end up in Preferences.
        typeof(SecureStorage).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new BrokenKeystore() });
        device.Type("UserNameEntry", "etudiant");
        device.Type("PasswordEntry", "etu2026");
        Assert.Contains("menu: sarra benali", device.Tap("btn_login"));
        Assert.Null(Preferences.Get("password", (string)null));
        Assert.Null(Preferences.Get("username", (string)null));
    }

    [Fact]
    public void SignOutFromTheHomeTileAsksFirst()
    {
        using var device = Phone.SignIn("etudiant", "etu2026", out _);
        // The first dialog is declined, so the home page stays. The second tap's dialog is
        // recorded as Yes, which leads to the sign-in page and clears the "id" preference.
        device.Answer("no");
        Assert.Contains("menu: sarra", device.Tap("Déconnexion"));
        string screen = device.Tap("Déconnexion");
        Assert.Contains("[alert] Logout: Voulez-vous quitter votre compte? -> Yes", screen);
        Assert.Contains("=== LoginPage ===", screen);
        Assert.Null(Preferences.Get("id", (string)null));
    }

    [Fact]
    public void HomeBadgeCountsNewsNewerThanTheLastVisitAndATapClearsIt()
    {
        // The added news is addressed to students and dated an hour ahead, so it is newer than the
        // date the app sends. GetNotifs then counts 1 for the Actualités tile.
        using var device = Phone.SignIn("etudiant", "etu2026", out string screen, data => ((JArray)data["news"]).Add(
            new JObject { ["Id"] = "99", ["Title"] = "Résultats publiés", ["Groupes"] = new JArray(1), ["DateCreated"] = DateTime.Now.AddHours(1) }));
        Assert.Contains("  - 1 | Actualités\n", screen);
        Assert.Equal("PageNews", device.Tap("Actualités").Length > 0 ? device.CurrentPage().GetType().Name : "");
        // After the news page has been visited, returning home shows the tile without a count.
        Assert.Contains("  - Actualités\n", device.Back());
    }

    [Fact]
    public void SameVersionAsksNothing()
    {
        // With the data's own versions, no update dialog is raised.
        using var device = Phone.SignIn("etudiant", "etu2026", out _);
        Assert.DoesNotContain(device.Dialogs, d => d.Contains("Mise à jour"));
    }

    [Fact]
    public void PushSubscriptionReachesTheServer()
    {
        using var device = Phone.SignIn("etudiant", "etu2026", out _);
        // The push subscription id reaches the server as fcmtoken on the signed-in student's
        // record, which is where WriteFCMToken stores it.
        Assert.Equal(OneSignal.User.PushSubscription.Id, (string)User(device, "101")["fcmtoken"]);
    }
}
