/*
 * The app's shared state and its calls to the university's web service. Every request goes to the
 * address stored in the "server" preference: named calls (sign-in, reset e-mail, version, staff
 * profile, upload) have their own paths, the others post their apiQuery number, the user's token
 * and their named parameters to "api" and read a JSON answer.
 */
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using SOLDETRO.Helpers;
using SOLDETRO.Models;

namespace SOLDETRO;

public static partial class Tools
{
    /// <summary>
    /// Query reads its token and id, so this must hold a UserInfos before any Query runs.
    /// ClearInfos therefore resets it to an empty UserInfos and not to null.
    /// </summary>
    public static UserInfos CurrentUser;
    /// <summary>
    /// This is null after ClearInfos. In that case UpdateMasterPage falls back to
    /// CurrentUser.Menus.
    /// </summary>
    public static List<MasterPageItem> UserMenuItems;
    public static Config Configs;
    public static bool isConfigLoaded;
    public static AnneeUniv AU;
    public static bool isAnneeUnivLoaded;
    public static int Institut = 1;
    public static AnalyticsHelper Analytics = new AnalyticsHelper();
    public static WBSvc WBSvc = new WBSvc();
    public static Color clr1 = Color.FromArgb("#FFFFFF");
    public static Color clr2 = Color.FromArgb("#E8F0FE");
    public static DateTime DateNulle = new DateTime(1900, 1, 1);
    public static DateTime DateTimeNulle = new DateTime(1900, 1, 1);
    /// <summary>
    /// Fixed from the culture that is current when Tools is first used. For example, with "," as
    /// the separator, cDouble turns "12.5" into "12,5" before parsing it as 12.5.
    /// </summary>
    public static string DSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

    /// <summary>
    /// The preference is read again on every access, so a changed server takes effect on the next
    /// request. Paths are appended with no separator, so the stored address has to end with "/".
    /// </summary>
    public static string ServerUrl => PreferenceHelper.Get("server", "");
    public static string PhotosEtuUrl => ServerUrl + "useruploads/etu_photos/";
    public static string PhotosEnsUrl => ServerUrl + "useruploads/ens_photos/";
    public static string PhotosGestUrl => ServerUrl + "useruploads/gest_photos/";
    public static string AndroidURL => ServerUrl + "files/soldetro.apk";

