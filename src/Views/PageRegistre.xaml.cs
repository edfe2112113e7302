/*
 * Builds an attendance register for the current teacher. On appearing it loads configuration and
 * academic-year data if needed, fetches the teacher's sessions and fills a week picker, most
 * recent week first. Choosing a week lists that week's sessions in the module picker. Choosing a
 * session rebuilds the grid with one row per student and an absence checkbox. Saving sends the
 * identifiers of checked students for that session. The checkbox list is kept parallel to the
 * student list, so index i of one always matches index i of the other.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Platform;
using SOLDETRO.Models;
using Color = Microsoft.Maui.Graphics.Color;

namespace SOLDETRO.Views;

public partial class PageRegistre : ContentPage
{
    /// <summary>
    /// Height shared by every header and row cell in the grid.
    /// </summary>
    static double h1 = 33;
    static double sz2 = 12;
    /// <summary>
    /// Every session returned for the teacher; the week picker and wCells are derived from it.
    /// </summary>
    private List<cell> Scs = new List<cell>();
    private List<Etu_Abs> stds = new List<Etu_Abs>();
    private List<CheckBox> chks = new List<CheckBox>();
    private int Sem2Show = 1;
    /// <summary>
    /// Incremented on each session selection so that only the latest pending selection builds the
    /// grid.
    /// </summary>
    private int loads = 0;
    DateTime nw = DateTime.Now;
    List<Mod> Mat = new List<Mod>();
    /// <summary>
    /// Sessions of the selected week in module-picker order, so PickMod.SelectedIndex indexes
    /// directly into this list.
    /// </summary>
    private List<SOLDETRO.cell> wCells = new List<SOLDETRO.cell>();

    public PageRegistre()
	{
		InitializeComponent();
    }


    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs synchronously before the title lookup is awaited, so the pickers are filled first.
        ShowRegister();
        var page = await Tools.GetPageByTargetAsync(this.GetType());
        if (page != null) 
        {
            Tools.Analytics.LogScreenView(page.Title_ga4);
            this.Title = page.Title;
        }
        else 
        {
            this.Title = "Registres d'appel";
        }
    }

    private void ShowRegister()
    {
        try
        {
            Tools.EnableActivityIndicator(activity, true);

            if (!Tools.isConfigLoaded)
            {
                Tools.Configs = Tools.LoadConfigs(Tools.Institut);
            }
            // Loaded after the configuration because it reads Configs.annee_univ.
            if (!Tools.isAnneeUnivLoaded)
            {
                Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ);
            }

            Scs = Tools.GetLesSeancesOf(Tools.CurrentUser.Profile_Ens.PiD);
            Tools.EnableActivityIndicator(activity, false);
            PickWeek.Items.Clear();
            // Distinct keeps the first occurrence, so weeks stay in descending order of their
            // Monday and index 0 is the latest week.
            foreach (var s in Scs.OrderByDescending(s => s.lundi).Select(s => s.semaine.ToString()).Distinct().ToList())
            {
                PickWeek.Items.Add(s);
            }

            // Selecting the first week raises the week picker's change handler, which fills the
            // module picker.
            PickWeek.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
            Tools.EnableActivityIndicator(activity, false);
            DisplayAlert("Erreur!", ex.Message, "Ok");
        }
    }

    private void OnWeekPickerSelectedIndexChanged(object sender, EventArgs e)
    {
        // Clearing can leave the module picker at -1; its handler then only clears the grid.
        PickMod.Items.Clear();
        if (PickWeek.SelectedIndex != -1)
        {
            // Sorted newest date first, then by descending sc, e.g. two sessions on the same day
            // with sc 3 and 1 list 3 first.
            wCells = Scs.FindAll(s => s.semaine == PickWeek.SelectedItem.ToString()).OrderByDescending(x=> x.date).ThenByDescending(x=> x.sc).ToList();
            var indx = 0;
            for (int i = 0; i < wCells.Count; i++)
            {
                cell item = wCells[i];
                PickMod.Items.Add(item.texte);
                // The last session flagged current wins; with none flagged, the first entry is
                // selected.
                if (item.current) indx = i;
            }

            PickMod.SelectedIndex = indx;
        }
    }
    private async void OnModulePickerSelectedIndexChanged(object sender, EventArgs e)
    {
        chks.Clear();
        GReg.Children.Clear();
        GReg.RowDefinitions.Clear();
        // Resets the grid so rows from a previous session never remain.
        GReg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Star) });

        if (PickMod.SelectedIndex != -1)
        {
            Tools.EnableActivityIndicator(activity, true);
            btn_save.IsEnabled = false;
            // Debounce: quick selections A then B take load 1 and 2; after the delay A sees loads
            // = 2 and returns, so only B builds the grid.
            int load = ++loads;
            await Task.Delay(1000);
            if (load != loads) return;
            cell CurentCell = wCells[PickMod.SelectedIndex];
            // Saving is allowed only for sessions marked enabled; the colours mirror that state.
            btn_save.IsEnabled = CurentCell.enabled;
            btn_save.TextColor = CurentCell.enabled ? Colors.Blue : Colors.Gray;
            btn_save.BorderColor = CurentCell.enabled ? Colors.Blue : Colors.Gray;

            // Header of the checkbox column; a tap handler is attached to it below.
            var empty = new Label() { Text = "Abs.", HeightRequest = h1, BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            stds = Tools.GetListeEtudiants(CurentCell.cid);


            if (stds.Count >= 0)
            {
                var Sl = new Label() { Text = "N", HeightRequest = h1, BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                GReg.Add(Sl, 0, 0);
                var NomL = new Label() { Text = "Etudiant", HeightRequest = h1, BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                GReg.Add(NomL, 1, 0);
                GReg.Add(empty, 2, 0);
                var stL = new Label() { Text = "Statut", HeightRequest = h1, BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                GReg.Add(stL, 3, 0);
                var grL = new Label() { Text = "Groupe", HeightRequest = h1, BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                GReg.Add(grL, 4, 0);
                var abs = new Label() { Text = "Tot.", HeightRequest = h1, BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                GReg.Add(abs, 5, 0);

                // Rows start at 1 because row 0 holds the headers, hence stds[i - 1].
                for (int i = 1; i <= stds.Count; i++)
                {
                    var E = stds[i - 1];
                    // Alternates row colours: odd rows use clr1, even rows use clr2.
                    var c = i % 2 == 0 ? Tools.clr2 : Tools.clr1;
                    var tc = Colors.Black;
                    var nl = new Label() { Text = i.ToString(), HeightRequest = h1, BackgroundColor = c, TextColor = tc, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    GReg.Add(nl, 0, i);
                    var nmt = new Label() { Text = E.Nom, HeightRequest = h1, BackgroundColor = c, TextColor = tc, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
                    GReg.Add(nmt, 1, i);
                    var isA = new CheckBox() { IsChecked = E.isAbsent, HeightRequest = h1, BackgroundColor = c, HorizontalOptions = LayoutOptions.FillAndExpand };
                    // Added in student order so chks[i] belongs to stds[i]; saving relies on this.
                    chks.Add(isA);
                    GReg.Add(isA, 2, i);
                    var sts = new Label() { Text = E.Statut.Nom_M, HeightRequest = h1, BackgroundColor = c, TextColor = tc, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    GReg.Add(sts, 3, i);
                    var grp = new Label() { Text = E.Groupe, HeightRequest = h1, BackgroundColor = c, TextColor = tc, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    GReg.Add(grp, 4, i);
                    // Shows the absence total, suffixed when eliminated, e.g. "4 (E)".
                    var abst = new Label() { Text = E.N_Absence.ToString() + (E.isElimine ? " (E)" : ""), HeightRequest = h1, BackgroundColor = c, TextColor = tc, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    GReg.Add(abst, 5, i);
                }

            }
            var tap = new TapGestureRecognizer();
            // Inverts each checkbox rather than setting them all, e.g. 2 checked out of 5 become 3
            // checked.
            tap.Tapped += (s, ne) =>
            {
                for (int i = 0; i < stds.Count; i++)
                {
                    CheckBox? chk = chks[i];
                    chk.IsChecked = !chk.IsChecked;
                }
            };
            empty.GestureRecognizers.Add(tap);
            Tools.EnableActivityIndicator(activity, false);
        }
    }

    private async void btn_save_Clicked(object sender, EventArgs e)
    {
        Tools.EnableActivityIndicator(activity, true);
        // Collects the NCE of every student whose paired checkbox is checked; unchecked students
        // are left out.
        List<string> AbsL = new List<string>();
        for (int i = 0; i < stds.Count; i++)
        {
            Etu_Abs std = stds[i];
            if (chks[i].IsChecked)
            {
                AbsL.Add(std.NCE);
            }
        }
        // Session is taken from the current module selection before the delay.
        cell seance = wCells[PickMod.SelectedIndex];
        await Task.Delay(1000);
        if (Tools.UpdateAbsence(seance, AbsL))
        {
            // Rebuilds the grid to show updated totals; it is not awaited, so the alert appears
            // while the reload waits out its delay.
            OnModulePickerSelectedIndexChanged(PickMod, EventArgs.Empty);
            await DisplayAlert("Registre d'appel", "Les absences sont enregistrés avec succès! ", "OK");
        }
        else
        {
            await DisplayAlert("Registre d'appel", "une erreur est survenue en essayant de sauvegarder les absences. Veuillez réessayer plus tard", "OK");
        }

        // Runs only after the alert is dismissed, on both success and failure.
        Tools.EnableActivityIndicator(activity, false);
    }

    
}
