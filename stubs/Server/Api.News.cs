/*
 * News, the university calendar and the timetable.
 */
using Newtonsoft.Json.Linq;

namespace SOLDETRO.Server;

public static partial class Api
{
    /// <summary>The user's news published before the date sent, newest first, as many as asked.</summary>
    [Query(apiQuery.GetNews)]
    static object GetNews(Req r) =>
        NewsOf(r).Where(n => n.Value<DateTime>("DateCreated") < r.Date("date"))
            .OrderByDescending(n => n.Value<DateTime>("DateCreated")).Take(int.Parse(r["nbre"]));

    /// <summary>The events of the academic year for the user's kind (Groupes: 0 all, else user types), with their dates as text.</summary>
    [Query(apiQuery.GetCalUniv)]
    static object GetCalUniv(Req r) =>
        r.List("calendrier_univ").Where(e => e.Value<string>("au") == r["au"] && e["Groupes"].Any(g => (int)g == 0 || (int)g == r.UserType))
            .Select(e =>
            {
                var ev = (JObject)e.DeepClone();
                DateTime from = e.Value<DateTime>("dfrom"), to = e.Value<DateTime>("dto");
                ev["Dates"] = from == to ? from.ToString("dd/MM/yyyy") : from.ToString("dd/MM/yyyy") + " - " + to.ToString("dd/MM/yyyy");
                return ev;
            });

    [Query(apiQuery.GetEtuEdT)]
    static object GetEtuEdT(Req r) => Seances(r, e => e["groupes_id"].Any(g => (string)g == r["gid"]));

    [Query(apiQuery.GetEnsEdT)]
    static object GetEnsEdT(Req r) => Seances(r, e => e.Value<string>("pid") == r["pid"]);

    /// <summary>
    /// The sessions of the week of the Monday sent: those of its semester (every week, or the week numbers
    /// listed in "semaines"), dated in that week (Jour 1 is Monday).
    /// </summary>
    static object Seances(Req r, Func<JToken, bool> mine)
    {
        DateTime lundi = r.Date("lundi");
        int semestre = int.Parse(r["semestre"]);
        int n = r.List("annees_univ").SelectMany(a => a["AllLundis"]?.Children() ?? Enumerable.Empty<JToken>())
            .Where(l => l.Value<int>("Semestre") == semestre).Select(l => l.Value<DateTime>("Date_Lundi")).Distinct().Count(d => d <= lundi);
        return r.List("edt").Where(e => e.Value<int>("semestre") == semestre && mine(e) && InWeek(e, n))
            .Select(e => new
            {
                id = e["id"], Mat_str = e["Mat_str"], Type = e["Type"], salle = e["salle"], groupes_id = e["groupes_id"], Groupes = e["Groupes"], semaine = n,
                Creneau = new { Jour = e["Jour"], seance = e["seance"], date = lundi.AddDays(e.Value<int>("Jour") - 1) }
            }).ToList();
    }
}
