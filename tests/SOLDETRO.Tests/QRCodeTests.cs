/*
 * Checks the scanning pages, for teacher and staff accounts: marking exam copies found by their
 * code (typed or dictated), the list of entered marks with its Excel export, and the confirmation
 * of a final-project deposit. device.Scan feeds a code to the open scanner page. Results are
 * checked both on screen and in the records the in-process server stored, through Stored.
 */
using CommunityToolkit.Maui.Storage;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Colors = Microsoft.Maui.Graphics.Colors;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SOLDETRO.Device;
using SOLDETRO.Server;

namespace SOLDETRO.Tests;

public class QRCodeTests
{
    /// <summary>
    /// Signs in, then opens the given menu entry, returning the device and that page's screen.
    /// </summary>
    static DeviceHost Open(string user, string password, string menu, out string screen)
    {
        var device = Phone.SignIn(user, password, out _);
        screen = device.Menu(menu);
        return device;
    }

    /// <summary>
    /// Single() fails when no record or several records match, so each use also proves that exactly
    /// one record was stored for the key.
    /// </summary>
    static JObject Stored(DeviceHost device, string list, string key, string value) =>
        Phone.Store(device).Data[list].Children<JObject>().Single(x => (string)x[key] == value);

    [Fact]
    public void TeacherScansOwnCopyButNotAnotherTeachers()
    {
        using var device = Open("enseignant", "ens2026", "Saisie des notes", out string screen);
        Assert.Contains("Scanning ...", screen);
        // C2001 is refused because another teacher holds it. The teacher's own copy shows exam,
        // class and code, but not the student's name.
        screen = device.Scan("C2001");
        Assert.Contains("autre enseignant", screen);
        screen = device.Scan("C1001");
        Assert.Contains("Algorithmique - Examen principal", screen);
        Assert.Contains("L1 Informatique", screen);
        Assert.Contains("C1001", screen);
        Assert.DoesNotContain("Sarra Benali", screen);
        Assert.Contains("tnote [<>]", screen);
    }

    [Fact]
    public void TeacherSavesMarkAndMarkOutOfRangeIsRefused()
    {
        using var device = Open("enseignant", "ens2026", "Saisie des notes", out _);
        device.Scan("C1001");
        device.Type("tnote", "12,5");
        // Typing a second separator after "12,5" leaves the entry at "12,5", so the extra comma is
        // refused.
        Assert.Contains("tnote [12,5]", device.Type("tnote", "12,5,"));
        device.Type("tnote", "21");
        string screen = device.Tap("Enregistrer");
        // A mark of 21 is refused when saving, not while typing, and the entry is then emptied.
        Assert.Contains("La note saisie doit être entre 0 et 20", screen);
        Assert.Contains("tnote [<>]", screen);
        device.Type("tnote", "12,5");
        Assert.Contains("Note enregistrée", device.Tap("Enregistrer"));
        var saved = Stored(device, "notes_saisies", "nce", "E2023001");
        // The stored mark uses a point (12,5 becomes "12.5"), with presence "1" and the teacher's
        // user id. Rescanning the copy shows that saved mark.
        Assert.Equal(("EP1", "12.5", "1", "201"), ((string)saved["epreuve"], (string)saved["note"], (string)saved["presence"], (string)saved["user"]));
        device.Tap("Scanner");
        Assert.Contains("tnote [12.5]", device.Scan("C1001"));
    }

    [Fact]
    public void DictatedMarkFillsTheEntry()
    {
        using var device = Open("enseignant", "ens2026", "Saisie des notes", out _);
        device.Check("chkVoice");
        device.Scan("C1001");
        // With chkVoice checked, scanning starts listening, and the dictated "quinze et demi"
        // fills the entry with 15.5.
        Assert.Contains("tnote [15.5]", device.Say("quinze et demi"));
    }

    [Fact]
    public void SilenceStopsTheListeningAtItsTimeout()
    {
        using var device = Open("enseignant", "ens2026", "Saisie des notes", out _);
        device.Check("chkVoice");
        device.Scan("C1001");
        // After 5.5 s of silence the listening has ended, so a word spoken afterwards leaves the
        // entry empty.
        Thread.Sleep(5500);
        device.Show();
        Assert.Contains("tnote [<>]", device.Say("quinze"));
    }

