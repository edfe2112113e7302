/*
 * The teacher's absences and their make-up sessions, and his profile. The timetable is "edt", as the
 * timetable page reads it (slots a day from the year's Seances_semestreN, rooms by name); make-up
 * sessions are kept in "seances" (date, seance, pid, groupes, salle id, the id of the absence).
 * Rooms are "salles"; teaching absences "absences_ens", invigilation absences "absences_surv",
 * leaves "conges_ens", specialties "specialites".
 */
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SOLDETRO.Server;

public static partial class Api
{
    static readonly string[] Jours = { "Dimanche", "Lundi", "Mardi", "Mercredi", "Jeudi", "Vendredi", "Samedi" };
    /// <summary>The data list of each table the app names.</summary>
    static readonly Dictionary<string, string> Tables = new() { ["sg_seances"] = "seances" };

    static string PiD(Req r) => r.Data["profiles"]?[r.UserId]?.Value<string>("PiD");

    static JObject Salle(Req r, int id) => r.List("salles").Children<JObject>().FirstOrDefault(s => s.Value<int>("id") == id);

    static List<string> Groupes(JToken s) => (s["groupes_id"] ?? s["groupes"])?.Values<string>().ToList() ?? new List<string>();

    /// <summary>The sessions a day of the absence's semester, from its year's Seances_semestreN.</summary>
    static int SlotsPerDay(Req r, JObject abs) => (Annee(r, abs.Value<string>("annee"))?["Seances_semestre" + abs.Value<int>("sem")] as JArray)?.Count ?? 0;

    /// <summary>The sessions held on a date in a slot: those of the timetable in that week of the absence's semester, and make-up ones.</summary>
    static IEnumerable<JObject> SessionsAt(Req r, JObject abs, DateTime date, int seance)
    {
        int n = Lundis(Annee(r, abs.Value<string>("annee")), abs.Value<int>("sem")).Count(l => l.Value<DateTime>("Date_Lundi") <= date);
        return r.List("edt").Children<JObject>().Where(s => s.Value<int>("semestre") == abs.Value<int>("sem") && s.Value<int>("Jour") == (int)date.DayOfWeek && InWeek(s, n))
            .Concat(r.List("seances").Children<JObject>().Where(s => s.Value<DateTime>("date").Date == date.Date)).Where(s => s.Value<int>("seance") == seance);
    }

    static bool Busy(IEnumerable<JObject> sessions, string pid, List<string> groupes) =>
        sessions.Any(s => s.Value<string>("pid") == pid || Groupes(s).Intersect(groupes).Any());

    static List<JObject> FreeRooms(Req r, IEnumerable<JObject> sessions) =>
        r.List("salles").Children<JObject>().Where(room => !sessions.Any(s => (string)s["salle"] == (string)room["id"] || (string)s["salle"] == (string)room["nom"])).ToList();

    /// <summary>Adds the teacher's absences to the home page counts.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void AddEnsNotifSources() =>
        NotifSources.Add((2, r => r.List("absences_ens").Where(a => a.Value<string>("pid") == PiD(r)), "date", "dateabsence"));

    static JObject Absence(Req r, string id) =>
        r.List("absences_ens").Children<JObject>().FirstOrDefault(a => a.Value<string>("id") == id && a.Value<string>("pid") == PiD(r));

    [Query(apiQuery.GetEnsAbs)]
    static object GetEnsAbs(Req r)
    {
        string pid = r["pid"];
        var ens = r.List("absences_ens").Children<JObject>()
            .Where(a => a.Value<string>("pid") == pid && a.Value<string>("annee") == r["annee"])
            .OrderBy(a => a.Value<DateTime>("date"))
            .Select(a =>
            {
                var ratt = r.List("seances").Children<JObject>().FirstOrDefault(s => s.Value<string>("absence") == a.Value<string>("id"));
                return new
                {
                    id = a.Value<string>("id"),
                    sem = a.Value<int>("sem"),
                    date = a.Value<DateTime>("date").ToString("dd/MM/yyyy"),
                    seance = a.Value<string>("seance"),
                    cours = a.Value<string>("cours"),
                    matiere = a.Value<string>("matiere"),
                    Calendrier_id = a.Value<int>("Calendrier_id"),
                    groupes = a.Value<string>("groupes"),
                    grps_ids = a.Value<string>("grps_ids"),
                    justifie = string.IsNullOrEmpty(a.Value<string>("motif")) ? "Non" : "Oui",
                    motif = a.Value<string>("motif") ?? "",
                    remplacant = a.Value<string>("remplacant") ?? "",
                    rattrapage = ratt == null ? "Non" : "Oui",
                    rid = ratt?.Value<string>("id") ?? "",
                    rdate = ratt?.Value<DateTime>("date") ?? new DateTime(1900, 1, 1),
                    rSeance = ratt?.Value<int>("seance") ?? 0,
                    rSalle = ratt == null ? new JObject() : Salle(r, ratt.Value<int>("salle"))
                };
            }).ToList();
        var survs = r.List("absences_surv").Children<JObject>().Where(a => a.Value<string>("pid") == pid)
            .Select((a, i) => new
            {
                id = i + 1,
                N = (i + 1).ToString(),
                session = a.Value<string>("session"),
                date = a.Value<DateTime>("date").ToString("dd/MM/yyyy"),
                seances = string.Join(", ", a["seances"].Values<string>()),
                justifie = string.IsNullOrEmpty(a.Value<string>("motif")) ? "Non" : "Oui"
            }).ToList();
        var conges = r.List("conges_ens").Children<JObject>().Where(c => c.Value<string>("pid") == pid)
            .Select((c, i) => new
            {
                id = i + 1,
                N = (i + 1).ToString(),
                Motif = c.Value<string>("motif"),
                NJours = (c.Value<DateTime>("reprise") - c.Value<DateTime>("debut")).Days + " j",
                From = c.Value<DateTime>("debut").ToString("dd/MM/yyyy"),
                Reprise = c.Value<DateTime>("reprise").ToString("dd/MM/yyyy")
            }).ToList();
        return new { Ens = ens, Survs = survs, Conges = conges };
    }

