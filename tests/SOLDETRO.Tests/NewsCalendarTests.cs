/*
 * Checks the news list, the university calendar, the syncing of its dates to the phone's agenda,
 * and the weekly timetable, each run against a server whose data a test may extend before sign-in.
 * Screens are read as text, and order is asserted by comparing IndexOf positions. The agenda test
 * reads what the app wrote by querying the phone's calendar provider for events with the app's
 * organizer value.
 */
using Android.Content;
using Newtonsoft.Json.Linq;
using SOLDETRO.Device;

namespace SOLDETRO.Tests;

public class NewsCalendarTests
{
    /// <summary>
    /// Content URI of the calendar provider's events table, used both to clear old rows and to read
    /// rows back in Rows().
    /// </summary>
    const string Events = "content://com.android.calendar/events";

    [Fact]
    public void NewsListsTheKindsNewsNewestFirstLoadsMoreAndOpensOne()
    {
        // Taken before sign-in, so the datelastpost the app saves when the news page opens must
        // not be earlier than this moment.
        var start = DateTime.Now;
        using var device = Phone.SignIn("etudiant", "etu2026", out _, data =>
        {
            // Adds ten news items addressed to every kind (Groupes 0), on consecutive days, so
            // Annonce 10 is the newest and Annonce 1 the oldest.
            for (int i = 1; i <= 10; i++)
                ((JArray)data["news"]).Add(new JObject { ["Id"] = "n" + i, ["Title"] = "Annonce " + i, ["Body"] = "<p>.</p>", ["Groupes"] = new JArray(0), ["DateCreated"] = new DateTime(2026, 11, 10 + i, 9, 0, 0) });
        });
        string screen = device.Menu("Actualités");
        // Newest first: a stock item comes ahead of Annonce 10, and Annonce 10 ahead of Annonce 2.
        Assert.True(screen.IndexOf("Calendrier des examens S1") < screen.IndexOf("Annonce 10") && screen.IndexOf("Annonce 10") < screen.IndexOf("Annonce 2"), screen);
        // The trailing newline keeps Annonce 10 from matching. Annonce 1 is absent because the
        // first page of the list stops before it.
        Assert.DoesNotContain("Annonce 1\n", screen);
        Assert.DoesNotContain("Saisie des notes du DS", screen); // teachers only
        Assert.True(Preferences.Get("datelastpost", DateTime.MinValue) >= start);

        // Swiping the list up loads the next items, so the oldest added item and older stock items
        // now appear, still newest first.
        screen = device.Swipe("ListViewNews", "up");
        Assert.Contains("Annonce 1\n", screen);
        Assert.True(screen.IndexOf("Inscriptions aux clubs") < screen.IndexOf("Rentrée universitaire"), screen);

        screen = device.Tap("Inscriptions aux clubs");
        Assert.Contains("=== Inscriptions aux clubs ===", screen);
        Assert.Contains("Publié le 05/10/2026", screen);
        Assert.Contains("Les clubs ouvrent leurs inscriptions", screen);
        device.Tap("formulaire");
        Assert.Equal("https://clubs.univ.example/inscription", DeviceLauncher.Opened.Last());
        Assert.Contains("=== Actualités ===", device.Back()); // opened once: one step back is the list
    }

