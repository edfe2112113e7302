/*
 * QR-code grading and PFE deposit: checks a scanned exam copy code (a teacher may grade only the
 * copies of their own tests), stores the marks entered, lists them by group, checks a PFE deposit
 * code and records its final deposit.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SOLDETRO.Server;

public static partial class Api
{
    static JObject Copie(Req r, string code) =>
        r.List("qr_copies").Children<JObject>().FirstOrDefault(c => c.Value<string>("code") == code);

    static JObject Epreuve(Req r, string id) =>
        r.List("qr_epreuves").Children<JObject>().FirstOrDefault(e => e.Value<string>("id") == id);

    /// <summary>Teachers grade only their own tests (by PiD); staff grade any test.</summary>
    static bool MayGrade(Req r, JObject epreuve) =>
        r.UserType == 3 || r.UserType == 2 && epreuve?.Value<string>("pid") == r.Data["profiles"]?[r.UserId]?.Value<string>("PiD");

    static JObject ProfileByNce(Req r, string nce) =>
        (r.Data["profiles"] as JObject)?.Properties().Select(p => p.Value as JObject).FirstOrDefault(p => p?.Value<string>("NCE") == nce);

    static string FullName(JObject profile) =>
        profile == null ? "" : CultureInfo.GetCultureInfo("fr-FR").TextInfo.ToTitleCase($"{profile.Value<string>("Prenom")} {profile.Value<string>("Nom")}");

    static JObject NoteSaisie(Req r, string epreuve, string nce) =>
        r.List("notes_saisies").Children<JObject>().FirstOrDefault(n => n.Value<string>("epreuve") == epreuve && n.Value<string>("nce") == nce);

    static string GroupName(JObject epreuve, int groupe) =>
        epreuve["groupes"]?.FirstOrDefault(g => g.Value<int>("id") == groupe)?.Value<string>("name") ?? groupe.ToString();

    [Query(apiQuery.checkQRResult)]
    static object CheckQRResult(Req r)
    {
        var copie = Copie(r, r["code"]);
        var epreuve = Epreuve(r, copie?.Value<string>("epreuve"));
        var erreurs = new List<string>();
        if (copie == null || epreuve == null)
            erreurs.Add($"Code inconnu : {r["code"]}");
        else if (!MayGrade(r, epreuve))
            erreurs.Add("Cette copie appartient à une épreuve d'un autre enseignant.");
        if (erreurs.Count > 0)
            return new { isValid = false, erreurs };
        string nce = copie.Value<string>("nce");
        var student = ProfileByNce(r, nce);
        var saved = NoteSaisie(r, epreuve.Value<string>("id"), nce);
        int groupe = copie.Value<int>("groupe");
        return new
        {
            isValid = true,
            erreurs,
            epreuve_id = epreuve.Value<string>("id"),
            epreuve = epreuve.Value<string>("epreuve"),
            epreuve_saved = $"{epreuve.Value<string>("epreuve")} ({epreuve.Value<string>("classe")})",
            classe = epreuve.Value<string>("classe"),
            code = copie.Value<string>("code"),
            note = saved?.Value<string>("note") ?? "",
            presence = saved?.Value<string>("presence") ?? "",
            cb = saved?.Value<string>("presence") == "3",
            etudiant = FullName(student),
            nce,
            cin = student?.Value<string>("CIN") ?? "",
            groupe_id = groupe,
            groupe = GroupName(epreuve, groupe),
            enseignant = epreuve.Value<string>("enseignant")
        };
    }

    /// <summary>Stores a mark (0 to 20, or a blank copy: presence 3 without mark) of a copy of the test.</summary>
    [Query(apiQuery.saveNote)]
    static object SaveNote(Req r)
    {
        var epreuve = Epreuve(r, r["epreuve"]);
        string nce = r["nce"], note = r["note"] ?? "", presence = r["presence"];
        if (epreuve == null || !r.List("qr_copies").Any(c => c.Value<string>("epreuve") == r["epreuve"] && c.Value<string>("nce") == nce))
            return Reponse(false, "Copie inconnue.");
        if (!MayGrade(r, epreuve))
            return Reponse(false, "Cette copie appartient à une épreuve d'un autre enseignant.");
        bool blank = presence == "3";
        if (!blank && !(double.TryParse(note, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) && value >= 0 && value <= 20))
            return Reponse(false, "La note doit être entre 0 et 20.");
        var saved = NoteSaisie(r, r["epreuve"], nce);
        if (saved == null)
            r.List("notes_saisies").Add(saved = new JObject { ["epreuve"] = r["epreuve"], ["nce"] = nce });
        saved["note"] = blank ? "" : note;
        saved["presence"] = presence;
        saved["groupe"] = int.Parse(r["groupe"]);
        saved["user"] = r.UserId;
        saved["date"] = DateTime.Now;
        return Reponse(true, "OK");
    }

    /// <summary>The marks entered for a test, by group, each with its copy code and the student.</summary>
    [Query(apiQuery.GetNotesSaisies)]
    static object GetNotesSaisies(Req r)
    {
        var epreuve = Epreuve(r, r["epreuve"]);
        if (!MayGrade(r, epreuve))
            return new JArray();
        var copies = r.List("qr_copies").Where(c => c.Value<string>("epreuve") == r["epreuve"]).ToList();
        return r.List("notes_saisies").Children<JObject>().Where(n => n.Value<string>("epreuve") == r["epreuve"])
            .Select(n => (n, copie: copies.FirstOrDefault(c => c.Value<string>("nce") == n.Value<string>("nce"))))
            .GroupBy(x => x.n.Value<int>("groupe"))
            .OrderBy(g => g.Key)
            .Select(g => new
            {
                ExamGroup = GroupName(epreuve, g.Key),
                ExamNotes = g.OrderBy(x => x.copie?.Value<string>("code")).Select(x =>
                {
                    var student = ProfileByNce(r, x.n.Value<string>("nce"));
                    bool blank = x.n.Value<string>("presence") == "3";
                    return new
                    {
                        note = x.n.Value<string>("note"),
                        presence = x.n.Value<string>("presence"),
                        nom = FullName(student),
                        nce = x.n.Value<string>("nce"),
                        cin = student?.Value<string>("CIN") ?? "",
                        groupe = GroupName(epreuve, g.Key),
                        code = x.copie?.Value<string>("code"),
                        note_presence = blank ? "CB" : x.n.Value<string>("note"),
                        forecolor = blank ? "#FF0000" : "#000000"
                    };
                }).ToList()
            }).ToList();
    }

    static JObject Depot(Req r, string code) =>
        r.List("pfe_depots").Children<JObject>().FirstOrDefault(d => d.Value<string>("code") == code);

    /// <summary>A decision: 1 accepted (green), -1 refused (red), else pending (orange).</summary>
    static (string text, string color) Decision(int? value, string yes, string no, string wait) =>
        value == 1 ? (yes, "#008000") : value == -1 ? (no, "#FF0000") : (wait, "#FFA500");

    [Query(apiQuery.checkQRDepotPFE)]
    static object CheckQRDepotPFE(Req r)
    {
        var depot = Depot(r, r["code"]);
        if (depot == null)
            return new { isValid = false, erreurs = new[] { $"Code inconnu : {r["code"]}" } };
        var enc = Decision(depot.Value<int?>("enc_dec"), "✔", "✘", "…");
        var rapp = Decision(depot.Value<int?>("rapp_dec"), "✔", "✘", "…");
        var comm = Decision(depot.Value<int?>("comm_dec"), "Dépôt autorisé", "Dépôt refusé", "En attente");
        return new
        {
            isValid = true,
            erreurs = new string[0],
            code = depot.Value<string>("code"),
            code_PFE = depot.Value<string>("code_PFE"),
            date_depot = depot.Value<DateTime?>("date_depot")?.ToString("dd/MM/yyyy") ?? "Non déposé",
            sujet = depot.Value<string>("sujet"),
            filiere = depot.Value<string>("filiere"),
            rapporteur = depot.Value<string>("rapporteur"),
            encadreur = depot.Value<string>("encadreur"),
            etudiants = string.Join(", ", depot["etudiants"].Select(nce => FullName(ProfileByNce(r, (string)nce)))),
            enc_dec = enc.text,
            enc_clr = enc.color,
            rapp_dec = rapp.text,
            rapp_clr = rapp.color,
            comm_dec = comm.text,
            comm_clr = comm.color
        };
    }

    [Query(apiQuery.saveDepotFinal)]
    static object SaveDepotFinal(Req r)
    {
        var depot = Depot(r, r["code"]);
        if (depot == null)
            return Reponse(false, "Code inconnu.");
        depot["date_depot"] = DateTime.Today;
        depot["depot_user"] = r.UserId;
        return Reponse(true, "OK");
    }
}
