/*
 * The teacher's pages: exam sessions, his exams and invigilation days, his modules' tests and their
 * marks, his teaching load, and the roll call of his sessions.
 */
using SOLDETRO.Models;

namespace SOLDETRO;

public static partial class Tools
{
    #region Exams
    public static List<SessionExamens> GetSessionsExamens(TypeUser type, int annee) =>
        Query<List<SessionExamens>>(apiQuery.GetSessionsExamens, ("type", type), ("annee", annee));

    /// <summary>The session going on or the next one to come; the last one once all are over.</summary>
    public static SessionExamens GetNextSession(List<SessionExamens> sessions) =>
        sessions.Where(s => s.date_fin.Date >= DateTime.Today).OrderBy(s => s.date_debut).FirstOrDefault() ?? sessions.LastOrDefault();

    public static List<Exam> GetExamsOf(UserInfos user, int session) =>
        Query<List<Exam>>(apiQuery.GetExams, ("user", user.id), ("session", session));

    public static List<Surveillance> GetJoursSUrveillace(string pid, int session) =>
        Query<List<Surveillance>>(apiQuery.GetJoursSUrveillace, ("pid", pid), ("session", session));
    #endregion

    #region Marks
    public static List<ModuleExam> ProfExams = new List<ModuleExam>();

    public static Task<List<ModuleExam>> GetProfExamsof(string pid) => Task.Run(() =>
        Query<List<ModuleExam>>(apiQuery.GetProfExams, ("pid", pid), ("annee", Configs.annee_univ)));

    public static List<Note> NotesOfEpreuve(string epreuve, List<string> groupes) =>
        Query<List<Note>>(apiQuery.NotesOfEpreuve, ("epreuve", epreuve), ("groupes", groupes));

    /// <summary>The mark to show, the exemption to show, and 1 when the row is shown in red (absent, blank copy, eliminated).</summary>
    public static (string, string, int) CNote(Note n) => n.Presence switch
    {
        Presence.Absent => ("Abs.", "", 1),
        Presence.Copie_Blanche => ("C.B.", "", 1),
        Presence.Eliminé => ("Elim.", "", 1),
        Presence.Dispensé => ("", "Dispensé", 0),
        Presence.Dispense_Exceptionnelle => ("", "Except.", 0),
        Presence.Equivalence => ("", "Equiv.", 0),
        Presence.Validation_Credits => ("", "Crédits", 0),
        _ => (n.laNote, "", 0)
    };
    #endregion

    #region Teaching load
    public static BilanCharge GetProfCharge(string pid, int annee) =>
        Query<BilanCharge>(apiQuery.GetProfCharge, ("pid", pid), ("annee", annee));
    #endregion

    #region Roll call
    public static List<cell> GetLesSeancesOf(string pid) =>
        Query<List<cell>>(apiQuery.GetLesSeancesOf, ("pid", pid), ("annee", AU.id));

    public static List<Etu_Abs> GetListeEtudiants(string cid) =>
        Query<List<Etu_Abs>>(apiQuery.GetListeEtudiants, ("cid", cid));

    public static bool UpdateAbsence(cell seance, List<string> absents) =>
        Query<apiReponse>(apiQuery.UpdateAbsence, ("cid", seance.cid), ("absents", absents)).result;
    #endregion
}