    #region Web service
    /// <summary>
    /// A single client is shared by every request. Any send that takes more than 30 seconds ends
    /// with an exception.
    /// </summary>
    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    /// <summary>
    /// Send blocks the calling thread until the whole answer is read. The Task.Run wrappers below
    /// move that wait off the caller's thread.
    /// </summary>
    static string Post(string path, Dictionary<string, string> form)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, ServerUrl + path) { Content = new FormUrlEncodedContent(form) };
        using var response = http.Send(request);
        // A status outside the 2xx range throws before any of the body is read.
        response.EnsureSuccessStatusCode();
        using var reader = new StreamReader(response.Content.ReadAsStream());
        return reader.ReadToEnd();
    }

    /// <summary>
    /// The order of the cases matters: DateTime and enums are themselves IFormattable. For example,
    /// 12.5 is always sent as "12.5" whatever the culture, a DateTime in round-trip "o" form, an
    /// enum as its number, and a list or profile as JSON text.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "",
        string s => s,
        DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
        Enum e => Convert.ToInt32(e).ToString(),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => JsonConvert.SerializeObject(value)
    };

    /// <summary>Posts a request to the "api" path and maps its JSON answer onto T.</summary>
    public static T Query<T>(apiQuery query, params (string name, object value)[] prms)
    {
        // Parameters are added through the indexer, so one named q, token or id replaces these
        // values, and a repeated name keeps its last value.
        var form = new Dictionary<string, string>
        {
            ["q"] = ((int)query).ToString(),
            ["token"] = CurrentUser.utoken ?? "",
            ["id"] = CurrentUser.id ?? ""
        };
        foreach (var (name, value) in prms)
            form[name] = Format(value);
        // Newtonsoft matches properties by name without regard to case and leaves any unmatched
        // members at their defaults. Malformed JSON throws.
        return JsonConvert.DeserializeObject<T>(Post("api", form));
    }

    /// <summary>Downloads a file to a path, reporting the bytes read so far.</summary>
    public static async Task DownloadFileWithHttpWebRequest(string url, string path, IProgress<DownloadProgress> progress, CancellationToken token = default)
    {
        // ResponseHeadersRead makes the call return once the headers have arrived, so the body is
        // streamed to the file in pieces instead of being buffered whole.
        using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
        response.EnsureSuccessStatusCode();
        // total stays -1 when the server sends no Content-Length, so progress consumers must
        // handle an unknown size.
        long total = response.Content.Headers.ContentLength ?? -1, read = 0;
        using var input = await response.Content.ReadAsStreamAsync(token);
        // Any file already at the path is replaced.
        using var output = System.IO.File.Create(path);
        var buffer = new byte[16384];
        int n;
        while ((n = await input.ReadAsync(buffer, token)) > 0)
        {
            await output.WriteAsync(buffer.AsMemory(0, n), token);
            read += n;
            // Progress is reported after each chunk. If every read filled the buffer, a 40000-byte
            // file would report 16384, 32768 and then 40000.
            progress?.Report(new DownloadProgress { TotalRead = read, TotalBytes = total });
        }
    }
    #endregion

    #region Sign-in and session
    /// <summary>
    /// Sign-in posts to "login" with no token. Both isConnected and isLoggedin come from the
    /// server's auth flag.
    /// </summary>
    public static Task<UserInfos> CheckLogin(string username, string password) => Task.Run(() =>
    {
        var login = JsonConvert.DeserializeObject<LoginUser>(Post("login", new Dictionary<string, string>
        {
            ["username"] = username ?? "",
            ["password"] = password ?? ""
        }));
        return new UserInfos
        {
            id = login.user_id,
            Username = username,
            Password = password,
            Type = login.usergroup_id,
            isConnected = login.auth,
            isLoggedin = login.auth,
            utoken = login.token,
            message = login.alert,
            pwdChange = login.pwdchange,
            Menus = ToMenus(login.Menus)
        };
    });

    /// <summary>
    /// Menus are ordered by Ordre, and a missing action defaults to NavigatePage, while an unknown
    /// action name makes Enum.Parse throw. The target page type is looked up by name under
    /// SOLDETRO.Views in this assembly. An item whose page is not found is dropped unless it is a
    /// Quitter item, and a non-numeric group falls back to TypeUser.All.
    /// </summary>
    static List<MasterPageItem> ToMenus(List<MasterPageItemDto> menus)
    {
        var items = new List<MasterPageItem>();
        foreach (var dto in (menus ?? new List<MasterPageItemDto>()).OrderBy(m => m.Ordre))
        {
            var action = Enum.Parse<MasterPageItemType>(dto.ActionType ?? nameof(MasterPageItemType.NavigatePage));
            var target = dto.TargetType == null ? null : typeof(Tools).Assembly.GetType("SOLDETRO.Views." + dto.TargetType);
            if (target == null && action != MasterPageItemType.Quitter)
                continue;
            items.Add(new MasterPageItem
            {
                Id = dto.Id,
                PageId = (PageId)dto.PageId,
                user_groups = int.TryParse(dto.UserGroups, out int g) ? (TypeUser)g : TypeUser.All,
                Title = dto.Title,
                Title_menu = dto.Title_menu,
                Title_ga4 = dto.Title_ga4,
                Ordre = dto.Ordre,
                Description = dto.Description,
                Icon = dto.Icon,
                Image = dto.Image,
                Notif = dto.Notif,
                FontSize = dto.FontSize,
                ActionType = action,
                TargetType = target
            });
        }
        return items;
    }

    /// <summary>
    /// This goes through the api path and sends the user's id with mini set to 1, just as
    /// GetProfileEns_mini does.
    /// </summary>
    public static Profile_Etudiant GetProfileEtu_mini(UserInfos user) =>
        Query<Profile_Etudiant>(apiQuery.GetProfileEtu, ("user", user.id), ("mini", 1));

    public static Profile_Enseignant GetProfileEns_mini(UserInfos user) =>
        Query<Profile_Enseignant>(apiQuery.GetProfileEns, ("user", user.id), ("mini", 1));

    /// <summary>
    /// Posts to its own "gest" path using the given user's token and id, so it does not depend on
    /// CurrentUser.
    /// </summary>
    public static Profile_Gest GetProfileGest_mini(UserInfos user) =>
        JsonConvert.DeserializeObject<Profile_Gest>(Post("gest", new Dictionary<string, string>
        {
            ["token"] = user.utoken ?? "",
            ["user"] = user.id ?? ""
        }));

    /// <summary>
    /// The reset request goes out without any token, so it works before sign-in.
    /// </summary>
    public static Task<apiReponse> SendResetEmail(string email) => Task.Run(() =>
        JsonConvert.DeserializeObject<apiReponse>(Post("reset", new Dictionary<string, string> { ["email"] = email })));

    public static bool IsValidEmail(string email) =>
        !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>
    /// The server's answer is discarded.
    /// </summary>
    public static Task SendFCMToken(string token) => Task.Run(() =>
        Query<apiReponse>(apiQuery.WriteFCMToken, ("fcmtoken", token)));

    /// <summary>
    /// Students and teachers each have their own field, and every other user type reads
    /// versionGest. The result is true only when both versions parse and the server's is strictly
    /// newer: "2.1" against "2.0.5" is true, and an unparsable version gives false.
    /// </summary>
    public static Task<bool> CheckLastVersionAsync() => Task.Run(() =>
    {
        var last = JsonConvert.DeserializeObject<version>(Post("version", new Dictionary<string, string>()));
        string newest = CurrentUser.Type switch
        {
            TypeUser.Etudiant => last.versionEtu,
            TypeUser.Enseignant => last.versionEns,
            _ => last.versionGest
        };
        return Version.TryParse(newest, out var server) && Version.TryParse(VersionTracking.CurrentVersion, out var mine) && server > mine;
    });

    /// <summary>Forgets the stored sign-in so that the next start shows the sign-in page.</summary>
    public static void ClearInfos()
    {
        // Logout must run before CurrentUser is reset, because Query still needs the old token.
        // Its failures, such as having no network, are ignored so that the local sign-out always
        // completes.
        try { Query<apiReponse>(apiQuery.Logout); } catch (Exception) { }
        foreach (var key in new[] { Params.id, Params.type, Params.identifiant, Params.fullname, Params.gmail, Params.utoken })
            PreferenceHelper.Remove(key);
        SecureStorageHelper.Remove(Params.username);
        SecureStorageHelper.Remove(Params.password);
        CurrentUser = new UserInfos();
        UserMenuItems = null;
    }

    /// <summary>
    /// The flag is set only after the query returns, so an exception leaves it false. The config is
    /// returned to the caller and is not stored in Configs.
    /// </summary>
    public static Config LoadConfigs(int institut)
    {
        var config = Query<Config>(apiQuery.LoadConfig, ("institut", institut));
        isConfigLoaded = true;
        return config;
    }

    /// <summary>
    /// As with LoadConfigs, the flag turns true only on success, and the result is not stored in
    /// AU.
    /// </summary>
    public static AnneeUniv LoadAnneesUniv(int annee)
    {
        var au = Query<AnneeUniv>(apiQuery.LoadAnneesUniv, ("annee", annee));
        isAnneeUnivLoaded = true;
        return au;
    }
    #endregion

    #region Menu and notifications
    /// <summary>
    /// Returns an already completed task holding null when there are no menus or none of them
    /// targets that type.
    /// </summary>
    public static Task<MasterPageItem> GetPageByTargetAsync(Type target) =>
        Task.FromResult(CurrentUser.Menus?.FirstOrDefault(m => m.TargetType == target));

    /// <summary>
    /// Uses UserMenuItems, falling back to CurrentUser.Menus. Every item for the page gets the
    /// badge: 3 shows as "3", and zero or less clears it.
    /// </summary>
    public static void UpdateMasterPage(PageId page, TypeUser user, int nbre)
    {
        foreach (var item in (UserMenuItems ?? CurrentUser.Menus ?? new List<MasterPageItem>()).Where(m => m.PageId == page))
            item.Notif = nbre > 0 ? nbre.ToString() : "";
    }

    /// <summary>
    /// The exam and marks dates fall back to the current time when they were never stored.
    /// </summary>
    public static Task<Notifs> getNotifs(string id, DateTime lastpost, DateTime lastdemande, DateTime lastabsence) => Task.Run(() =>
        Query<Notifs>(apiQuery.getNotifs, ("user", id), ("datepost", lastpost), ("datedemande", lastdemande), ("dateabsence", lastabsence),
            ("dateexam", PreferenceHelper.Get(Params.datelastexamview, DateTime.Now)), ("datenotes", PreferenceHelper.Get(Params.datelastnotesview, DateTime.Now))));

    /// <summary>
    /// Counts are summed per type. All adds up every entry, including types not named in the
    /// switch, and a null list gives all zeros.
    /// </summary>
    public static Notif_nbre GetNewNotifsNbre(List<NotifsNbre> nbres)
    {
        var res = new Notif_nbre();
        foreach (var n in nbres ?? new List<NotifsNbre>())
        {
            switch (n.type)
            {
                case notiftype.News: res.News += n.nbre; break;
                case notiftype.Absence: res.Absences += n.nbre; break;
                case notiftype.Demande: res.Demandes += n.nbre; break;
                case notiftype.Exam: res.Exams += n.nbre; break;
                case notiftype.Notes: res.Notes += n.nbre; break;
            }
            res.All += n.nbre;
        }
        return res;
    }
    #endregion

    #region Requests
    public static List<Demande> demandes = new List<Demande>();
    public static List<DemandeItem> LesDemandes = new List<DemandeItem>();
    public static int Nbre_Heure_Max_Annuler_Demande_Etu = 48;

    /// <summary>
    /// Lists requests newest first, and a status member named A_B is shown as "A B". Prête gives
    /// green with ok.png, Refusée gives red with refuse.png, and any other status gives orange with
    /// wait.png.
    /// </summary>
    public static List<DemandeItem> ConvertDemandes2Items(List<Demande> list) =>
        list.OrderByDescending(d => d.created).Select(d => new DemandeItem
        {
            Id = d.id,
            Title = d.modele_name,
            Statut = d.statut.ToString().Replace('_', ' '),
            Creation = d.created.ToString("dd/MM/yyyy HH:mm"),
            ListClr = d.statut switch
            {
                Demande_Statut.Prête => Colors.Green,
                Demande_Statut.Refusée => Colors.Red,
                _ => Colors.Orange
            },
            Icon = d.statut switch
            {
                Demande_Statut.Prête => "ok.png",
                Demande_Statut.Refusée => "refuse.png",
                _ => "wait.png"
            }
        }).ToList();

    /// <summary>
    /// The server's answer is discarded.
    /// </summary>
    public static void UpdateDateViewDemande(Demande d) =>
        Query<apiReponse>(apiQuery.UpdateDateViewDemande, ("demande", d.id));

    public static List<Conversation> GetMessagesDemande(string id) =>
        Query<List<Conversation>>(apiQuery.GetMessagesDemande, ("demande", id));

    public static bool delDemande(string id) =>
        Query<apiReponse>(apiQuery.delDemande, ("demande", id)).result;

    /// <summary>
    /// The message date goes through Format, so it is sent in round-trip "o" form.
    /// </summary>
    public static bool addDemandeMessage(string id, Conversation conv) =>
        Query<apiReponse>(apiQuery.addDemandeMessage, ("demande", id), ("message", conv.Message), ("date", conv.When)).result;
    #endregion

    #region Teacher absences
    public static List<AbSEnsItem> lEnsAbs = new List<AbSEnsItem>();

    /// <summary>
    /// The server's answer is read directly as a JSON integer.
    /// </summary>
    public static int GetMaxId(string table, string field) =>
        Query<int>(apiQuery.GetMaxId, ("table", table), ("field", field));

    /// <summary>
    /// rid carries the id passed in, and the absence is identified by abs.id.
    /// </summary>
    public static bool addRattrapage(int id, AbSEnsItem abs, freecell seance, int salle) =>
        Query<apiReponse>(apiQuery.addRattrapage, ("rid", id), ("absence", abs.id), ("date", seance.ladate), ("seance", seance.seance), ("salle", salle)).result;

    public static bool delRattrapage(string rid) =>
        Query<apiReponse>(apiQuery.delRattrapage, ("rid", rid)).result;

    /// <summary>
    /// The blocking query runs on a pool thread. The Monday date is sent in round-trip form.
    /// </summary>
    public static Task<List<freecell>> GetFreeSeances(string absence, DateTime lundi, string pid, string groupes) => Task.Run(() =>
        Query<List<freecell>>(apiQuery.FreeSeances, ("absence", absence), ("lundi", lundi), ("pid", pid), ("groupes", groupes)));
    #endregion

    #region Text and display
    /// <summary>
    /// Sets all three properties together, so a single call either shows and runs the indicator or
    /// hides and stops it.
    /// </summary>
    public static void EnableActivityIndicator(ActivityIndicator activity, bool enable)
    {
        activity.IsEnabled = enable;
        activity.IsRunning = enable;
        activity.IsVisible = enable;
    }

    /// <summary>
    /// Lowercases the rest of the text using the current culture, so "aLPHA" becomes "Alpha",
    /// whereas FirstLetterToUpper below would give "ALPHA".
    /// </summary>
    public static string Capitalizeletter(string text) =>
        string.IsNullOrEmpty(text) ? "" : char.ToUpper(text[0]) + text.Substring(1).ToLower();

    public static string FirstLetterToUpper(string text) =>
        string.IsNullOrEmpty(text) ? "" : char.ToUpper(text[0]) + text.Substring(1);

    /// <summary>
    /// Splits on spaces and drops empty pieces, so "  aLPHA   bETA " becomes "Alpha Beta", and null
    /// gives "".
    /// </summary>
    public static string FormatName(string name) =>
        string.Join(" ", (name ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Capitalizeletter));
    #endregion
}
