/*
 * Shows a timetable grid for one chosen week, with weeks picked from a list or by swiping. On
 * appearing, the page loads settings and academic-year data if they are not loaded yet, then fills
 * the week picker with the user's weeks and selects one. The picker's selection handler fetches
 * that week's cells and session times and rebuilds the grid. A horizontal swipe moves the picker
 * one week back or forward, which goes through the same handler. LesLundis and the picker items
 * share indexes, so both must be filled together.
 */
using CommunityToolkit.Maui.Core;
using SOLDETRO.Models;
using static SOLDETRO.Tools;
namespace SOLDETRO.Views;

public partial class PageEdT : ContentPage
{
    /// <summary>
    /// Runs parallel to PickWeek.Items: entry i is the week shown at picker position i, which the
    /// selection handler reads by index.
    /// </summary>
    private List<Lundi> LesLundis = new List<Lundi>();
    private WeektoSHow nw;
    /// <summary>
    /// Set from Tools.LundiEnCours and compared with week Mondays to choose which week starts
    /// selected.
    /// </summary>
    private DateTime NextLundi;
    /// <summary>
    /// Pan position recorded when a swipe starts; deltas are measured from it.
    /// </summary>
    private double startX;
    /// <summary>
    /// Swipe direction: 1 for right, -1 for left, 0 for none. It is set while the pan runs and read
    /// when the pan completes.
    /// </summary>
    private int dir;


    public PageEdT()
    {
        InitializeComponent();
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            // Both loads are skipped once their flags are set, so later visits reuse the cached
            // Configs and AU.
            if (!Tools.isConfigLoaded)
            {
                Configs = LoadConfigs(Institut);
            }
            if (!Tools.isAnneeUnivLoaded)
            {
                AU = LoadAnneesUniv(Configs.annee_univ);
            }
            // Must be set before ShowEdT, which compares week Mondays against it.
            NextLundi = Tools.LundiEnCours();
            ShowEdT();
            // The page entry decides the title and the analytics screen name. Without an entry, a
            // fixed title is used and nothing is logged.
            var pitem = await Tools.GetPageByTargetAsync(this.GetType());
            if (pitem != null)
            {
                Tools.Analytics.LogScreenView(pitem.Title_ga4, null);
                Title = pitem.Title;
            }
            else
            {
                Title = "Emplois du Temps";
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Erreur!", ex.Message, "Ok");
        }

    }
    private void ShowEdT()
    {
        LabelTitre.Text = "Semaine : ";
        // Range of all weeks, from the earliest Monday to the Sunday after the latest one, used to
        // pick the default selection.
        DateTime Minlundi = AU.AllLundis.Min(t => t.Date_Lundi); DateTime maxlundi;maxlundi = AU.AllLundis.Max(t => t.Date_Lundi).AddDays(6);

        // On va prendre les lundis de chaque groupe...
        LesLundis.Clear();
        // Clearing the items can drop the selection to -1, which the selection handler ignores.
        PickWeek.Items.Clear();
        int selindex = 0;
        switch (CurrentUser.Type)
        {
            case TypeUser.Etudiant:
                // On recherche dans les annees les semaines associées
                int grp = AU.Calendriers.FindIndex(t => t.id == CurrentUser.Profile_Etu.Etudes.Calendrier_Id);
                if (grp >= 0)
                {
                    var calendr = AU.Calendriers[grp];
                    // Default is the last week only if today is past the whole range, otherwise
                    // the first. A matching week in the loop below overrides it.
                    selindex = DateTime.Today < Minlundi ? 0 : DateTime.Today > maxlundi ? calendr.LesSemWeeks.Count - 1 : 0;
                    for (int i = 0; i < calendr.LesSemWeeks.Count; i++)
                    {
                        var sw = calendr.LesSemWeeks[i];
                        PickWeek.Items.Add(sw.Titre);
                        LesLundis.Add(new Lundi { Semestre = sw.Semestre, Date_Lundi = sw.Lundi });
                        var isCurrentWeek = false;
                        // Marks the first week whose Monday is on or after the current Monday. For
                        // example, with week Mondays at weeks 1, 2 and 4 and the current Monday at
                        // week 3, index 2 is chosen.
                        if (i > 0) { isCurrentWeek = calendr.LesSemWeeks[i].Lundi >= NextLundi && calendr.LesSemWeeks[i - 1].Lundi < NextLundi; }
                        else {  isCurrentWeek = calendr.LesSemWeeks[i].Lundi >= NextLundi; }
                        if (isCurrentWeek)
                        {
                            selindex = i;
                        }

                    }
                }
                else
                {
                    // Without a matching calendar, every Monday of the year is listed, and only an
                    // exact match on the current Monday changes the default.
                    selindex = DateTime.Today < Minlundi ? 0 : DateTime.Today > maxlundi ? AU.AllLundis.Count - 1 : 0;
                    for (int i = 0; i < AU.AllLundis.Count; i++)
                    {
                        var ln = AU.AllLundis[i];
                        PickWeek.Items.Add(ln.Titre);
                        LesLundis.Add(ln);
                        if (ln.Date_Lundi == NextLundi) selindex = i;
                    }
                }
                break;
            case TypeUser.Enseignant:
                // Pour éviter d'avoir les doublons
                selindex = DateTime.Today < Minlundi ? 0 : DateTime.Today > maxlundi ? AU.AllLundis.Count - 1 : 0;
                // Keeps one entry per Monday date, the first found, as new copies. This replaces
                // the list object, so LesLundis no longer refers to the cleared list.
                LesLundis = AU.AllLundis.Select(x => new Lundi { Date_Lundi = x.Date_Lundi, Semestre = x.Semestre, Titre = x.Titre }).GroupBy(y => y.Date_Lundi).Select(y => y.First()).ToList();
                for (int i = 0; i < LesLundis.Count; i++)
                {
                    var ln = LesLundis[i];
                    PickWeek.Items.Add(ln.Titre);                    
                    if (ln.Date_Lundi == NextLundi) selindex = i;
                }
                break;
        }
        // Sets the selection that the picker's selection handler turns into the grid.
        PickWeek.SelectedIndex = selindex;
    }

