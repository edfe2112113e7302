/*
 * Checks a teacher's absences page with its three tabs, the scheduling and cancelling of a make-up
 * session, and the teacher profile with its photo. Three tests open the page through OpenAbsences.
 * It first lays the year's weeks around today, so that week and semester choices don't depend on
 * when the tests run, and then applies the test's own data change. The badge test signs in twice
 * on one home folder, so the second start sees the visit the first recorded. Results are checked
 * on the screen text and in the store's JSON data.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SOLDETRO.Device;
using SOLDETRO.Server;

namespace SOLDETRO.Tests;

/// <summary>The teacher's absences with their make-up sessions, and his profile.</summary>
public class TeacherAbsenceTests
{
    /// <summary>
    /// Monday of the current week: (DayOfWeek + 6) % 7 is the days since Monday, so a Wednesday (3)
    /// goes back 9 % 7 = 2 days and a Sunday (0) back 6.
    /// </summary>
    static readonly DateTime Monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

    /// <summary>Semester 1 runs from ten weeks ago for eighteen weeks, semester 2 after it, whatever today is.</summary>
    static void WeeksAroundToday(JObject data)
    {
        // Week i starts 7 × (i − 10) days from this Monday, so index 10 is the current week; Short
        // is the same dd/MM/yyyy form the make-up test picks a week by.
        var lundis = new JArray();
        for (int i = 0; i < 36; i++)
            lundis.Add(new JObject
            {
                ["Semestre"] = i < 18 ? 1 : 2,
                ["Calendrier_id"] = 1,
                ["Date_Lundi"] = Monday.AddDays(7 * (i - 10)),
                ["Short"] = Monday.AddDays(7 * (i - 10)).ToString("dd/MM/yyyy")
            });
        // Replaces the seeded week list of the first academic year whole.
        data["annees_univ"][0]["AllLundis"] = lundis;
    }

    static DeviceHost OpenAbsences(out string screen, Action<JObject> changeData = null)
    {
        // The weeks are laid out first, so a test's own change to AllLundis, such as keeping
        // semester 1 only, is applied on top of them.
        var device = Phone.SignIn("enseignant", "ens2026", out _, d => { WeeksAroundToday(d); changeData?.Invoke(d); });
        screen = device.Menu("Absences & Rattrapages");
        return device;
    }

    [Fact]
    public void AbsencesShowOneTabAtATimeWithEmptyStates()
    {
        using var device = OpenAbsences(out string screen, d =>
        {
            // No invigilation absences, so the second tab shows its empty message.
            d["absences_surv"] = new JArray();
            d["annees_univ"][0]["AllLundis"] = new JArray(d["annees_univ"][0]["AllLundis"].Where(l => (int)l["Semestre"] == 1)); // semester 2 not yet loaded
        });
        // At first only the first tab's list is present: two absences with date, subject and
        // groups, and no leave row.
        Assert.Contains("ListAbsEns list:\n  - 05/10/2026 | Algorithmique | L1-INFO-G1 | Oui | Non\n  - 10/11/2026 | Bases de données | L2-INFO-G3, G4 | Non | Non", screen);
        Assert.DoesNotContain("Congé de maladie | 3 j", screen);
        // Each tab button replaces the visible list rather than adding to it.
        screen = device.Tap("Tab2Button");
        Assert.Contains("Aucune absence.", screen);
        Assert.DoesNotContain("ListAbsEns", screen);
        screen = device.Tap("Tab3Button");
        Assert.Contains("ListConges list:\n  - 1 | Congé de maladie | 3 j | 05/10/2026 | 08/10/2026", screen);
        Assert.DoesNotContain("Aucune absence.", screen);
        screen = device.Tap("Tab1Button");
        // Opening the 05/10/2026 absence shows its detail with the sick leave listed on the third
        // tab for the same dates.
        screen = device.Tap("Algorithmique");
        Assert.StartsWith("=== Absence ===", screen);
        Assert.Contains("Le 05/10/2026 séance 1", screen);
        Assert.Contains("Congé de maladie", screen);
    }

    [Fact]
    public void HomeBadgeCountsAbsencesDatedSinceTheLastVisit()
    {
        string home = Directory.CreateTempSubdirectory("soldetro-home").FullName;
        // The first device records a visit to the page in the shared home folder.
        using (var device = Phone.SignIn("enseignant", "ens2026", out _, home: home))
        {
            device.Tap("Absences & Rattrapages");
            device.Back();
        }
        DateTime visited = DateTime.Now;
        // The second absence is redated to just after that visit; the badge must read 1.
        using (var device = Phone.Start(out string screen, d => d["absences_ens"][1]["date"] = visited, home))
            Assert.Contains("  - 1 | Absences & Rattrapages\n", screen);
    }

    [Fact]
    public void MakeUpSessionIsSavedShownAndCancelled()
    {
        using var device = OpenAbsences(out _);
        // Opens absence 2, the one the stored make-up session below refers to.
        device.Tap("Bases de données");
        device.Tap("ProgBtn");
        // Two weeks after this Monday lies in semester 1 as laid out by WeeksAroundToday.
        string week = Monday.AddDays(14).ToString("dd/MM/yyyy");
        string screen = device.Pick("PickWeek", week);
        // The year has five sessions a day: none after the fifth is offered.
        Assert.Equal(5, ((Picker)device.CurrentPage().FindByName("PickSeance")).Items.Max(s => int.Parse(s.Split(' ').Last())));
        // Monday: slot 1 the teacher teaches, slot 2 the groups have a class, slot 3 all rooms are taken.
        screen = device.Pick("PickSeance", "Lundi");
        // Picking Lundi lands on slot 4, the first Monday slot left after the three excluded
        // above.
        Assert.Contains($"<Lundi {Monday.AddDays(14):dd/MM} - Séance 4>", screen);
        // Room S12 is stored as salle 2.
        device.Pick("PickSalle", "S12");
        screen = device.Tap("SaveBtn");
        Assert.Contains("Le " + week, screen);
        Assert.Contains("DelBtn (Annuler ce rattrapage)", screen);
        // Single also fails if saving stored the session twice.
        var stored = Phone.Store(device).Data["seances"].Single(s => (string)s["absence"] == "2");
        Assert.Equal((Monday.AddDays(14), 4, 2), ((DateTime)stored["date"], (int)stored["seance"], (int)stored["salle"]));
        screen = device.Back();
        Assert.StartsWith("=== Absences & Rattrapages ===", screen);
        // The list's last column turns to Oui once a make-up session exists.
        Assert.Contains("Bases de données | L2-INFO-G3, G4 | Non | Oui", screen);

        device.Tap("Bases de données");
        // Cancelling removes the session from the store, and the detail shows its empty message.
        screen = device.Tap("DelBtn");
        Assert.Contains("Aucun rattrapage programmé.", screen);
        Assert.DoesNotContain(Phone.Store(device).Data["seances"], s => (string)s["absence"] == "2");
    }

    [Fact]
    public void MakeUpSessionWithinFiveDaysCannotBeCancelled()
    {
        // Three days ahead is inside the five days in which a make-up session can no longer be
        // cancelled.
        var soon = DateTime.Today.AddDays(3);
        // Adds a make-up session for absence 2 in slot 5 and room 3, which the detail shows as
        // LI1.
        using var device = OpenAbsences(out _, d => ((JArray)d["seances"]).Add(new JObject
        {
            ["id"] = 50, ["date"] = soon, ["seance"] = 5, ["pid"] = "P201", ["groupes"] = new JArray("G3", "G4"), ["salle"] = 3, ["absence"] = "2"
        }));
        string screen = device.Tap("Bases de données");
        Assert.Contains("Le " + soon.ToString("dd/MM/yyyy") + "\nSéance :\n5\nSalle :\nLI1", screen);
        Assert.DoesNotContain("DelBtn", screen);
    }

    [Fact]
    public void ProfileIsEditedSavedAndItsPhotoReplaced()
    {
        // The teacher's photo field is Photo, here old.jpg, whose one-byte file is written below
        // so its deletion can be checked.
        using var device = Phone.SignIn("enseignant", "ens2026", out _, d => d["profiles"]["201"]["Photo"] = "old.jpg");
        string photos = Path.Combine(Phone.Store(device).UploadDir, "useruploads", "ens_photos");
        Directory.CreateDirectory(photos);
        System.IO.File.WriteAllBytes(Path.Combine(photos, "old.jpg"), new byte[] { 1 });
        string screen = device.Menu("Mon profil");
        Assert.Contains("Maître de conférences en Génie logiciel", screen);
        Assert.Contains("DateTitul <01/09/2012>", screen);
        Assert.Contains("EMobile [98123456]", screen);

        // The mobile number is stored in phone and the speciality Réseaux as SaSpecialite_id 2.
        device.Type("EMobile", "55111222");
        device.Pick("PSpec", "Réseaux");
        screen = device.Tap("Enregistrer");
        Assert.Contains("[alert] Mise à jour réussie!", screen);
        var profile = Phone.Store(device).Data["profiles"]["201"];
        Assert.Equal(("55111222", 2), ((string)profile["phone"], (int)profile["SaSpecialite_id"]));

        string picture = Path.Combine(Directory.CreateTempSubdirectory().FullName, "me.png");
        // A 400 by 520 PNG is expected back as 200 by 260: scaling it to 260 high halves both
        // sides.
        using (var bitmap = new SKBitmap(400, 520))
        using (var png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            System.IO.File.WriteAllBytes(picture, png.ToArray());
        // Here the file is supplied before the taps; the alert after the second tap confirms the
        // upload.
        device.File(picture);
        device.Tap("Profile_Image");
        screen = device.Tap("Profile_Image");
        Assert.Contains("[alert] Votre photo du profil", screen);
        Assert.False(System.IO.File.Exists(Path.Combine(photos, "old.jpg")));
        // The new photo is written to the teacher photo folder as P201.jpg.
        using var uploaded = SKBitmap.Decode(Path.Combine(photos, "P201.jpg"));
        Assert.Equal((200, 260), (uploaded.Width, uploaded.Height));
    }

    [Fact]
    public void ProfileSaveKeepsTheDatesItDoesNotShow()
    {
        using var device = Phone.SignIn("enseignant", "ens2026", out _, d =>
        {
            // Vacataire status and a 1900-01-01 birth date set up a profile whose dates, per the
            // test name, aren't shown.
            d["profiles"]["201"]["Current_Statut"] = "Vacataire";
            d["profiles"]["201"]["date_naissance"] = "1900-01-01T00:00:00";
        });
        device.Menu("Mon profil");
        device.Type("EMobile", "55111222");
        Assert.Contains("[alert] Mise à jour réussie!", device.Tap("Enregistrer"));
        var profile = Phone.Store(device).Data["profiles"]["201"];
        // Saving only the mobile number must leave the birth date and the seeded
        // Date_Passage_Grade and Date_Titularisation unchanged.
        Assert.Equal((new DateTime(1900, 1, 1), new DateTime(2019, 9, 1), new DateTime(2012, 9, 1)),
            ((DateTime)profile["date_naissance"], (DateTime)profile["Date_Passage_Grade"], (DateTime)profile["Date_Titularisation"]));
    }
}
