/*
 * Shows the signed-in student's absence report for one semester at a time. The constructor loads
 * the full summary once into bilan, records the view time in preferences, and fills the semester
 * picker, or disables it when the current semester is 0. Picking a semester shows a busy indicator
 * and calls ShowBilanABsences. That method rebuilds two grids from scratch: Gedt, a numbered list
 * of absences, and GBil, per-subject counts and rates with a global rate row. OnAppearing then
 * replaces the page title from the page lookup and logs the screen view.
 */
using SOLDETRO.Helpers;
using SOLDETRO.Models;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace SOLDETRO.Views;

public partial class PageAbsEtu : ContentPage
{

    /// <summary>
    /// Summary for both semesters, loaded once in the constructor; the picker handler only switches
    /// between its bilan_s1 and bilan_s2 parts.
    /// </summary>
    private BilanAbsencesEtu bilan;
    /// <summary>
    /// One-based semester number; the picker entry is this minus one, so current_semestre 2 selects
    /// index 1, "Semestre 2".
    /// </summary>
    private int Sem2Show = 1;
    public PageAbsEtu()
	{
        InitializeComponent();
        try
        {
            bilan = Tools.getAbsencesEtu(Tools.CurrentUser.Profile_Etu.NCE);
            // Stores the moment of this visit under "datelastabsview".
            PreferenceHelper.Set("datelastabsview", DateTime.Now);
            Sem2Show = bilan.current_semestre;
            Title = "Bilan des absences";
            // A current semester of 0 leaves the picker empty and disabled, so no semester is
            // selected and no grid is filled.
            if (bilan.current_semestre != 0)
            {
                PickWeek.Items.Clear();
                PickWeek.Items.Add("Semestre 1");
                PickWeek.Items.Add("Semestre 2");
                // The picker has exactly two entries, so only semesters 1 and 2 map to a valid
                // index here.
                PickWeek.SelectedIndex = Sem2Show - 1;
            }
            else
            {
                PickWeek.IsEnabled = false;
            }

        }
        catch (Exception ex)
        {
            // Any failure while loading or filling the picker ends up here as an alert; the alert
            // task is not awaited.
            DisplayAlert("Erreur!",ex.Message,"Ok");   
        }
        
        
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();


        // Looks up the menu entry for this page's type; when one is found, its title overrides the
        // one set in the constructor and its analytics name is logged.
        MasterPageItem pg = await Tools.GetPageByTargetAsync(GetType());
        if (pg != null)
        {
            Tools.Analytics.LogScreenView(pg.Title_ga4, null);
            Title = pg.Title;

        }
        else
        {
            Title = "Absences, Congés & Rattrapages";
        }
    }

    private async void OnPickerSelectedIndexChanged(object sender, EventArgs e)
    {
        // An index of -1 means nothing is selected, for example right after the items are cleared,
        // and nothing is redrawn.
        if(PickWeek.SelectedIndex !=  -1)
        {
            Tools.EnableActivityIndicator(activity, true);
            // Keeps the indicator visible for one second before the grids are rebuilt.
            await Task.Delay(1000);
            // Converts back to a one-based semester: index 0 gives semester 1, and any other value
            // falls to semester 2.
            int index = PickWeek.SelectedIndex + 1;
            BilanAbsSemestre bs = default;
            if (index == 1)
            {
                bs = bilan.bilan_s1; 
            }
            else
            {
                bs = bilan.bilan_s2;
            }
            ShowBilanABsences(bs);
            Tools.EnableActivityIndicator(activity, false);

        }
    }