    private async void OnPickerSelectedIndexChanged(object sender, EventArgs e)
    {
        var p = (Picker)sender;
        var selectedIndex = p.SelectedIndex;

        // Index -1 means no selection, for example right after the items are cleared.
        if (selectedIndex != -1)
        {
            Tools.EnableActivityIndicator(activity, true);
            // The one-second pause comes before loading, while the activity indicator is shown.
            await Task.Delay(1000);
            var ln = LesLundis[selectedIndex];
            List<Cellule> EDT = GetTableOF(Tools.CurrentUser, ln);
            DateTime StartWeek = ln.Date_Lundi;
            if (EDT.Count > 0)
            {
                // Moves the start by the smallest jour among the cells. For example, a minimum
                // jour of 1 gives the day after the Monday. With no cells, it stays on the Monday.
                StartWeek = ln.Date_Lundi.AddDays(EDT.Min(x => x.jour));
            }
            List<string[]> Scs = GetLesSeances(ln, StartWeek);            
            // The column headers are dated from the Monday itself, not from StartWeek.
            CreateTable(Scs, EDT, ln.Date_Lundi);
            Tools.EnableActivityIndicator(activity, false);
        }
    }
    private void ShowEdT(List<Cellule> Cells)
    {
        foreach (var c in Cells)
        {
            // Labels are found by the name "lbl" + seance + jour. Cells with no such label are
            // skipped.
            var lbl = Gedt.FindByName<Label>("lbl" + c.seance.ToString() + c.jour.ToString());
            if (lbl == null) continue;
            lbl.Text = c.Texte;
            lbl.BackgroundColor = c.clr_bck;
            lbl.TextColor = c.clr_for;
            lbl.FontSize = 10;
        }
    }


