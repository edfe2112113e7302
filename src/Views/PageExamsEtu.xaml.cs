/*
 * Shows a student's upcoming exams as one table per exam date. The constructor makes sure the
 * shared configuration and academic year are loaded. Each time the page appears, it fetches the
 * exams for the current student and year and rebuilds the layout. It then sets the title and logs
 * an analytics screen view from the matching menu entry. ShowExams only builds views: it groups
 * the exams by date and adds a labelled grid for each day to the stack container.
 */
using SOLDETRO.Helpers;
using SOLDETRO.Models;
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using SOLDETRO.Views;
using DocumentFormat.OpenXml.Bibliography;
using SOLDETRO.ViewModels;

namespace SOLDETRO.Views;

[DesignTimeVisible(false)]
public partial class PageExamsEtu : ContentPage
{
    /// <summary>
    /// Created in the constructor and used as the page's BindingContext; the exam tables are built
    /// in code rather than through bindings.
    /// </summary>
    private BaseViewModel viewModel;
    /// <summary>
    /// Holds the exams from the last OnAppearing call; it is replaced on every appearance, not
    /// merged.
    /// </summary>
    List<Exam> Exams = new List<Exam>();

    public PageExamsEtu()
    {
        InitializeComponent();
        // The target-typed new() creates a BaseViewModel, which is stored in the field and used as
        // the binding context in one step.
        BindingContext = viewModel = new();
        // Saves the time this page was opened under the datelastexamview preference key.
        PreferenceHelper.Set(Params.datelastexamview, DateTime.Now);
        // The configuration must be loaded before the academic-year step below, because that step
        // reads Tools.Configs.annee_univ.
        if (!Tools.isConfigLoaded)
        {
            Tools.Configs = Tools.LoadConfigs(Tools.Institut);

        }
        // Loads the academic year only when the flag says it is not loaded yet; OnAppearing needs
        // Tools.AU.id.
        if (!Tools.isAnneeUnivLoaded)
        {
            Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ);
        }
    }

    /// <summary>
    /// Runs on every appearance, so the exam list is fetched again each time the page comes back
    /// into view.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        Tools.EnableActivityIndicator(activity, true);
        // Fetches exams by the student's NCE and the academic year id as a string; this call is
        // not awaited, so the activity indicator shown around it depends on how Tools.GetNextExams
        // runs.
        Exams = Tools.GetNextExams(Tools.CurrentUser.Profile_Etu.NCE, Tools.AU.id.ToString());
        ShowExams(Exams);
        Tools.EnableActivityIndicator(activity, false);
        // The title and analytics name come from the menu entry whose target is this page's type;
        // without a match, a fixed French title is used and no screen view is logged.
        MasterPageItem page = await Tools.GetPageByTargetAsync(this.GetType());
        if (page is not null)
        {
            Tools.Analytics.LogScreenView(page.Title_ga4, null);
            Title = page.Title;
        }
        else { Title = "Calendrier des Examens"; }
    }
    void ShowExams(List<Exam> Exams)
    {
        double txt_size = 12;
        // Empties the container first so that repeated appearances replace the tables instead of
        // adding copies.
        stack.Clear();
        if (Exams.Count > 0)
        {

            // Distinct dates keep the order in which they first appear in the list; they are not
            // sorted, so days show in the order the exams were returned.
            List<DateTime> dates_filtered = Exams.Select(x => x.date).Distinct().ToList();
            foreach (DateTime date in dates_filtered)
            {
                // Within a day, rows are sorted by Debut. For example, exams starting at 14:00 and
                // 08:30 show the 08:30 exam first.
                List<Exam> day_exams = Exams.FindAll(x => x.date.Equals(date)).OrderBy(x => x.Debut).ToList();
                if (day_exams.Count > 0)
                {
                    // The day heading uses the display text (ladate) of that day's first exam
                    // after sorting.
                    Label lbl_dt = new Label()
                    {
                        Text = day_exams[0].ladate,
                        BackgroundColor = Colors.Transparent,
                        Margin = 0,
                        FontSize = 15,
                        TextColor = Colors.Red,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.End
                    };
                    stack.Add(lbl_dt);
                    Grid grid = new Grid();
                    grid.VerticalOptions = LayoutOptions.StartAndExpand;
                    grid.VerticalOptions = LayoutOptions.FillAndExpand;
                    grid.Margin = 0;
                    grid.ColumnSpacing = 1;
                    grid.RowSpacing = 1;
                    // Only the 30-unit header row is declared here; exam rows are placed at row
                    // index i + 1 below it.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                    // The star-sized Matière column takes all the width left after the fixed
                    // columns (40, 50, 75, 45, 30).
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Absolute) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
                    Label lbl_h_entete = new Label() { Text = "Horaire", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    grid.Add(lbl_h_entete, 0, 0);
                    Label lbl_e_entete = new Label() { Text = "Epreuve", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    grid.Add(lbl_e_entete, 1, 0);
                    Label lbl_m_entete = new Label() { Text = "Matière", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    grid.Add(lbl_m_entete, 2, 0);
                    Label lbl_ens_entete = new Label() { Text = "Enseignant", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    grid.Add(lbl_ens_entete, 3, 0);
                    Label lbl_fs_entete = new Label() { Text = "Salle", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    grid.Add(lbl_fs_entete, 4, 0);
                    Label lbl_da_entete = new Label() { Text = "St.", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    grid.Add(lbl_da_entete, 5, 0);
                    stack.Add(grid);
                    for (int i = 0; i < day_exams.Count; i++)
                    {
                        Exam exam = day_exams[i];
                        // Row backgrounds alternate: even indexes (0, 2, …) use clr2 and odd
                        // indexes use clr1.
                        Color color = i % 2 == 0 ? Tools.clr2 : Tools.clr1;
                        // disp is checked first, so an exam with both disp and elim set is shown
                        // in green; red is used only for elim without disp, and black otherwise.
                        Color txt_clr = exam.disp ? Colors.Green : (exam.elim ? Colors.Red : Colors.Black);
                        Label lbl_h = new Label() { Text = exam.horaire, BackgroundColor = color, TextColor = txt_clr, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        grid.Add(lbl_h, 0, i + 1);
                        Label lbl_e = new Label() { Text = exam.epreuve, BackgroundColor = color, TextColor = txt_clr, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        grid.Add(lbl_e, 1, i + 1);
                        Label lbl_m = new Label() { Text = exam.Matiere, BackgroundColor = color, TextColor = txt_clr, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        grid.Add(lbl_m, 2, i + 1);
                        Label lbl_ens = new Label() { Text = exam.Enseignant, BackgroundColor = color, TextColor = txt_clr, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        grid.Add(lbl_ens, 3, i + 1);
                        Label lbl_fs = new Label() { Text = exam.Salle, BackgroundColor = color, TextColor = txt_clr, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        grid.Add(lbl_fs, 4, i + 1);
                        // The last column, headed "St.", shows the exam's rq text.
                        Label lbl_abs = new Label() { Text = exam.rq, BackgroundColor = color, TextColor = txt_clr, FontSize = txt_size, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        grid.Add(lbl_abs, 5, i + 1);
                    }
                }
            }
        }
        else
        {
            // When the list is empty, a single centered dark-blue message replaces the tables.
            stack.Add(new Grid
            {
                Children =
                {
                    new Label{ Text ="Aucun examen n'est programmé prochainement.",
                        FontSize =24,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Colors.DarkBlue}
                }
            });

        }


    }

}
