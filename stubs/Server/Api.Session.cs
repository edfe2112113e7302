/*
 * Sign-in, reset e-mail, profiles, settings, push token and home page counts.
 */
using Newtonsoft.Json.Linq;

namespace SOLDETRO.Server;

public static partial class Api
{
    static object Alert(string title, string message) => new { title, message };

    static object Reponse(bool result, string message) => new { result, message };

    public static object Login(Req r)
    {
        string username = r["username"], password = r["password"];
        object Refused(string title, string message) => new { auth = false, alert = Alert(title, message), pwdchange = false };
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            return Refused("Champs obligatoires", "Veuillez saisir votre identifiant et votre mot de passe.");
        var user = r.List("users").Children<JObject>().FirstOrDefault(u => u.Value<string>("username") == username);
        if (user == null)
            return Refused("Utilisateur inconnu", $"Aucun compte ne correspond à l'identifiant {username}.");
        if (user.Value<string>("password") != password)
            return Refused("Mot de passe incorrect", "Le mot de passe saisi est incorrect.");
        string token = Guid.NewGuid().ToString("N");
        r.Store.Tokens[token] = user.Value<string>("id");
        bool pwdchange = user.Value<bool?>("pwdchange") ?? false;
        return new
        {
            auth = true,
            user_id = user.Value<string>("id"),
            usergroup_id = user.Value<int>("type"),
            token,
            alert = pwdchange ? Alert("Mot de passe expiré", "Vous devez changer votre mot de passe: demandez un e-mail de réinitialisation.") : Alert("Bienvenue", ""),
            pwdchange,
            Menus = r.Data["menus"]?[user.Value<string>("type")] ?? new JArray()
        };
    }

    public static object Reset(Req r)
    {
        string email = r["email"];
        var user = r.List("users").Children<JObject>().FirstOrDefault(u => string.Equals(u.Value<string>("email"), email, StringComparison.OrdinalIgnoreCase));
        if (user == null)
            return Reponse(false, $"Aucun compte n'est associé à l'adresse {email}.");
        // This stub only adds an entry to reset_requests and then replies that a reset e-mail was
        // sent; no e-mail is sent here.
        r.List("reset_requests").Add(new JObject { ["user"] = user["id"], ["email"] = email, ["date"] = DateTime.Now });
        return Reponse(true, $"Un e-mail de réinitialisation a été envoyé à {email}.");
    }

    [Query(apiQuery.Logout)]
    static object Logout(Req r)
    {
        r.Store.Tokens.Remove(r["token"]);
        return Reponse(true, "OK");
    }

    [Query(apiQuery.GetProfileEtu)]
    static object GetProfileEtu(Req r) => r.Data["profiles"]?[r.UserId];

    [Query(apiQuery.GetProfileEns)]
    static object GetProfileEns(Req r) => r.Data["profiles"]?[r.UserId];

    [Query(apiQuery.LoadConfig)]
    static object LoadConfig(Req r) => r.Data["config"];

    [Query(apiQuery.LoadAnneesUniv)]
    static object LoadAnneesUniv(Req r) =>
        r.List("annees_univ").FirstOrDefault(a => a.Value<string>("id") == r["annee"]);

    [Query(apiQuery.WriteFCMToken)]
    static object WriteFCMToken(Req r)
    {
        // This stub only stores the push token on the user record and sends nothing with it.
        r.User["fcmtoken"] = r["fcmtoken"];
        return Reponse(true, "OK");
    }

    /// <summary>Counts what is newer than the dates the app sends, for the home page badges.</summary>
    [Query(apiQuery.getNotifs)]
    static object GetNotifs(Req r)
    {
        var nbres = new List<object>();
        void Count(int type, IEnumerable<JToken> items, string dateField, string since)
        {
            int n = items.Count(i => i.Value<DateTime?>(dateField) > r.Date(since));
            if (n > 0) nbres.Add(new { type, nbre = n });
        }
        Count(1, NewsOf(r), "DateCreated", "datepost");
        foreach (var (type, list, field, since) in NotifSources)
            Count(type, list(r), field, since);
        return new { nbres };
    }

    /// <summary>Other counted lists: notiftype, the user's items, their date field, the date parameter.</summary>
    static readonly List<(int, Func<Req, IEnumerable<JToken>>, string, string)> NotifSources = new();

    /// <summary>The news addressed to the user's kind (Groupes: 0 all, 1 students, 2 teachers).</summary>
    public static IEnumerable<JToken> NewsOf(Req r) =>
        r.List("news").Where(n => n["Groupes"] is not JArray g || g.Count == 0 || g.Any(x => (int)x == 0 || (int)x == r.UserType));
}
