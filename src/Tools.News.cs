/*
 * News, the university calendar and the timetable: the pages' calls to the web service and the
 * week, slot and day lists that the timetable is drawn from.
 */
using SOLDETRO.Models;

namespace SOLDETRO;

public static partial class Tools
{
    #region News
    /// <summary>How many news the page shows first, and how many each load at the end of the list adds.</summary>
    public static int NNews = 10;
    public static int NewNews = 10;
    /// <summary>The date of the oldest news loaded: the next load takes the ones before it.</summary>
    public static DateTime StartDate = DateTime.Now;

    /// <summary>The user's news published before a date, newest first; moves StartDate to the oldest one.</summary>
    public static List<NewsItem> GetNews(UserInfos user, int nbre, DateTime before)
    {
        var news = Query<List<NewsItem>>(apiQuery.GetNews, ("user", user.id), ("nbre", nbre), ("date", before));
        foreach (var n in news)
        {
            n.Time1 = n.DateCreated.ToString("dd/MM");
            n.Time2 = n.DateCreated.ToString("yyyy");
        }
        if (news.Count > 0)
            StartDate = news[news.Count - 1].DateCreated;
        return news;
    }
    #endregion

    #region University calendar
    public static List<CalItem> GetCalUniv(UserInfos user, int au) =>
        Query<List<CalItem>>(apiQuery.GetCalUniv, ("user", user.id), ("au", au));
    #endregion

    #region Timetable
    /// <summary>The days of the timetable's columns; a session's Jour counts them from 1 (Monday).</summary>
    public static List<string> Jours = new List<string> { "Lundi", "Mardi", "Mercredi", "Jeudi", "Vendredi", "Samedi" };

    /// <summary>The Monday of the current week.</summary>
    public static DateTime LundiEnCours() => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

    /// <summary>The cells of the week's timetable: the student's group's sessions, or the teacher's.</summary>
    public static List<Cellule> GetTableOF(UserInfos user, Lundi lundi)
    {
        bool ens = user.Type == TypeUser.Enseignant;
        var seances = ens
            ? Query<List<Seance>>(apiQuery.GetEnsEdT, ("pid", user.Profile_Ens.PiD), ("lundi", lundi.Date_Lundi), ("semestre", lundi.Semestre))
            : Query<List<Seance>>(apiQuery.GetEtuEdT, ("gid", user.Profile_Etu.Gid), ("lundi", lundi.Date_Lundi), ("semestre", lundi.Semestre));
        return seances.Select(s => new Cellule
        {
            jour = s.Creneau.Jour,
            seance = s.Creneau.seance,
            Texte = s.Mat_str + "\n" + s.Type + (ens ? " " + s.Groupes : "") + "\n" + s.salle,
            clr_bck = s.Type == "CM" ? Color.FromArgb("#FFCFE2FF") : s.Type == "TD" ? Color.FromArgb("#FFD4F4DD") : Color.FromArgb("#FFFFE5B4"),
            clr_for = Colors.Black
        }).ToList();
    }

    /// <summary>The slot hours (start, end) of the week: Ramadan's, else its semester's.</summary>
    public static List<string[]> GetLesSeances(Lundi lundi, DateTime debut) =>
        debut >= AU.Date_Debut_Ramadan && debut <= AU.Date_Fin_Ramadan ? AU.Seances_Ramadan
        : lundi.Semestre == 2 ? AU.Seances_semestre2 : AU.Seances_semestre1;
    #endregion
}
