/*
 * Drives the student's pages on a phone host signed in as a student, where each test may first
 * edit the seeded JSON data. The tests open pages by menu, pick, type and tap by control name or
 * label, and read the resulting screen text. They then check that text and the server store
 * reached through Phone.Store. Carriage returns are removed before multi-line comparisons, so the
 * expected lines match on any line ending. The badge test runs two devices one after the other on
 * one home folder, so the visit times saved by the first are read by the second.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SOLDETRO.Device;
using SOLDETRO.Server;

namespace SOLDETRO.Tests;

public class StudentTests
{

    /// <summary>
    /// Signs in with the seeded student credentials; the optional callback receives the seeded JSON
    /// data to change before use, and the out value is discarded.
    /// </summary>
    static DeviceHost Student(Action<JObject> changeData = null) => Phone.SignIn("etudiant", "etu2026", out _, changeData);

    /// <summary>
    /// Counts non-overlapping occurrences by how much shorter the text gets once every occurrence
    /// is removed: "Horaire Horaire" with "Horaire" gives (15 − 1) / 7 = 2. part must not be empty,
    /// since String.Replace rejects an empty value.
    /// </summary>
    static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

    [Fact]
    public void ExamsOfTheGroupByDateOnceOnEachVisit()
    {
        // Dates are built from today, so the checks don't depend on the day the test runs.
        DateTime day = DateTime.Today.AddDays(3);
        using var device = Student(d =>
        {
            // The first two exams share one day, at 9:00 and 14:00, and the third moves to the
            // next day; its room A14 is then expected to stay off the screen.
            d["etu_exams"][0]["debut"] = day.AddHours(9);
            d["etu_exams"][1]["debut"] = day.AddHours(14);
            d["etu_exams"][2]["debut"] = day.AddDays(1).AddHours(9);
        });
        string screen = device.Menu("Calendrier des Examens");
        Assert.Contains(day.ToString("dd/MM/yyyy"), screen);
        // Each block reads time, type, subject, teacher, room and a last letter, with carriage
        // returns removed so the lines match on any line ending.
        Assert.Contains("09:00\nExamen\nAnalyse\nK. Trabelsi\nA12\nE\n", screen.Replace("\r", ""));
        Assert.Contains("14:00\nDC\nAlgèbre\nA. Gharbi\nB03\nD\n", screen.Replace("\r", ""));
        Assert.DoesNotContain("A14", screen);
        // Leaving for another page and returning must rebuild the table, not append to it: the
        // Horaire header appears exactly once.
        device.Menu("Mon Profil");
        screen = device.Menu("Calendrier des Examens");
        Assert.Equal(1, Count(screen, "Horaire"));
    }

    [Fact]
    public void TranscriptShowsTheChosenSession()
    {
        using var device = Student();
        string screen = device.Menu("Relevé des Notes");
        // The control session is selected on arrival, with its mark 13.00, its average 10.75 and
        // Admis.
        Assert.Contains("PickSession Session: <Session de Contrôle>", screen);
        Assert.Contains("10.75", screen);
        Assert.Contains("Admis", screen);
        Assert.Contains("Controle\n13.00", screen.Replace("\r", ""));
        // After choosing the main session, its date, average 9.49, Ajourné and mark 7.30 appear,
        // and every control-session figure must be gone.
        screen = device.Pick("PickSession", "Session Principale");
        Assert.Contains("15/06/2026", screen);
        Assert.Contains("9.49", screen);
        Assert.Contains("Ajourné", screen);
        Assert.Contains("7.30", screen);
        Assert.DoesNotContain("13.00", screen);
        Assert.DoesNotContain("10.75", screen);
    }

    [Fact]
    public void TranscriptMainSessionGivesASubjectWhoseOnlyTestIsTheRetakeItsOwnRow()
    {
        // Keeps only the last test of the first subject of the first unit, so that subject has the
        // retake as its only test.
        using var device = Student(d => d["unites"][0]["matieres"][0]["epreuves"] = new JArray(d["unites"][0]["matieres"][0]["epreuves"].Last));
        device.Menu("Relevé des Notes");
        device.Pick("PickSession", "Session Principale");
        // Row positions are checked on the grid's own labels rather than on the screen text.
        var labels = ((Grid)device.CurrentPage().FindByName("GRel1")).Children.OfType<Label>().ToList();
        Assert.NotEqual(Grid.GetRow(labels.Single(l => l.Text.StartsWith("Analyse"))), Grid.GetRow(labels.Single(l => l.Text.StartsWith("Algèbre"))));
    }

    [Fact]
    public void AbsencesOfTheSemesterWithRatesAndElimination()
    {
        using var device = Student();
        string screen = device.Menu("Absences").Replace("\r", "");
        Assert.Contains("PickWeek Semestre: <Semestre 1>", screen);
        Assert.Equal(3, Count(screen, "K. Trabelsi"));
        // The expected rates equal 3/14 for Analyse, whose teacher K. Trabelsi appears on three
        // rows, 1/14 for Algèbre and 4/28 overall; only Analyse is marked Oui.
        Assert.Contains("Analyse\n21.43%\nOui", screen);
        Assert.Contains("Algèbre\n7.14%\nNon", screen);
        Assert.Contains("Taux Global\n14.29%", screen);
        // Semester 2 has no absence, so the empty message replaces the table.
        screen = device.Pick("PickWeek", "Semestre 2");
        Assert.Contains("Vous n'avez aucune absence", screen);
        Assert.DoesNotContain("Analyse", screen);
    }

    [Fact]
    public void InternshipsTabsAndPFEWithItsLastDeposit()
    {
        using var device = Student();
        // The first tab opens by default, showing the seeded internship that names Nabil Karray.
        string screen = device.Menu("Stages et PFE");
        Assert.Contains("Nabil Karray", screen);
        Assert.DoesNotContain("aucun stage ouvrier", screen);
        // Switching to the Technique tab replaces the content: its empty message appears and the
        // first tab's entry goes.
        screen = device.Tap("Technique");
        Assert.Contains("Vous n'avez effectué aucun stage technicien", screen);
        Assert.DoesNotContain("Nabil Karray", screen);
        screen = device.Tap("PFE");
        Assert.DoesNotContain("20/05/2027", screen);
        // The defense date stays hidden until the Soutenance section is expanded; then 8% shows
        // and 12% does not.
        screen = device.Tap("La Soutenance   ▼");
        Assert.Contains("20/05/2027", screen);
        Assert.Contains("8%", screen);
        Assert.DoesNotContain("12%", screen);
        Assert.DoesNotContain("Aucun PFE affecté.", screen);
    }

    [Fact]
    public void RequestMessagesAndCancellation()
    {
        // The first request is made one hour old, young enough for cancelling to be offered at the
        // end.
        using var device = Student(d => d["demandes"][0]["created"] = DateTime.Now.AddHours(-1));
        // d1 is taken from the store before the page opens; the checks on it below expect the
        // store to update this same object in place.
        var d1 = (JObject)Phone.Store(device).Data["demandes"][0];
        string screen = device.Menu("Mes Demandes");
        Assert.Contains("Attestation de présence | ", screen);
        Assert.Contains("Relevé de notes | 03/11/2026 09:00 | Prête", screen);
        screen = device.Tap("Attestation de présence");
        Assert.Contains("Scolarité a dit le 17/12/2026 à 11:00 :", screen);
        // Opening the request records owner_last_visit on it.
        Assert.NotNull(d1["owner_last_visit"]);
        // Sending with an empty message box adds nothing: the request keeps its single seeded
        // message.
        device.Tap("send");
        Assert.Single(d1["messages"]);
        device.Type("Msg", "Merci");
        screen = device.Tap("send");
        Assert.Contains("J'ai dit le", screen);
        Assert.Equal("Merci", (string)d1["messages"][1]["Message"]);
        // The answer is given before the tap that asks for confirmation.
        device.Answer("yes");
        screen = device.Tap("DeleteBtn");
        Assert.Contains("=== Mes Demandes ===", screen);
        Assert.DoesNotContain("Attestation de présence", screen);
        // The cancelled request, id D1, must be removed from the store, not only from the list.
        Assert.DoesNotContain(Phone.Store(device).Data["demandes"], d => (string)d["id"] == "D1");
    }

    [Fact]
    public void OldOrAnsweredRequestCantBeCancelled()
    {
        // The first request is 49 hours old, past the age at which cancelling is offered, and the
        // second, one hour old, is the one already shown as Prête; neither may offer DeleteBtn.
        using var device = Student(d => (d["demandes"][0]["created"], d["demandes"][1]["created"]) = (DateTime.Now.AddHours(-49), DateTime.Now.AddHours(-1)));
        device.Menu("Mes Demandes");
        string screen = device.Tap("Attestation de présence");
        Assert.Contains("Votre demande est en cours de traitement.", screen);
        Assert.DoesNotContain("DeleteBtn", screen);
        device.Back();
        screen = device.Tap("Relevé de notes");
        Assert.Contains("2025-2026", screen);
        Assert.DoesNotContain("DeleteBtn", screen);
    }

    [Fact]
    public void ProfileEditAndPhoto()
    {
        // The profile starts with a photo named old.jpg, whose file is created below so its
        // deletion on upload can be seen.
        using var device = Student(d => d["profiles"]["101"]["photo"] = "old.jpg");
        var store = Phone.Store(device);
        string screen = device.Menu("Mon Profil");
        Assert.Contains("EEmail [sarra.benali@etu.univ.example]", screen);
        Assert.Contains("PSection : <Mathématiques>", screen);
        device.Type("EAdresse", "5 avenue Habib Bourguiba");
        device.Type("EEmail", "sarra@example.org");
        device.Pick("PGouv", "Sousse");
        // Saving writes the address, the email and the governorate chosen by its French name into
        // the stored profile.
        screen = device.Tap("Enregistrer");
        Assert.Contains("[alert] Mise à jour réussie!", screen);
        var profile = store.Data["profiles"]["101"];
        Assert.Equal("5 avenue Habib Bourguiba", (string)profile["Adresse"]);
        Assert.Equal("sarra@example.org", (string)profile["Email"]);
        Assert.Equal("Sousse", (string)profile["Gouvernorat"]["Nom_fr"]);

        // The old photo is put in the student photo folder under the store's upload directory.
        string photos = Path.Combine(store.UploadDir, "useruploads", "etu_photos");
        Directory.CreateDirectory(photos);
        System.IO.File.WriteAllText(Path.Combine(photos, "old.jpg"), "old");
        string picture = Path.Combine(Directory.CreateTempSubdirectory().FullName, "me.png");
        // Encodes a blank 400 by 600 PNG to upload.
        using (var bitmap = new SKBitmap(400, 600))
        using (var image = SKImage.FromBitmap(bitmap))
            System.IO.File.WriteAllBytes(picture, image.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        // The file is supplied between two taps on the photo; the alert after the second confirms
        // the upload.
        device.Tap("Profile_Image");
        device.File(picture);
        screen = device.Tap("Profile_Image");
        Assert.Contains("[alert] Votre photo du profil", screen);
        // Uploading removes the previous photo file.
        Assert.False(System.IO.File.Exists(Path.Combine(photos, "old.jpg")));
        using var http = new HttpClient();
        // Fetching through the server URL checks that the photo is served, not only written to
        // disk.
        var served = http.GetByteArrayAsync(device.ServerUrl + "useruploads/etu_photos/11223344.jpg").Result;
        using var jpeg = SKBitmap.Decode(served);
        // The 400 by 600 image is scaled to 260 pixels high keeping its ratio: 400 × 260 / 600 =
        // 173.3, stored 173 wide.
        Assert.Equal((173, 260), (jpeg.Width, jpeg.Height));
    }

    [Fact]
    public void ProfileSavesAfterAnUnsavedPickOfTheBacYear()
    {
        // The profile starts with annee_bac 0 and a Google_Email value.
        using var device = Student(d => { d["profiles"]["101"]["annee_bac"] = 0; d["profiles"]["101"]["Google_Email"] = "sarra@gmail.example"; });
        device.Menu("Mon Profil");
        // The year 2020 is picked but not saved before leaving through the home page.
        device.Pick("PAnneeBac", "2020");
        device.Menu("Accueil");
        device.Menu("Mon Profil");
        device.Type("EAdresse", "5 avenue Habib Bourguiba");
        // Saving after returning must succeed and store only the typed address: annee_bac stays 0
        // and Email keeps its seeded value, so neither the abandoned pick nor the Google address
        // is written.
        Assert.Contains("[alert] Mise à jour réussie!", device.Tap("Enregistrer"));
        var profile = Phone.Store(device).Data["profiles"]["101"];
        Assert.Equal(("5 avenue Habib Bourguiba", "sarra.benali@etu.univ.example", 0), ((string)profile["Adresse"], (string)profile["Email"], (int)profile["annee_bac"]));
    }

    [Fact]
    public void HomeBadgesCountWhatIsNewerThanTheLastVisitAndATapClearsIt()
    {
        // Both devices share this home folder, so the last-visit times the first one records are
        // there when the second starts.
        string home = Directory.CreateTempSubdirectory("soldetro-home").FullName;
        // before is a minute earlier than any visit below.
        DateTime before = DateTime.Now.AddMinutes(-1);
        // Opening each page and going back records visits to Calendrier des Examens and Absences
        // only.
        using (var device = Phone.SignIn("etudiant", "etu2026", out _, home: home))
        {
            device.Tap("Calendrier des Examens");
            device.Back();
            device.Tap("Absences");
            device.Back();
        }
        // visited is taken after the first device has closed, so it is later than both recorded
        // visits.
        DateTime visited = DateTime.Now;
        // One exam is created before the recorded visit and two at visited, one absence is dated
        // visited, and one note and one request message are dated an hour ahead; each badge below
        // is expected to read 1.
        using (var device = Phone.Start(out string screen, d =>
        {
            d["etu_notes"][0]["date"] = DateTime.Now.AddHours(1);
            (d["etu_exams"][0]["created"], d["etu_exams"][1]["created"], d["etu_exams"][2]["created"]) = (before, visited, visited);
            d["etu_absences"][0]["date"] = visited;
            d["demandes"][0]["messages"][0]["When"] = DateTime.Now.AddHours(1);
        }, home))
        {
            Assert.Contains("1 | Calendrier des Examens", screen);
            Assert.Contains("1 | Relevé des Notes", screen);
            Assert.Contains("1 | Absences", screen);
            Assert.Contains("1 | Mes Demandes", screen);
            // Opening Absences and returning clears its badge: the menu line shows no count.
            device.Tap("Absences");
            Assert.Contains("  - Absences\n", device.Back());
        }
    }
}