    [Fact]
    public void CalendarShowsTheYearsEventsWithTheConcernedColumnForTeachers()
    {
        // Signed in as a teacher, each event row also shows the kind it concerns, such as Tous or
        // Enseignants, between the title and its dates.
        using var device = Phone.SignIn("enseignant", "ens2026", out _);
        string screen = device.Menu("Calendrier universitaire");
        Assert.Contains("Rentrée universitaire\nTous\n14/09/2026", screen);
        Assert.Contains("Délibérations\nEnseignants\n25/01/2027 - 29/01/2027", screen);
        Assert.True(screen.IndexOf("السّداسي الثّاني") < screen.IndexOf("Session de contrôle\n21/06/2027 - 03/07/2027"), screen);
        Assert.Contains("btn_agenda (", screen);
        device.Menu("Actualités");
        screen = device.Menu("Calendrier universitaire"); // the same page again: its grids are filled anew
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "Délibérations"));
    }

    [Fact]
    public void AgendaGetsTheDatesThenTheirChanges()
    {
        var resolver = new ContentResolver();
        // Deletes events left by earlier runs under the same organizer, so Rows() sees only what
        // this test writes.
        resolver.Delete(Android.Net.Uri.Parse(Events), "organizer = ?", new[] { "soldetro2026" });
        using (var device = Phone.SignIn("etudiant", "etu2026", out _))
        {
            Assert.Contains("(Ajouter les dates à mon agenda)", device.Menu("Calendrier universitaire"));
            // Once the dates have been added, the button's label switches to the removal wording.
            Assert.Contains("(Supprimer les dates de mon agenda)", device.Tap("btn_agenda"));
        }
        // Seven events are expected in the agenda, and id 4 is not among them.
        Assert.Equal(new[] { "1", "2", "3", "5", "6", "7", "8" }, Rows().Keys.OrderBy(k => k));

        using (var device = Phone.SignIn("etudiant", "etu2026", out _, data =>
        {
            // A second run with event 2 moved and event 8 removed: the button now offers an
            // update, and tapping it deletes 8 and moves 2.
            var cal = (JArray)data["calendrier_univ"];
            cal.First(e => (int)e["id"] == 2)["dfrom"] = "2026-12-19T00:00:00";
            cal.First(e => (int)e["id"] == 8).Remove();
        }))
        {
            Assert.Contains("(MàJ des dates dans mon agenda)", device.Menu("Calendrier universitaire"));
            device.Tap("btn_agenda");
        }
        var rows = Rows();
        Assert.Equal(new[] { "1", "2", "3", "5", "6", "7" }, rows.Keys.OrderBy(k => k));
        // dtstart is in Unix milliseconds, so it is converted back and compared as a UTC date.
        Assert.Equal(new DateTime(2026, 12, 19), DateTimeOffset.FromUnixTimeMilliseconds(rows["2"]).UtcDateTime.Date);
    }

    /// <summary>The phone calendar's events of the year: start time by the id of the university's event.</summary>
    static Dictionary<string, long> Rows()
    {
        // Maps each row's original_id to its dtstart. A repeated id would overwrite the earlier
        // row, so the keys are distinct.
        var rows = new Dictionary<string, long>();
        using var cursor = new ContentResolver().Query(Android.Net.Uri.Parse(Events), new[] { "original_id", "dtstart" }, "organizer = ?", new[] { "soldetro2026" }, null);
        while (cursor.MoveToNext())
            rows[cursor.GetString(0)] = cursor.GetLong(1);
        return rows;
    }

    [Fact]
    public void TimetableShowsTheCurrentWeekAndAnotherOnPickOrSwipe()
    {
        // DayOfWeek counts Sunday as 0, so (d + 6) % 7 gives the days since Monday. For example,
        // Wednesday (3) goes back 2 days, and Sunday (0) goes back 6.
        var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        Tools.isAnneeUnivLoaded = false; // a new app process would load this test's year
        // Three weeks: n - 2 gives -1, 0 and 1, so Semaine 1 starts the previous Monday, Semaine 2
        // this Monday and Semaine 3 the next one.
        using var device = Phone.SignIn("etudiant", "etu2026", out _, data =>
            data["annees_univ"][0]["AllLundis"] = new JArray(Enumerable.Range(1, 3).Select(n => new JObject
            {
                ["Semestre"] = 1, ["Calendrier_id"] = 1, ["Date_Lundi"] = monday.AddDays(7 * (n - 2)), ["Titre"] = "Semaine " + n
            })));
        string screen = device.Menu("Emploi du temps").Replace("\r", ""); // day headers are "day\r\ndate"
        Assert.Contains("PickWeek Semaine: <Semaine 2>", screen);
        Assert.Contains($"Samedi\n{monday.AddDays(5):dd/MM}", screen);
        Assert.Contains("Labo 2", screen); // the TP of even weeks
        var anglais = ((Grid)device.CurrentPage().FindByName("Gedt")).Children.OfType<Label>().Single(l => l.Text.StartsWith("Anglais"));
        Assert.Equal((6, 1), (Grid.GetColumn(anglais), Grid.GetRow(anglais))); // Saturday, first slot

        // A left swipe moves to the next week, Semaine 3, whose odd number leaves out the
        // even-week TP.
        screen = device.Swipe("Gedt", "left").Replace("\r", "");
        Assert.Contains("PickWeek Semaine: <Semaine 3>", screen);
        Assert.Contains($"Lundi\n{monday.AddDays(7):dd/MM}", screen);
        Assert.DoesNotContain("Labo 2", screen);

        // Picking Semaine 1 in PickWeek shows the week starting seven days before this Monday.
        screen = device.Pick("PickWeek", "Semaine 1").Replace("\r", "");
        Assert.Contains($"Lundi\n{monday.AddDays(-7):dd/MM}", screen);
    }
}