    /// <summary>
    /// Both grids are cleared and given a single fresh row definition before refilling, so cells
    /// from a previously shown semester never remain.
    /// </summary>
    private void ShowBilanABsences(BilanAbsSemestre bs)
    {

        Gedt.Children.Clear();
        Gedt.RowDefinitions.Clear();
        Gedt.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Auto) });

        GBil.Children.Clear();
        GBil.RowDefinitions.Clear();
        GBil.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Auto) });

        double fsize = 12;


        // With no absences, a single italic message spanning five columns replaces the whole
        // table.
        if (bs.absences.Count == 0 )
        {
            Label lb = new Label() { Text = "Vous n'avez aucune absence", BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = fsize, FontAttributes = FontAttributes.Italic, HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Gedt.Add(lb, 0, 0);
            Grid.SetColumnSpan(lb, 5);
        }
        else
        {
            // Header row 0 holds six columns: number, subject, type, teacher, date and session;
            // data rows start at row 1.
            Label lb1 = new Label() { Text = "N", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            Gedt.Add(lb1, 0, 0);

            Label majour = new Label() { Text = "Matière", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            Gedt.Add(majour, 1, 0);

            Label typer = new Label() { Text = "Nature", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            Gedt.Add(typer, 2, 0);

            Label ense = new Label() { Text = "Enseignant", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            Gedt.Add(ense, 3, 0);

            Label date = new Label() { Text = "Date", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            Gedt.Add(date, 4, 0);

            Label seanceLabel = new Label() { Text = "Séance", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            Gedt.Add(seanceLabel, 5, 0);

            int index = 0;
            foreach (AbsEtu item in bs.absences)
            {
                // Rows alternate colours by position: even indexes get clr2 and odd indexes get
                // clr1.
                var color = index % 2 == 0 ? Tools.clr2 : Tools.clr1;
                // Shown as one-based, so the first absence is numbered 1 while it sits in grid row
                // 1.
                Label ln = new Label() { Text = (index + 1).ToString(), BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                Gedt.Add(ln, 0, index + 1);

                Label abs = new Label() { Text = item.matiere_name, BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };

                Gedt.Add(abs, 1, index + 1);

                Label typer1 = new Label() { Text = item.Type.ToString(), BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                Gedt.Add(typer1, 2, index + 1);

                Label ense1 = new Label() { Text = item.ENseignant, BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                Gedt.Add(ense1, 3, index + 1);

                Label date1 = new Label() { Text = item.date, BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                Gedt.Add(date1, 4, index + 1);

                Label seanceLabel1 = new Label() { Text = item.laSeance.ToString(), BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                Gedt.Add(seanceLabel1, 5, index + 1);
                


                index++;
            }

        }


        // An empty per-subject list leaves GBil empty after the clear, with no header and no
        // global row.
        if (bs.bilan.Count > 0)
        {
            Label lMajour = new Label() { Text = "Matière", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            GBil.Add(lMajour, 0, 0);

            Label typer = new Label() { Text = "Nature", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            GBil.Add(typer, 1, 0);

            Label lbNbre = new Label() { Text = "Abs.", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            GBil.Add(lbNbre, 2, 0);

            Label taux = new Label() { Text = "Taux", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            GBil.Add(taux, 3, 0);

            Label elmin = new Label() { Text = "Elim.", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            GBil.Add(elmin, 4, 0);

            // index is the next free grid row and advances once per type line; index2 counts
            // subjects so colour alternates per subject, not per row.
            int index = 1;
            int index2 = 1;
            foreach(MatStat item in bs.bilan)
            {
                var color = index2 % 2 == 0 ? Tools.clr2 : Tools.clr1;
                // Rate colour: at or above the configured elimination threshold it is red, above
                // zero dark blue, otherwise black. With a threshold of 20, for example, 25 gives
                // red, 5 dark blue and 0 black.
                Color clr_txt = Tools.cDouble( item.taux) >= Tools.Configs.taux_elimination ? Colors.Red : (Tools.cDouble(item.taux) > 0) ?  Colors.DarkBlue : Colors.Black;
                // A subject takes one grid row per entry in its stats list, and the subject, rate
                // and elimination cells span all of those rows.
                int nbligne = item.stats.Count;
                Label lbMajour = new Label() { Text = item.matiere, BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };

                GBil.Add(lbMajour, 0, index);
                // For example, a subject starting at row 4 with three stats entries covers rows 4
                // to 6, and the next subject starts at row 7.
                Grid.SetRowSpan(lbMajour, nbligne);

                Label lbTaux = new Label() { Text = item.taux + "%", BackgroundColor = color, TextColor = clr_txt, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                GBil.Add(lbTaux, 3, index);
                Grid.SetRowSpan(lbTaux, nbligne);
                Label lbElim = new Label() { Text = item.Elimine, BackgroundColor = color, TextColor = clr_txt, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                GBil.Add(lbElim, 4, index);
                Grid.SetRowSpan(lbElim, nbligne);

                // Each type line fills columns 1 and 2 of its own row beside the spanning cells,
                // then moves index down one row.
                foreach(MatStatType mst in item.stats)
                {
                    Label typer1 = new Label() { Text = mst.type, BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                    GBil.Add(typer1, 1, index);

                    Label typer2 = new Label() { Text = mst.nbre, BackgroundColor = color, TextColor = Colors.Black, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

                    GBil.Add(typer2, 2, index);
                    index++;

                }

                index2++;;
            }

            // Drawn on the row after the last type line: the label spans columns 0 to 2 and the
            // global rate spans columns 3 and 4.
            Label lt = new Label() { Text = "Taux Global", BackgroundColor = Color.FromRgb(0,76,127), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            GBil.Add(lt, 0, index);
            Grid.SetColumnSpan(lt, 3);

            Label ld = new Label() { Text = bs.Taux_global + "%", BackgroundColor = Color.FromRgb(0, 76, 127), TextColor = Colors.White, FontSize = fsize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            GBil.Add(ld, 3, index);
            Grid.SetColumnSpan(ld, 2);

        }

    }
}
