/*
 * Drives the teacher's pages while signed in as the seeded teacher and checks the screen text,
 * picker and button states, and the store's data. Seed dates are written with Day in the store's
 * midnight form. Sessions and weeks are placed relative to today, so the checks hold on whatever
 * day they run. Two tests run several control changes inside one Do call, changing a control again
 * while the page may still be loading from the first change. They then check the state the page
 * ends in.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using SOLDETRO.Device;
using SOLDETRO.Server;

namespace SOLDETRO.Tests;

/// <summary>The teacher's pages: exams and invigilation, marks, teaching load and roll call.</summary>
public class TeacherTests
{
    /// <summary>
    /// Formats a date as midnight in the store's text form; 5 January 2027 gives
    /// 2027-01-05T00:00:00.
    /// </summary>
    static string Day(DateTime d) => d.ToString("yyyy-MM-ddT00:00:00");

    /// <summary>
    /// Lists the stored roll-call absences as "cid NCE" strings, sorted so that comparisons don't
    /// depend on store order.
    /// </summary>
    static IEnumerable<string> StoredAbsences(DeviceHost device) =>
        Phone.Store(device).Data["registre_absences"].Select(a => (string)a["cid"] + " " + (string)a["NCE"]).Order();

    [Fact]
    public void ExamsShowTheNextSessionHisExamsAndHisInvigilation()
    {
        // The first session starts next Monday, so that it is the next one whatever the date.
        var monday = DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7);
        // monday is seven days minus the days since Monday: on a Monday it is the next week's
        // Monday, on a Sunday the following day, so it is always after today.
        using var device = Phone.SignIn("enseignant", "ens2026", out _, data =>
        {
            var sessions = (JArray)data["sessions_examens"];
            // Session 1 runs 12 days from that Monday and session 2 starts 140 days after it,
            // keeping the two in order.
            sessions[0]["date_debut"] = Day(monday);
            sessions[0]["date_fin"] = Day(monday.AddDays(12));
            sessions[1]["date_debut"] = Day(monday.AddDays(140));
            sessions[1]["date_fin"] = Day(monday.AddDays(152));
            // Two invigilations in session 1, on Tuesday slot 1 and on Thursday slot 3, only the
            // second marked absent.
            data["surveillances"] = new JArray(
                new JObject { ["session"] = 1, ["pid"] = "P201", ["ldate"] = Day(monday.AddDays(1)), ["seance"] = 1, ["absence"] = false },
                new JObject { ["session"] = 1, ["pid"] = "P201", ["ldate"] = Day(monday.AddDays(3)), ["seance"] = 3, ["absence"] = true });
            data["examens"][2]["date"] = "1900-01-01T00:00:00"; // no date yet: no time slot shown
        });

        string screen = device.Menu("Calendrier des examens");
        // The first session is picked on arrival, and the picker lists exactly the two sessions.
        Assert.Contains("PickWeek Session: <Principale S1>", screen);
        Assert.Equal(new[] { "Principale S1", "Principale S2" }, ((Picker)device.CurrentPage().FindByName("PickWeek")).Items);
        // Each exam lists class, day and year, hour range, duration, then each group with its
        // room.
        Assert.Contains("Algorithmique\nLI1\n05/01 2027\n08:30 - 10:00\n1h30\n-G1\nA12\n-G2\nA14\nBases de données", screen.Replace("\r", ""));
        // The exam whose date was blanked shows its day and duration with no hour range between
        // them.
        Assert.Contains("08/01 2027\n2h\n-G2\nB03", screen.Replace("\r", ""));

        screen = device.Tap("Surveillance");
        // The day label uses the current culture's short day name.
        string thursday = monday.AddDays(3).ToString("ddd dd/MM/yy");
        Assert.Contains(thursday + "\nabs.", screen.Replace("\r", ""));
        // abs. appears only once, under the absent Thursday.
        Assert.Single(screen.Split('\n'), l => l.Trim() == "abs.");

        // Session 2 shows its own exams; no invigilation is seeded for it, so that tab shows the
        // unavailable message.
        screen = device.Pick("PickWeek", "Principale S2");
        Assert.Contains("Programmation web", screen);
        Assert.DoesNotContain("Bases de données", screen);
        screen = device.Tap("Surveillance");
        Assert.Contains("Le calendrier de surveillance n'est pas disponible pour cette session.", screen);
    }

    [Fact]
    public void MarksShowTheStudentsOfATestWithTheirMarkOrExemption()
    {
        // Adds a mark of 16.25 for E2023005 on test 13, which shows under Bases de données TP.
        using var device = Phone.SignIn("enseignant", "ens2026", out _, data =>
            ((JArray)data["notes"]).Add(new JObject { ["Epreuve_id"] = "13", ["NCE"] = "E2023005", ["laNote"] = "16.25", ["Presence"] = 1 }));

        string screen = device.Menu("Notes des examens");
        screen = device.Pick("PickMat", "Algorithmique (G1, G2) S1");
        screen = device.Pick("PickEprv", "DS");
        string rows = screen.Replace("\r", "");
        // Each row is number, name and status, then the mark, Dispensé for an exemption, Abs. for
        // an absence, or nothing when no mark exists.
        Assert.Contains("E2023001\nBen Ali Sarra\nNouveau\n14.5", rows);
        Assert.Contains("E2023003\nGharbi Ines\nNouveau\nDispensé", rows);
        Assert.Contains("E2023002\nHaddad Omar\nRedoublant\nAbs.", rows);
        Assert.Contains("E2023005\nKefi Mouna\nDérogataire\n", rows);

        // Changing the subject reloads the students: Ben Ali Sarra, listed under Algorithmique, is
        // absent here.
        screen = device.Pick("PickMat", "Bases de données");
        screen = device.Pick("PickEprv", "TP");
        Assert.Contains("Kefi Mouna\nDérogataire\n16.25", screen.Replace("\r", ""));
        Assert.DoesNotContain("Ben Ali Sarra", screen);
    }

    [Fact]
    public void MarksSpinnerStopsWhenTheSubjectChangesWhileATestLoads()
    {
        using var device = Phone.SignIn("enseignant", "ens2026", out _);
        device.Menu("Notes des examens");
        device.Pick("PickMat", "Algorithmique (G1, G2) S1");
        var page = device.CurrentPage();
        // Choosing a test and then another subject in one step changes the subject while that
        // test's marks load; the spinner must not be left running.
        device.Do(() => { ((Picker)page.FindByName("PickEprv")).SelectedIndex = 0; ((Picker)page.FindByName("PickMat")).SelectedIndex = 1; });
        Assert.False(((ActivityIndicator)page.FindByName("activity")).IsRunning);
    }

    [Fact]
    public void TeachingLoadShowsModulesReplacementsTotalsAndBalance()
    {
        // Adds a semester-2 module of 21 hours per group for 3 groups, 63 h.
        using var device = Phone.SignIn("enseignant", "ens2026", out _, data =>
            ((JArray)data["charges"][0]["modules"]).Add(new JObject { ["Semestre"] = 2, ["Matiere"] = "Compilation", ["Classe"] = "LI2", ["Type"] = "TD", ["h_Grp"] = 21, ["N_Grp"] = 3 }));

        string screen = device.Menu("Bilan de charge");
        // Module rows show hours per group, group count and their product, 21 × 2 = 42 h;
        // replacement rows show hours, total and a name.
        Assert.Contains("  - Algorithmique | LI1 | TD | 21 | 2 | 42 h", screen);
        Assert.Contains("  - Réseaux | LI2 | TD | 4 | 6 h | N. Saidi", screen);
        Assert.Contains("  - Compilation | LI2 | TD | 21 | 3 | 63 h", screen);
        // No semester-2 replacement list is shown.
        Assert.DoesNotContain("RepListS2", screen);
        string totals = screen.Replace("\r", "");
        // The yearly load is the sum of both semesters: 111 + 147 = 258 h.
        Assert.Contains("Charge 1er semestre :\n111 h", totals);
        Assert.Contains("Charge 2ème semestre :\n147 h", totals);
        Assert.Contains("Charge annuelle :\n258 h", totals);
        Assert.Contains("Balance :\n+66 h", totals);
    }

    [Fact]
    public void RollCallStoresTheAbsentsOfTheCurrentSessionAndLocksOldOnes()
    {
        // One timetable session today from midnight, in this week and in a week three weeks ago.
        var today = DateTime.Today;
        // Monday of this week, with the days since Monday found as in the absence tests.
        var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        using var device = Phone.SignIn("enseignant", "ens2026", out _, data =>
        {
            var au = (JObject)data["annees_univ"][0];
            // One session a day from 00:00 to 01:30, so today's has already started whenever the
            // test runs.
            au["Seances_semestre1"] = JArray.Parse("[[\"00:00\", \"01:30\"]]");
            // Two semester-1 weeks, three weeks ago and this week, titled Semaine 1 and Semaine 2.
            au["AllLundis"] = new JArray(
                new JObject { ["Semestre"] = 1, ["Calendrier_id"] = 1, ["Date_Lundi"] = Day(monday.AddDays(-21)), ["Titre"] = "S1 - Semaine 1" },
                new JObject { ["Semestre"] = 1, ["Calendrier_id"] = 1, ["Date_Lundi"] = Day(monday), ["Titre"] = "S1 - Semaine 2" });
            // Jour counts Monday as 1, so the entry falls on today: a Wednesday gives 2 + 1 = 3.
            data["edt"] = new JArray(new JObject
            {
                ["id"] = 1, ["semestre"] = 1, ["Jour"] = (today - monday).Days + 1, ["seance"] = 1, ["Mat_str"] = "Algorithmique", ["Type"] = "CM",
                ["salle"] = "Amphi A", ["pid"] = "P201", ["groupes_id"] = new JArray("G1"), ["Groupes"] = "G1"
            });
            // The register starts empty, so any stored absence comes from this test.
            data["registre_absences"] = new JArray();
        });

        string screen = device.Menu("Registre d'appel");
        // This week is chosen on arrival, with its session listed by subject, type and group, and
        // the save button enabled.
        Assert.Contains("PickWeek Semaine: <S1 - Semaine 2>", screen);
        Assert.Contains("S1 : Algorithmique (CM, G1)>", screen);
        Assert.Equal(3, screen.Split('\n').Count(l => l.Trim() == "[ ]"));
        Assert.True(((Button)device.CurrentPage().FindByName("btn_save")).IsEnabled);

        // Abs. marks every listed student absent.
        screen = device.Tap("Abs.");
        Assert.Equal(3, screen.Split('\n').Count(l => l.Trim() == "[x]"));
        screen = device.Tap("btn_save");
        Assert.Contains("[alert] Registre d'appel: Les absences sont enregistrés avec succès!", screen);
        // cid joins the timetable entry id and today's date as yyyy-MM-dd.
        string cid = "1|" + today.ToString("yyyy-MM-dd");
        Assert.Equal(new[] { cid + " E2023001", cid + " E2023002", cid + " E2023003" }, StoredAbsences(device));
        // The list is loaded again from the server; one absence out of two sessions eliminates (20 %).
        Assert.Contains("Haddad Omar\n[x]\nRedoublant\nG1\n1 (E)", screen.Replace("\r", ""));

        // The session of three weeks ago can't be edited any more: its button is off and saves nothing.
        screen = device.Pick("PickWeek", "Semaine 1");
        Assert.False(((Button)device.CurrentPage().FindByName("btn_save")).IsEnabled);
        // Tapping Abs. and save in the locked week stores nothing and raises no alert.
        device.Tap("Abs.");
        screen = device.Tap("btn_save");
        Assert.DoesNotContain("[alert]", screen);
        Assert.Equal(3, StoredAbsences(device).Count());
    }

    [Fact]
    public void RollCallShowsEachStudentOnceAndSavesTheShownSessionWhenTheModuleChangesQuickly()
    {
        using var device = Phone.SignIn("enseignant", "ens2026", out _);
        device.Menu("Registre d'appel");
        var page = device.CurrentPage();
        var mod = (Picker)page.FindByName("PickMod");
        // Switching the module away and back in one step must not list the students twice: there
        // are still three rows.
        string screen = device.Do(() => { mod.SelectedIndex = 1; mod.SelectedIndex = 0; });
        Assert.Equal(3, screen.Split('\n').Count(l => l.Trim() == "[ ]"));
        device.Tap("Abs.");
        // Save is clicked and the module changed in the same step; the success alert shows, and
        // the newly shown module has no checks.
        screen = device.Do(() => { ((Button)page.FindByName("btn_save")).SendClicked(); mod.SelectedIndex = 1; });
        Assert.Contains("[alert] Registre d'appel: Les absences sont enregistrés avec succès!", screen);
        Assert.DoesNotContain("[x]", screen);
        // Back on the first module, the three absences saved for its session show as checked.
        Assert.Equal(3, device.Do(() => mod.SelectedIndex = 0).Split('\n').Count(l => l.Trim() == "[x]"));
    }
}
