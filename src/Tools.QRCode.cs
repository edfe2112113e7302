/*
 * QR-code grading and PFE deposit: checking a scanned code with the server, saving a mark, the
 * marks already entered for a test, reading a dictated mark, and the final deposit of a PFE.
 */
using System.Text.RegularExpressions;

namespace SOLDETRO;

public static partial class Tools
{
    #region QR-code grading
    public static Task<QRResult> checkQRResult(string code) => Task.Run(() =>
        Query<QRResult>(apiQuery.checkQRResult, ("code", code)));

    public static bool saveNote(string epreuve, string nce, string note, string presence, int groupe, string username) =>
        Query<apiReponse>(apiQuery.saveNote, ("epreuve", epreuve), ("nce", nce), ("note", note), ("presence", presence), ("groupe", groupe), ("username", username)).result;

    public static List<groupNotes> GetNotesSaisies(string epreuve) =>
        Query<List<groupNotes>>(apiQuery.GetNotesSaisies, ("epreuve", epreuve));

    static readonly Dictionary<string, int> NumberWords = new()
    {
        ["zéro"] = 0, ["un"] = 1, ["une"] = 1, ["deux"] = 2, ["trois"] = 3, ["quatre"] = 4, ["cinq"] = 5, ["six"] = 6,
        ["sept"] = 7, ["huit"] = 8, ["neuf"] = 9, ["dix"] = 10, ["onze"] = 11, ["douze"] = 12, ["treize"] = 13,
        ["quatorze"] = 14, ["quinze"] = 15, ["seize"] = 16, ["vingt"] = 20, ["vingts"] = 20, ["trente"] = 30,
        ["quarante"] = 40, ["cinquante"] = 50, ["soixante"] = 60
    };

    /// <summary>A number said in words, from 0 to 99: "dix-sept", "vingt et un", "soixante-quinze", "quatre-vingt-dix".</summary>
    static readonly Regex SpokenNumber = new(
        $@"\b(?:{string.Join("|", NumberWords.Keys)})\b(?:(?:[\s-]+et)?[\s-]+(?:{string.Join("|", NumberWords.Keys)})\b)*");

    /// <summary>The value of a number said in words: its words add up, except "quatre-vingt" (4 × 20).</summary>
    static string SpokenValue(Match number)
    {
        int total = 0, last = -1;
        foreach (Match word in Regex.Matches(number.Value, @"\w+"))
            if (NumberWords.TryGetValue(word.Value, out int value))
            {
                total = last == 4 && value == 20 ? total - 4 + 80 : total + value;
                last = value;
            }
        return total.ToString();
    }

    /// <summary>The mark in a dictated text ("12,5", "douze et demi", "quinze virgule vingt-cinq"), or "" if none.</summary>
    public static string extractNote(string text)
    {
        string t = SpokenNumber.Replace((text ?? "").ToLowerInvariant(), SpokenValue);
        t = Regex.Replace(t, @"(\d+)\s*et\s+demie?\b", "$1.5");
        t = Regex.Replace(t, @"(\d+)\s*(?:virgule|point|[.,])\s*(\d+)", "$1.$2");
        var m = Regex.Match(t, @"\d+(?:\.\d+)?");
        return m.Success ? m.Value : "";
    }
    #endregion

    #region PFE deposit
    public static QRDepotResult checkQRDepotPFE(string code) =>
        Query<QRDepotResult>(apiQuery.checkQRDepotPFE, ("code", code));

    public static bool saveDepotFinal(string code) =>
        Query<apiReponse>(apiQuery.saveDepotFinal, ("code", code)).result;
    #endregion
}