    /// <summary>
    /// extractNote turns French number words into a dotted value: "virgule" starts the decimals,
    /// and compounds such as 71 and 99 are summed. Values above 20 are returned too, since the
    /// range is checked on save.
    /// </summary>
    [Theory]
    [InlineData("quinze virgule vingt-cinq", "15.25")]
    [InlineData("soixante et onze", "71")]
    [InlineData("quatre-vingt-dix-neuf", "99")]
    public void MarkSaidInWordsGivesItsValue(string said, string mark) => Assert.Equal(mark, Tools.extractNote(said));

    [Fact]
    public void StaffMarksBlankCopyAndListsMarksByGroup()
    {
        // Staff see the student's name and the mark already stored. Checking ccb saves an empty
        // mark with presence "3", and the list by group shows that copy as CB.
        using var device = Open("gestionnaire", "gest2026", "Saisie des notes", out _);
        string screen = device.Scan("C1002");
        Assert.Contains("Omar Haddad", screen);
        Assert.Contains("tnote [11.5]", screen);
        device.Check("ccb");
        Assert.Contains("Note enregistrée", device.Tap("Enregistrer"));
        var saved = Stored(device, "notes_saisies", "nce", "E2023002");
        Assert.Equal(("", "3"), ((string)saved["note"], (string)saved["presence"]));
        screen = device.Tap("Notes Saisies");
        Assert.Contains("Algorithmique - Examen principal (L1 Informatique)", screen);
        Assert.Contains("G2\n1\nOmar Haddad\nCB\n", screen.Replace("\r", ""));
    }

    [Fact]
    public void ExportedListOpensWithTheRowsShown()
    {
        // Exports go to a fresh temporary folder, so Single() can find the one .xlsx file written.
        FileSaver.Folder = Directory.CreateTempSubdirectory("soldetro-saved").FullName;
        using var device = Open("enseignant", "ens2026", "Saisie des notes", out _);
        device.Scan("C1001");
        device.Type("tnote", "14");
        device.Tap("Enregistrer");
        device.Tap("Notes Saisies");
        string screen = device.Tap("Excel");
        Assert.Contains("[alert] Succès: Fichier enregistré", screen);
        string file = Directory.GetFiles(FileSaver.Folder, "*.xlsx").Single();
        using var document = SpreadsheetDocument.Open(file, false);
        var rows = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>()
            .Select(r => string.Join(";", r.Elements<Cell>().Select(c => c.InnerText))).ToList();
        // A header row, then one row per copy: group, number, copy code and mark. That includes
        // the 11.5 already present in the data for C1002.
        Assert.Equal(new[] { "Groupes;N;Code;Note", "G1;1;C1001;14", "G2;1;C1002;11.5" }, rows);
        Assert.Equal("Notes", document.WorkbookPart.Workbook.Descendants<Sheet>().Single().Name);
    }

    [Fact]
    public void StaffConfirmsPfeDepositAndSecondScanShowsIt()
    {
        // An unknown code is reported by name. A known one shows the team, the title, the
        // authorisation and the deposit status, with the cenc label green and the crap label
        // orange.
        using var device = Open("gestionnaire", "gest2026", "Dépôt PFE", out _);
        Assert.Contains("Code inconnu : PFE-0", device.Scan("PFE-0"));
        string screen = device.Scan("PFE-2026-01");
        Assert.Contains("Sarra Benali, Omar Haddad", screen);
        Assert.Contains("Application mobile de suivi des absences", screen);
        Assert.Contains("Dépôt autorisé", screen);
        Assert.Contains("Non déposé", screen);
        var page = device.CurrentPage();
        Assert.Equal(Colors.Green, page.FindByName<Label>("cenc").TextColor);
        Assert.Equal(Colors.Orange, page.FindByName<Label>("crap").TextColor);
        Assert.Contains("Dépôt enregistré", device.Tap("Confirmer le dépôt final"));
        // Confirming stores today's date as date_depot, and scanning again shows it as dd/MM/yyyy.
        Assert.Equal(DateTime.Today, (DateTime)Stored(device, "pfe_depots", "code", "PFE-2026-01")["date_depot"]);
        device.Tap("Scanner");
        Assert.Contains(DateTime.Today.ToString("dd/MM/yyyy"), device.Scan("PFE-2026-01"));
    }
}