    /// <summary>The slots of the week where neither the teacher nor the groups have a session, with the rooms free then.</summary>
    [Query(apiQuery.FreeSeances)]
    static object FreeSeances(Req r)
    {
        var abs = Absence(r, r["absence"]);
        if (abs == null) return new JArray();
        var groupes = (r["groupes"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        var free = new List<object>();
        int slots = SlotsPerDay(r, abs);
        for (var date = r.Date("lundi").Date; date.DayOfWeek != DayOfWeek.Sunday; date = date.AddDays(1))
            for (int seance = 1; seance <= slots; seance++)
            {
                var sessions = SessionsAt(r, abs, date, seance).ToList();
                var rooms = FreeRooms(r, sessions);
                if (date > DateTime.Today && !Busy(sessions, r["pid"], groupes) && rooms.Count > 0)
                    free.Add(new { ladate = date, seance, Titre = $"{Jours[(int)date.DayOfWeek]} {date:dd/MM} - Séance {seance}", salleslibres = rooms });
            }
        return free;
    }

    [Query(apiQuery.GetMaxId)]
    static object GetMaxId(Req r) =>
        r.List(Tables.GetValueOrDefault(r["table"], r["table"])).Select(x => x.Value<int?>(r["field"]) ?? 0).DefaultIfEmpty(0).Max();

    /// <summary>Stores a make-up session once the slot is still free for the teacher, the groups and the room.</summary>
    [Query(apiQuery.addRattrapage)]
    static object AddRattrapage(Req r)
    {
        var abs = Absence(r, r["absence"]);
        if (abs == null) return Reponse(false, "Absence inconnue.");
        if (r.List("seances").Any(s => s.Value<string>("absence") == r["absence"]))
            return Reponse(false, "Un rattrapage est déjà programmé pour cette absence.");
        DateTime date = r.Date("date").Date;
        int seance = int.Parse(r["seance"]), salle = int.Parse(r["salle"]);
        var groupes = abs.Value<string>("grps_ids").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        var sessions = SessionsAt(r, abs, date, seance).ToList();
        if (seance < 1 || seance > SlotsPerDay(r, abs) || Busy(sessions, abs.Value<string>("pid"), groupes) || !FreeRooms(r, sessions).Any(s => s.Value<int>("id") == salle))
            return Reponse(false, "Ce créneau n'est plus libre.");
        r.List("seances").Add(new JObject
        {
            ["id"] = int.Parse(r["rid"]),
            ["date"] = date,
            ["seance"] = seance,
            ["pid"] = abs["pid"],
            ["groupes"] = new JArray(groupes),
            ["salle"] = salle,
            ["matiere"] = abs["matiere"],
            ["absence"] = abs["id"]
        });
        return Reponse(true, "OK");
    }

    /// <summary>Cancels a make-up session of the teacher that is more than five days away.</summary>
    [Query(apiQuery.delRattrapage)]
    static object DelRattrapage(Req r)
    {
        var ratt = r.List("seances").Children<JObject>().FirstOrDefault(s => s.Value<string>("id") == r["rid"] && s["absence"] != null && s.Value<string>("pid") == PiD(r));
        if (ratt == null) return Reponse(false, "Rattrapage inconnu.");
        if (DateTime.Today.AddDays(5) >= ratt.Value<DateTime>("date"))
            return Reponse(false, "Ce rattrapage est trop proche pour être annulé.");
        ratt.Remove();
        return Reponse(true, "OK");
    }

    [Query(apiQuery.LoadSpecialites)]
    static object LoadSpecialites(Req r) => r.List("specialites");

    /// <summary>Writes the fields of the profile the teacher sends into his stored profile.</summary>
    [Query(apiQuery.updateEnsProfile)]
    static object UpdateEnsProfile(Req r)
    {
        if (r.UserType != 2 || r.Data["profiles"]?[r.UserId] is not JObject stored)
            return Reponse(false, "Profil inconnu.");
        var sent = JObject.Parse(r["profile"]);
        sent.Remove("FullName");
        sent.Remove("PiD");
        stored.Merge(sent, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
        return Reponse(true, "OK");
    }

    /// <summary>Deletes an uploaded file (a path under useruploads).</summary>
    [Query(apiQuery.delFile)]
    static object DelFile(Req r)
    {
        string root = Path.GetFullPath(Path.Combine(r.Store.UploadDir, "useruploads")) + Path.DirectorySeparatorChar;
        string path = Path.GetFullPath(Path.Combine(r.Store.UploadDir, (r["file"] ?? "").TrimStart('/')));
        if (!path.StartsWith(root) || !File.Exists(path))
            return Reponse(false, "Fichier introuvable.");
        File.Delete(path);
        return Reponse(true, "OK");
    }
}
