/*
 * The teacher's pages: exam sessions, exams and invigilation, tests and marks, teaching load, and
 * the roll call of his timetable sessions ("edt", weeks from "AllLundis"; absences stored in
 * "registre_absences").
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLDETRO.Server;

public static partial class Api
{
    /// <summary>The teacher id (PiD) of a user, from his profile.</summary>
    static string PiDOf(Req r, string user) => r.Data["profiles"]?[user]?.Value<string>("PiD");

    #region Exams
    /// <summary>The exam sessions of a year that are published for the user's kind.</summary>
    [Query(apiQuery.GetSessionsExamens)]
    static object GetSessionsExamens(Req r) =>
        r.List("sessions_examens").Where(s => s.Value<string>("annee") == r["annee"]
            && s.Value<bool>(r["type"] == "1" ? "pub_etu" : "pub_ens")).OrderBy(s => s.Value<DateTime>("date_debut"));

    /// <summary>The exams of a session that the user's teacher sets.</summary>
    [Query(apiQuery.GetExams)]
    static object GetExams(Req r) =>
        r.List("examens").Where(e => e.Value<string>("session") == r["session"] && e.Value<string>("ens") == PiDOf(r, r["user"]))
            .OrderBy(e => e.Value<DateTime>("Debut"));

    /// <summary>The teacher's invigilation slots of a session, once the session publishes them.</summary>
    [Query(apiQuery.GetJoursSUrveillace)]
    static object GetJoursSUrveillace(Req r)
    {
        var session = r.List("sessions_examens").FirstOrDefault(s => s.Value<string>("id") == r["session"]);
        if (session == null || !session.Value<bool>("pub_surv"))
            return new JArray();
        return r.List("surveillances").Where(s => s.Value<string>("session") == r["session"] && s.Value<string>("pid") == r["pid"])
            .Select(s => new { ldate = s.Value<DateTime>("ldate"), seance = s.Value<int>("seance"), pub_surv = true, absence = s.Value<bool>("absence") });
    }
    #endregion

    #region Marks
    /// <summary>The tests of the teacher's modules in a year.</summary>
    [Query(apiQuery.GetProfExams)]
    static object GetProfExams(Req r) =>
        r.List("epreuves").Where(e => e.Value<string>("Ens_id") == r["pid"] && e.Value<string>("annee") == r["annee"]);

    /// <summary>The students of the groups with their mark for the test (none yet: not concerned).</summary>
    [Query(apiQuery.NotesOfEpreuve)]
    static object NotesOfEpreuve(Req r)
    {
        var groupes = JsonConvert.DeserializeObject<List<string>>(r["groupes"] ?? "[]");
        return r.List("inscrits").Where(s => groupes.Contains(s.Value<string>("Groupe"))).OrderBy(s => s.Value<string>("Nom")).Select(s =>
        {
            var note = r.List("notes").FirstOrDefault(n => n.Value<string>("Epreuve_id") == r["epreuve"] && n.Value<string>("NCE") == s.Value<string>("NCE"));
            return new
            {
                Epreuve_id = r["epreuve"],
                NCE = s.Value<string>("NCE"),
                Nom_ETu = s.Value<string>("Nom"),
                GroupeTP = s.Value<string>("Groupe"),
                Satut = s["Statut"],
                CIN = s.Value<string>("CIN"),
                laNote = note?.Value<string>("laNote") ?? "",
                Presence = note?.Value<int>("Presence") ?? 0
            };
        });
    }
    #endregion

    #region Teaching load
    static string Hours(double h) => h.ToString("0.##", CultureInfo.InvariantCulture) + " h";

    /// <summary>
    /// The teacher's modules (hours per group times groups) and replacements (sessions of 1.5 h) of
    /// each semester, their totals, and the balance against his due load.
    /// </summary>
    [Query(apiQuery.GetProfCharge)]
    static object GetProfCharge(Req r)
    {
        var ch = r.List("charges").FirstOrDefault(c => c.Value<string>("pid") == r["pid"] && c.Value<string>("annee") == r["annee"]) ?? new JObject();
        var modules = (ch["modules"] as JArray ?? new JArray()).Select(m => new
        {
            sem = m.Value<int>("Semestre"),
            load = m.Value<double>("h_Grp") * m.Value<double>("N_Grp"),
            item = m
        }).ToList();
        var reps = (ch["remplacements"] as JArray ?? new JArray()).Select(m => new { sem = m.Value<int>("Semestre"), load = m.Value<double>("N_Sc") * 1.5, item = m }).ToList();
        object Charges(int sem) => modules.Where(m => m.sem == sem).Select(m => new
        {
            Matiere_id = m.item.Value<string>("Matiere_id"), Matiere = m.item.Value<string>("Matiere"), Semestre = sem.ToString(), Classe = m.item.Value<string>("Classe"),
            Type = m.item.Value<string>("Type"), h_Grp = m.item.Value<string>("h_Grp"), N_Grp = m.item.Value<string>("N_Grp"), Charge = Hours(m.load)
        });
        object Reps(int sem) => reps.Where(m => m.sem == sem).Select(m => new
        {
            Matiere_id = m.item.Value<string>("Matiere_id"), Matiere = m.item.Value<string>("Matiere"), Semestre = sem.ToString(), Classe = m.item.Value<string>("Classe"),
            Type = m.item.Value<string>("Type"), N_Sc = m.item.Value<string>("N_Sc"), Charge = Hours(m.load), Replaced = m.item.Value<string>("Replaced")
        });
        double Sem(int sem) => modules.Where(m => m.sem == sem).Sum(m => m.load) + reps.Where(m => m.sem == sem).Sum(m => m.load);
        double annual = Sem(1) + Sem(2), balance = annual - (ch.Value<double?>("due") ?? 0);
        return new
        {
            modules_sem1 = Charges(1), modules_sem2 = Charges(2), reps_sem1 = Reps(1), reps_sem2 = Reps(2),
            charge_sem1 = Hours(Sem(1)), charge_sem2 = Hours(Sem(2)), charge_annuelle = Hours(annual),
            balance = (balance > 0 ? "+" : "") + Hours(balance)
        };
    }
    #endregion

    #region Roll call
    /// <summary>The year record of the settings' academic year.</summary>
    static JToken Annee(Req r, string id = null) =>
        r.List("annees_univ").FirstOrDefault(a => a.Value<string>("id") == (id ?? r.Data["config"]?.Value<string>("annee_univ")));

    /// <summary>The Mondays (AllLundis) of a semester of the year, in order.</summary>
    static List<JToken> Lundis(JToken annee, int semestre) =>
        (annee?["AllLundis"]?.Children() ?? Enumerable.Empty<JToken>()).Where(l => l.Value<int>("Semestre") == semestre).OrderBy(l => l.Value<DateTime>("Date_Lundi")).ToList();

    /// <summary>Whether a timetable session (edt) takes place in week n of its semester (every week, or those listed in "semaines").</summary>
    static bool InWeek(JToken seance, int n) => seance["semaines"] is not JArray w || w.Any(x => (int)x == n);

    /// <summary>A session of a week: its timetable session and its date ("1|2026-12-14").</summary>
    static (JToken seance, DateTime date) Cell(Req r, string cid)
    {
        var parts = (cid ?? "").Split('|');
        var seance = r.List("edt").FirstOrDefault(s => s.Value<string>("id") == parts[0]);
        return (seance, parts.Length > 1 ? DateTime.ParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue);
    }

    /// <summary>The start of a timetable session on a date, from the year's Seances_semestreN ["08:30","10:00"].</summary>
    static DateTime Start(Req r, JToken seance, DateTime date)
    {
        int sc = seance.Value<int>("seance");
        var slots = Annee(r)?["Seances_semestre" + seance.Value<int>("semestre")] as JArray;
        return date + (slots != null && sc >= 1 && sc <= slots.Count ? TimeSpan.Parse((string)slots[sc - 1][0]) : TimeSpan.Zero);
    }

    /// <summary>A session can be edited from its start until registre_delai_jours days after.</summary>
    static bool Editable(Req r, JToken seance, DateTime date) =>
        Start(r, seance, date) <= DateTime.Now && DateTime.Now.Date <= date.AddDays(r.Data.Value<int?>("registre_delai_jours") ?? 7);

    /// <summary>The teacher's timetable sessions of each week of the year that have begun; the latest begun one is current.</summary>
    [Query(apiQuery.GetLesSeancesOf)]
    static object GetLesSeancesOf(Req r)
    {
        var annee = Annee(r, r["annee"]);
        var cells = (from semestre in new[] { 1, 2 }
                     from w in Lundis(annee, semestre).Select((l, i) => (l, n: i + 1))
                     from s in r.List("edt")
                     where s.Value<string>("pid") == r["pid"] && s.Value<int>("semestre") == semestre && InWeek(s, w.n)
                     let lundi = w.l.Value<DateTime>("Date_Lundi")
                     let date = lundi.AddDays(s.Value<int>("Jour") - 1)
                     let start = Start(r, s, date)
                     where start <= DateTime.Now
                     select new { w.l, s, lundi, date, start }).OrderBy(c => c.start).ToList();
        var fr = new CultureInfo("fr-FR");
        return cells.Select(c =>
        {
            string cid = c.s.Value<string>("id") + "|" + c.date.ToString("yyyy-MM-dd");
            return new
            {
                cid,
                date = c.date,
                sc = c.s.Value<int>("seance"),
                absence = r.List("registre_absences").Any(a => a.Value<string>("cid") == cid),
                current = c == cells.Last(),
                enabled = Editable(r, c.s, c.date),
                lundi = c.lundi,
                semaine = c.l.Value<string>("Titre"),
                texte = $"{c.date.ToString("ddd dd/MM", fr)} S{c.s.Value<int>("seance")} : {c.s.Value<string>("Mat_str")} ({c.s.Value<string>("Type")}, {c.s.Value<string>("Groupes")})"
            };
        });
    }

    /// <summary>
    /// The students of the session's groups: absent in this session or not, their absences in the
    /// module, and eliminated once these reach taux_elimination (a percentage) of the module's sessions of the
    /// semester for their group.
    /// </summary>
    [Query(apiQuery.GetListeEtudiants)]
    static object GetListeEtudiants(Req r)
    {
        var (seance, date) = Cell(r, r["cid"]);
        if (seance == null) return new JArray();
        var groupes = seance["groupes_id"].Values<string>().ToList();
        var module = r.List("edt").Where(s => s.Value<string>("Mat_str") == seance.Value<string>("Mat_str") && s.Value<int>("semestre") == seance.Value<int>("semestre")).ToList();
        var ids = module.Select(s => s.Value<string>("id")).ToList();
        int weeks = Lundis(Annee(r), seance.Value<int>("semestre")).Count;
        double taux = (r.Data["config"]?.Value<double?>("taux_elimination") ?? 0) / 100; // a percentage, as the student page reads it
        return r.List("inscrits").Where(s => groupes.Contains(s.Value<string>("Groupe"))).OrderBy(s => s.Value<string>("Nom")).Select(s =>
        {
            var abs = r.List("registre_absences").Where(a => a.Value<string>("NCE") == s.Value<string>("NCE") && ids.Contains(a.Value<string>("cid").Split('|')[0])).ToList();
            int total = module.Where(m => m["groupes_id"].Values<string>().Contains(s.Value<string>("Groupe")))
                .Sum(m => Enumerable.Range(1, weeks).Count(n => InWeek(m, n)));
            return new
            {
                NCE = s.Value<string>("NCE"),
                Nom = s.Value<string>("Nom"),
                Groupe = s.Value<string>("Groupe"),
                Statut = s["Statut"],
                isAbsent = abs.Any(a => a.Value<string>("cid") == r["cid"]),
                N_Absence = abs.Count,
                isElimine = taux > 0 && abs.Count >= taux * total
            };
        });
    }

    /// <summary>Replaces the absents of a session that is the teacher's and still editable.</summary>
    [Query(apiQuery.UpdateAbsence)]
    static object UpdateAbsence(Req r)
    {
        var (seance, date) = Cell(r, r["cid"]);
        if (seance == null || seance.Value<string>("pid") != PiDOf(r, r.UserId))
            return Reponse(false, "Séance inconnue.");
        if (!Editable(r, seance, date))
            return Reponse(false, "Cette séance ne peut plus être modifiée.");
        var list = r.List("registre_absences");
        foreach (var old in list.Where(a => a.Value<string>("cid") == r["cid"]).ToList())
            old.Remove();
        foreach (var nce in JsonConvert.DeserializeObject<List<string>>(r["absents"] ?? "[]"))
            list.Add(new JObject { ["cid"] = r["cid"], ["NCE"] = nce, ["saisie"] = DateTime.Now });
        return Reponse(true, "OK");
    }
    #endregion
}
