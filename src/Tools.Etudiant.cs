/*
 * The student's pages: coming exams, transcript, absences, internships and PFE, requests, profile
 * and photo.
 */

namespace SOLDETRO;

public static partial class Tools
{
    #region Student exams and transcript
    public static List<Epreuve> Epreuves = new List<Epreuve>();

    /// <summary>
    /// The year is passed on as the same string it arrives as, while the other queries take it as a
    /// number.
    /// </summary>
    public static List<Exam> GetNextExams(string nce, string au) =>
        Query<List<Exam>>(apiQuery.GetNextExams, ("nce", nce), ("au", au));

    /// <summary>
    /// The sex value reaches the server as its integer value, because Format turns every enum into
    /// a number.
    /// </summary>
    public static releve getReleveNotes(string nce, string classe, LeSexe sexe) =>
        Query<releve>(apiQuery.getReleveNotes, ("nce", nce), ("classe", classe), ("sexe", sexe));
    #endregion

    #region Student absences
    /// <summary>
    /// The student number is the only parameter. Query adds the signed-in user's token and id
    /// itself.
    /// </summary>
    public static BilanAbsencesEtu getAbsencesEtu(string nce) =>
        Query<BilanAbsencesEtu>(apiQuery.getAbsencesEtu, ("nce", nce));

    /// <summary>A number written with either decimal separator; 0 when empty.</summary>
    public static double cDouble(string value) =>
        string.IsNullOrWhiteSpace(value) ? 0 : double.Parse(value.Replace(".", DSep).Replace(",", DSep));
    #endregion

    #region Internships and PFE
    /// <summary>
    /// The internship type travels as its integer value, so one query serves every stageType.
    /// </summary>
    public static Stage getStage(string nce, stageType type) =>
        Query<Stage>(apiQuery.getStage, ("nce", nce), ("type", type));

    public static PFE GetPFE(string nce) =>
        Query<PFE>(apiQuery.GetPFE, ("nce", nce));
    #endregion

    #region Student requests
    /// <summary>
    /// The only parameter is CurrentUser's id, so this call needs a signed-in user.
    /// </summary>
    public static List<Demande> GetDemandes() =>
        Query<List<Demande>>(apiQuery.GetDemandes, ("user", CurrentUser.id));
    #endregion

    #region Student profile
    /// <summary>
    /// Runs the blocking post on a pool thread. The task's value is the server's result flag.
    /// </summary>
    public static Task<bool> updateEtuProfile(string cin, Profile_Etudiant prf) => Task.Run(() =>
        Query<apiReponse>(apiQuery.updateEtuProfile, ("cin", cin), ("profile", prf)).result);
    #endregion
}
