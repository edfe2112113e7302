/*
 * The teacher's absences (teaching, invigilation, leave) with their make-up sessions, and his
 * profile: specialties, saving the profile, and the profile photo.
 */
using SkiaSharp;

namespace SOLDETRO;

public static partial class Tools
{
    #region Teacher absences
    public static absProf GetEnsAbs(string pid) =>
        Query<absProf>(apiQuery.GetEnsAbs, ("pid", pid), ("annee", Configs.annee_univ));
    #endregion

    #region Teacher profile
    public static List<Specialite> LesSpecialites = new List<Specialite>();
    public static bool isDomainesLoaded;

    public static void LoadSpecialites()
    {
        LesSpecialites = Query<List<Specialite>>(apiQuery.LoadSpecialites);
        isDomainesLoaded = true;
    }

    public static bool updateEnsProfile(Profile_Enseignant prf, Profile_Enseignant old) =>
        Query<apiReponse>(apiQuery.updateEnsProfile, ("profile", prf)).result;
    #endregion

    #region Photos
    /// <summary>Scales an image to fit width x height and encodes it as JPEG.</summary>
    public static Task<byte[]> ResizeAndConvertToJpegAsync(Stream input, int width, int height) => Task.Run(() =>
    {
        using var original = SKBitmap.Decode(input);
        float scale = Math.Min((float)width / original.Width, (float)height / original.Height);
        var info = new SKImageInfo(Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale)));
        using var resized = original.Resize(info, new SKSamplingOptions(SKFilterMode.Linear));
        using var data = resized.Encode(SKEncodedImageFormat.Jpeg, 90);
        return data.ToArray();
    });

    public static bool delFile(string path) =>
        Query<apiReponse>(apiQuery.delFile, ("file", path)).result;
    #endregion
}
