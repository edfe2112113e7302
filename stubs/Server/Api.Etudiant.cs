/*
 * The student's answers: coming exams, transcript, absences, internships and PFE, requests and
 * their messages, profile and files. The student is the signed-in user, found by the NCE of the
 * profile; units and subjects ("unites") belong to a class, exams to a group.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SOLDETRO.Server;

public static partial class Api
{
    static readonly CultureInfo EtuFr = new CultureInfo("fr-FR");

    /// <summary>Adds the student's lists to the home page counts.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void AddEtuNotifSources()
    {
        NotifSources.Add((4, r => EtuExams(r), "created", "dateexam"));
        NotifSources.Add((2, r => EtuOf(r, "etu_absences"), "date", "dateabsence"));
        NotifSources.Add((5, r => EtuOf(r, "etu_notes"), "date", "datenotes"));
        NotifSources.Add((3, r => EtuDemandes(r).SelectMany(d => d["messages"] ?? new JArray()).Where(m => m.Value<string>("user") != r.UserId), "When", "datedemande"));
    }

    static JObject EtuProfile(Req r) => r.Data["profiles"]?[r.UserId] as JObject ?? new JObject();

    static string EtuNce(Req r) => EtuProfile(r).Value<string>("NCE");

    /// <summary>The items of a list that belong to the signed-in student (field "nce").</summary>
    static IEnumerable<JToken> EtuOf(Req r, string list) =>
        EtuNce(r) is string nce ? r.List(list).Where(x => x.Value<string>("nce") == nce) : Enumerable.Empty<JToken>();

    static IEnumerable<JToken> EtuExams(Req r) =>
        r.UserType == 1 ? r.List("etu_exams").Where(x => x.Value<string>("groupe") == EtuProfile(r).Value<string>("Gid")) : Enumerable.Empty<JToken>();

    static IEnumerable<JToken> EtuDemandes(Req r) => r.List("demandes").Where(d => d.Value<string>("user_id") == r.UserId);

    static IEnumerable<(JToken unite, JToken matiere)> EtuMatieres(Req r) =>
        r.List("unites").Where(u => u.Value<string>("classe") == EtuProfile(r)["Etudes"]?.Value<string>("classe_id"))
            .SelectMany(u => u["matieres"].Select(m => (u, m)));

    static string EtuNum(double? v) => v?.ToString("0.00", CultureInfo.InvariantCulture) ?? "";

    #region Absences
    /// <summary>The absence rate of a subject, in percent of its sessions.</summary>
    static double EtuTaux(Req r, JToken matiere) =>
        100.0 * EtuOf(r, "etu_absences").Count(a => a.Value<string>("matiere") == matiere.Value<string>("id")) / Math.Max(1, matiere.Value<int>("seances"));

    static bool EtuElimine(Req r, JToken matiere) => EtuTaux(r, matiere) >= r.Data["config"].Value<double>("taux_elimination");

    static int EtuSemestreCourant(Req r)
    {
        var au = r.List("annees_univ").FirstOrDefault(a => a.Value<int>("id") == r.Data["config"].Value<int>("annee_univ"));
        var s2 = au?["Semaines_semestre2"]?.FirstOrDefault();
        return s2 != null && DateTime.Today >= s2.Value<DateTime>() ? 2 : 1;
    }

    static object EtuBilanSemestre(Req r, int semestre)
    {
        var matieres = EtuMatieres(r).Where(x => x.unite.Value<int>("semestre") == semestre).Select(x => x.matiere).ToList();
        var absences = EtuOf(r, "etu_absences").Where(a => matieres.Any(m => m.Value<string>("id") == a.Value<string>("matiere")))
            .OrderBy(a => a.Value<DateTime>("date")).ToList();
        string Nom(string id) => matieres.First(m => m.Value<string>("id") == id).Value<string>("nom");
        return new
        {
            semestre,
            absences = absences.Select(a => new
            {
                date = a.Value<DateTime>("date").ToString("dd/MM/yy"),
                laSeance = "S" + a.Value<int>("seance"),
                Type = a.Value<string>("type"),
                matiere_name = Nom(a.Value<string>("matiere")),
                ENseignant = a.Value<string>("enseignant")
            }),
            bilan = matieres.Where(m => absences.Any(a => a.Value<string>("matiere") == m.Value<string>("id"))).Select(m => new
            {
                matiere = m.Value<string>("nom"),
                taux = EtuTaux(r, m).ToString("0.##", CultureInfo.InvariantCulture),
                Elimine = EtuElimine(r, m) ? "Oui" : "Non",
                stats = absences.Where(a => a.Value<string>("matiere") == m.Value<string>("id")).GroupBy(a => a.Value<string>("type"))
                    .Select(g => new { type = g.Key, nbre = g.Count().ToString() })
            }),
            Taux_global = (100.0 * absences.Count / Math.Max(1, matieres.Sum(m => m.Value<int>("seances")))).ToString("0.##", CultureInfo.InvariantCulture)
        };
    }

    [Query(apiQuery.getAbsencesEtu)]
    static object GetAbsencesEtu(Req r) => new
    {
        current_semestre = EtuNce(r) == null ? 0 : EtuSemestreCourant(r),
        bilan_s1 = EtuBilanSemestre(r, 1),
        bilan_s2 = EtuBilanSemestre(r, 2)
    };
    #endregion

    #region Exams
    [Query(apiQuery.GetNextExams)]
    static object GetNextExams(Req r)
    {
        var matieres = EtuMatieres(r).Select(x => x.matiere).ToList();
        return EtuExams(r).Where(e => e.Value<string>("au") == r["au"] && e.Value<DateTime>("debut").Date >= DateTime.Today)
            .OrderBy(e => e.Value<DateTime>("debut")).Select(e =>
            {
                DateTime debut = e.Value<DateTime>("debut");
                int duree = e.Value<int>("duree");
                var matiere = matieres.FirstOrDefault(m => m.Value<string>("id") == e.Value<string>("matiere"));
                bool elim = matiere != null && EtuElimine(r, matiere);
                bool disp = (e["dispenses"] as JArray)?.Any(n => (string)n == EtuNce(r)) ?? false;
                return new
                {
                    id = e.Value<int>("id"),
                    Matiere = matiere?.Value<string>("nom"),
                    Mat_id = e.Value<string>("matiere"),
                    Type = e.Value<int>("type"),
                    Enseignant = e.Value<string>("enseignant"),
                    Debut = debut,
                    Duree = duree,
                    Duree_str = $"{duree / 60}h{duree % 60:00}",
                    Salle = e.Value<string>("salle"),
                    date = debut.Date,
                    ladate = debut.ToString("dddd dd/MM/yyyy", EtuFr),
                    elim,
                    disp,
                    rq = disp ? "D" : elim ? "E" : "",
                    horaire = debut.ToString("HH:mm"),
                    epreuve = ((TypeEpreuve)e.Value<int>("type")).ToString()
                };
            }).ToList();
    }

    /// <summary>The names of the app's TypeExam values.</summary>
    enum TypeEpreuve { DS = 1, Examen, Controle, TP, Oral, test, DC, PFE, Autre, Expose, Exercice, Autre_presentielle, Projet }
    #endregion

    #region Transcript
    /// <summary>A subject's average: its tests weighted, the resit replacing the exam when given; null while a mark is missing.</summary>
    static double? EtuMoyenne(JToken matiere, Dictionary<string, double> notes, bool controle)
    {
        var epreuves = matiere["epreuves"].Where(e => e.Value<int>("type") != (int)TypeEpreuve.Controle).ToList();
        var resit = matiere["epreuves"].FirstOrDefault(e => e.Value<int>("type") == (int)TypeEpreuve.Controle);
        double total = 0, coeffs = 0;
        foreach (var e in epreuves)
        {
            string id = controle && e.Value<int>("type") == (int)TypeEpreuve.Examen && resit != null && notes.ContainsKey(resit.Value<string>("id")) ? resit.Value<string>("id") : e.Value<string>("id");
            if (!notes.TryGetValue(id, out double note)) return null;
            total += note * e.Value<double>("coeff");
            coeffs += e.Value<double>("coeff");
        }
        return coeffs == 0 ? null : total / coeffs;
    }

    static double? EtuWeighted(IEnumerable<(double? value, double coeff)> items)
    {
        var list = items.ToList();
        if (list.Count == 0 || list.Any(x => x.value == null)) return null;
        return list.Sum(x => x.value.Value * x.coeff) / list.Sum(x => x.coeff);
    }

    [Query(apiQuery.getReleveNotes)]
    static object GetReleveNotes(Req r)
    {
        var notes = EtuOf(r, "etu_notes").ToDictionary(n => n.Value<string>("epreuve"), n => n.Value<double>("note"));
        var unites = EtuMatieres(r).GroupBy(x => x.unite, x => x.matiere).ToList();
        double? Unite(IGrouping<JToken, JToken> u, bool c) => EtuWeighted(u.Select(m => (EtuMoyenne(m, notes, c), m.Value<double>("coeff"))));
        double? Moy(bool c) => EtuWeighted(unites.Select(u => (Unite(u, c), u.Key.Value<double>("coeff"))));
        object Session(bool c)
        {
            double credits = unites.Sum(u => Unite(u, c) >= 10 ? u.Key.Value<double>("credits")
                : u.Where(m => EtuMoyenne(m, notes, c) >= 10).Sum(m => m.Value<double>("credits")));
            return new { moyenne_generale = EtuNum(Moy(c)), total_credits = credits.ToString(CultureInfo.InvariantCulture), resultat = Moy(c) >= 10 ? "Admis" : c ? "Redouble" : "Ajourné" };
        }
        var delib = EtuOf(r, "deliberations").FirstOrDefault() ?? new JObject();
        bool valideP = delib.Value<bool?>("delib_p_valide") ?? false, valideC = delib.Value<bool?>("delib_c_valide") ?? false;
        // In this stub afficher_notes_p_s1 and afficher_notes_p_s2 are always true, whatever the
        // deliberation says; only afficher_notes_r follows the validated resit deliberation.
        return new
        {
            nce = EtuNce(r),
            au = r.Data["config"].Value<string>("au_resultats"),
            session = valideC ? 1 : 0,
            Resultats = new
            {
                resultat_principale = Session(false),
                resultat_controle = Session(true),
                date_delib_p = delib.Value<string>("date_delib_p"),
                date_delib_c = delib.Value<string>("date_delib_c"),
                delib_p_valide = valideP,
                delib_c_valide = valideC,
                afficher_notes_p_s1 = true,
                afficher_notes_p_s2 = true,
                afficher_notes_r = valideC,
                isAdmis_p = valideP && Moy(false) >= 10,
                isAjourne = valideP && !(Moy(false) >= 10),
                isAdmis_c = valideC && Moy(true) >= 10
            },
            Mats = unites.SelectMany(u => u.Select(m => new
            {
                Classe_id = u.Key.Value<string>("classe"),
                Unite_id = u.Key.Value<string>("id"),
                Unite_Nom = u.Key.Value<string>("nom"),
                Unite_Semestre = u.Key.Value<int>("semestre"),
                Unite_Ordre = u.Key.Value<int>("ordre"),
                Unite_Coeff = u.Key.Value<string>("coeff"),
                Unite_Credits = u.Key.Value<string>("credits"),
                Matiere_id = m.Value<string>("id"),
                Matiere_Nom = m.Value<string>("nom"),
                Matiere_Coeff = m.Value<string>("coeff"),
                Matiere_Credits = m.Value<string>("credits"),
                Regime = m.Value<string>("regime"),
                epreuves = m["epreuves"].Select(e => new
                {
                    epreuve = ((TypeEpreuve)e.Value<int>("type")).ToString(),
                    note = notes.TryGetValue(e.Value<string>("id"), out double n) ? EtuNum(n) : "",
                    Coeff = e.Value<string>("coeff"),
                    isRattrapage = e.Value<int>("type") == (int)TypeEpreuve.Controle
                }),
                moyenne = new { Matiere_id = m.Value<string>("id"), Moyenne_principale = EtuNum(EtuMoyenne(m, notes, false)), Moyenne_Controle = EtuNum(EtuMoyenne(m, notes, true)) },
                moyenne_unite = new { Unite_id = u.Key.Value<string>("id"), Moyenne_principale = EtuNum(Unite(u, false)), Moyenne_Controle = EtuNum(Unite(u, true)) },
                aRefaire = EtuMoyenne(m, notes, false) < 10
            }))
        };
    }
    #endregion

    #region Internships and PFE
    [Query(apiQuery.getStage)]
    static object GetStage(Req r)
    {
        var stage = EtuOf(r, "stages").FirstOrDefault(s => s.Value<string>("type") == r["type"]) as JObject;
        if (stage == null) return new { existe = false };
        var answer = (JObject)stage.DeepClone();
        answer["existe"] = true;
        return answer;
    }

    [Query(apiQuery.GetPFE)]
    static object GetPFE(Req r)
    {
        var pfe = EtuOf(r, "pfes").FirstOrDefault() as JObject;
        if (pfe == null) return new { existe = false };
        var answer = (JObject)pfe.DeepClone();
        answer["existe"] = true;
        var last = pfe["depots"]?.OrderBy(d => d.Value<DateTime>("date")).LastOrDefault();
        if (last != null)
        {
            var depot = (JObject)last.DeepClone();
            depot["laDate"] = last.Value<DateTime>("date").ToString("dd/MM/yyyy");
            answer["lastdepot"] = depot;
        }
        return answer;
    }
    #endregion

    #region Requests
    static JObject EtuDemande(Req r) =>
        EtuDemandes(r).FirstOrDefault(d => d.Value<string>("id") == r["demande"]) as JObject;

    [Query(apiQuery.GetDemandes)]
    static object GetDemandes(Req r) => EtuDemandes(r).Select(d =>
    {
        var answer = (JObject)d.DeepClone();
        answer.Remove("messages");
        answer["htmlContent"] = $"<h3>{d.Value<string>("modele_name")}</h3>" + string.Concat(
            (d["flds"] ?? new JArray()).Select(f => $"<p><b>{f.Value<string>("field_name")} :</b> {f.Value<string>("value")}</p>"));
        return answer;
    }).ToList();

    [Query(apiQuery.GetMessagesDemande)]
    static object GetMessagesDemande(Req r) =>
        (EtuDemande(r)?["messages"] ?? new JArray()).Select(m => new
        {
            Who = m.Value<string>("user") == r.UserId ? "me" : m.Value<string>("Who"),
            Message = m.Value<string>("Message"),
            When = m.Value<DateTime>("When")
        }).ToList();

    [Query(apiQuery.UpdateDateViewDemande)]
    static object UpdateDateViewDemande(Req r)
    {
        if (EtuDemande(r) is not JObject d) return Reponse(false, "Demande introuvable.");
        d["owner_last_visit"] = DateTime.Now;
        return Reponse(true, "OK");
    }

    [Query(apiQuery.addDemandeMessage)]
    static object AddDemandeMessage(Req r)
    {
        if (EtuDemande(r) is not JObject d) return Reponse(false, "Demande introuvable.");
        if (string.IsNullOrWhiteSpace(r["message"])) return Reponse(false, "Message vide.");
        var messages = (JArray)(d["messages"] ??= new JArray());
        messages.Add(new JObject { ["user"] = r.UserId, ["Who"] = r.User.Value<string>("username"), ["Message"] = r["message"], ["When"] = r.Date("date") });
        d["updated"] = DateTime.Now;
        return Reponse(true, "OK");
    }

    [Query(apiQuery.delDemande)]
    static object DelDemande(Req r)
    {
        if (EtuDemande(r) is not JObject d) return Reponse(false, "Demande introuvable.");
        if (d.Value<int>("statut") != 0 || (DateTime.Now - d.Value<DateTime>("created")).TotalHours >= 48)
            return Reponse(false, "Cette demande ne peut plus être annulée.");
        d.Remove();
        return Reponse(true, "OK");
    }
    #endregion

    #region Profile
    [Query(apiQuery.updateEtuProfile)]
    static object UpdateEtuProfile(Req r)
    {
        var profile = EtuProfile(r);
        if (profile.Value<string>("CIN") != r["cin"]) return Reponse(false, "CIN incorrect.");
        profile.Merge(JObject.Parse(r["profile"]), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
        return Reponse(true, "OK");
    }
    #endregion
}