    void OnPanUpdated(object sender, PanUpdatedEventArgs e)
    {
        switch (e.StatusType)
        {
            // Direction is not reset here; it is cleared only when a pan completes.
            case GestureStatus.Started:
                // Sauvegarder la position de départ
                startX = e.TotalX;
                break;

            case GestureStatus.Running:
                // Calculer la distance déplacée
                double deltaX = e.TotalX - startX;
                // Si le glissement dépasse 50 pixels, déclencher l'action
                if (deltaX > 50) // Glissement vers la droite
                {
                    // Once past 50 units either way, the direction stays set until the pan
                    // completes or crosses the other threshold.
                    dir = 1;
                }
                else if (deltaX < -50) // Glissement vers la gauche
                {
                    dir = -1;
                }

                break;

            case GestureStatus.Completed:
                int index = PickWeek.SelectedIndex;
                // A right swipe selects the previous week and a left swipe the next. The bounds
                // checks stop it at the first and last items.
                if (dir == 1 && index > 0)
                {
                    PickWeek.SelectedIndex = PickWeek.SelectedIndex - 1;
                }
                if (dir == -1 && index < PickWeek.Items.Count - 1)
                {
                    PickWeek.SelectedIndex = PickWeek.SelectedIndex + 1;
                }

                startX = 0;
                dir = 0;

                break;
        }
    }
    void CreateTable(List<string[]> Scs, List<Cellule> Cells, DateTime lun)
    {
        // Children and rows are rebuilt on every call, but column definitions are left as they
        // are.
        Gedt.Children.Clear();
        // Les lignes...
        Gedt.RowDefinitions.Clear();
        // Row 0 is a fixed 50-unit header. Each session row added below is star-sized, so they
        // share the remaining height equally.
        Gedt.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
        double FontSizeMed = 11;
        double FontSize = 12;

        Label l1 = new() {
            Text = "Séance",
            BackgroundColor = Color.FromArgb("#FF414141"),
            TextColor = Colors.White,
            FontSize = FontSizeMed,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        Gedt.Add(l1, 0, 0);
        // Header column i shows day i-1 of Tools.Jours, with the date that many days after the
        // Monday.
        for (int i = 1; i <= Tools.Jours.Count; i++)
        {
            Label l2 = new()
            {
                Text = Tools.Jours[i - 1] + "\r\n" + lun.AddDays(i-1).ToString("dd/MM"),
                BackgroundColor = Color.FromArgb("#FF414141"),
                TextColor = Colors.White,
                FontSize = FontSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Gedt.Add(l2, i, 0);
        }
        for (int i = 1; i <= Scs.Count; i++)
        {
            Gedt.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Sur la première colonne on va afficher les séances
            Label ls = new()
            {
                Text = Scs[i - 1][0] + " - " + Scs[i - 1][1],
                BackgroundColor = Color.FromArgb("#FF414141"),
                TextColor = Colors.White,
                FontSize = FontSizeMed,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Column 0 of each session row joins the first two strings of that session with a
            // dash.
            Gedt.Add(ls, 0, i);
            // Ensuite pour chaque jour on va examiner s'il y a qqch à afficher...
            for (int j = 1; j <= 6; j++)
            {
                // Day columns 1 to 6 are always filled, whatever the number of header days. Each
                // cell is placed where jour equals the column and seance equals the 1-based row.
                var flag = false;
                foreach (var c in Cells)
                {
                    if (j == c.jour && i == c.seance)
                    {
                        Label ltext = new() {
                            Text = c.Texte,
                            BackgroundColor = c.clr_bck,
                            TextColor = c.clr_for,
                            FontSize = FontSizeMed,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        Gedt.Add(ltext, j, i);
                        // Only the first matching cell is shown, so later cells with the same day
                        // and session are ignored.
                        flag = true; break;
                    }
                }
                // Empty slots still get a white label, so every body position in columns 1 to 6
                // has a child.
                if (!flag)
                {
                    Label ltext = new()
                    {
                        Text = "",
                        BackgroundColor = Colors.White,
                        TextColor = Colors.Black,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    Gedt.Add(ltext, j, i);
                }



            }

        }
    }
}
