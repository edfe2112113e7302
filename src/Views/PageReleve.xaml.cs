/*
 * Builds the current student's grade transcript page and lets the user switch between the main
 * session (picker index 0) and the resit session (index 1). ShowReleve loads configuration and
 * academic years when they are not loaded yet, fetches the transcript into rv and sres, fills the
 * session picker and selects rv.session. OnSessionPickerSelectedIndexChanged then rebuilds three
 * grids: GRes gets the deliberation date and the session summary, and GRel1 and GRel2 get the
 * per-subject notes for semesters 1 and 2 through ShowMatsSem. The loads counter makes only the
 * most recent selection change finish drawing, and a celebration animation follows when the
 * student passed the selected session.
 */
using SOLDETRO.Helpers;
using SOLDETRO.Models;
using SOLDETRO.ViewModels;
using System;
using System.Threading.Tasks;

namespace SOLDETRO.Views;

public partial class PageReleve : ContentPage
{
	/// <summary>
	/// Transcript results and the full transcript, both set by ShowReleve and read by the selection
	/// handler, so that handler needs ShowReleve to have run successfully first.
	/// </summary>
	private Resultat_Delib sres;
	private releve rv;
	private double sz1 = 11d;
	private double sz2 = 12d;
	private double h1 = 20d;
	private double h2 = 27d;
	private List<Note> sNotes = new List<Note>();
    private List<Moyenne> sMoyennes = new List<Moyenne>();
    private List<Moyenne_Unite> sMoyennesUnites = new List<Moyenne_Unite>();
    /// <summary>
    /// Selection-change counter used to drop stale redraws; each change takes the next value and
    /// gives up if a newer change has bumped it during the delay.
    /// </summary>
    private int loads = 0;
	
	public PageReleve()
	{
		InitializeComponent();
        // Saves the moment the page was built under a preference key, so other code can tell when
        // the notes were last viewed.
        PreferenceHelper.Set<DateTime>("datelastnotesview", DateTime.Now);
    }
	protected override async void OnAppearing()
	{
		base.OnAppearing();

		// ShowReleve runs before the awaited page lookup and sets its own title, so a title found
		// by GetPageByTargetAsync replaces it afterwards.
		ShowReleve();
		var typePage = await Tools.GetPageByTargetAsync(this.GetType());
		if (typePage != null)
		{
			Tools.Analytics.LogScreenView(typePage.Title_ga4);
			Title = typePage.Title;
		}
		else
			Title = "Relevé des Notes";
	}
	private void ShowReleve()
	{
		try
		{
            Tools.EnableActivityIndicator(activity, true);
            Title = "Relevé des Notes";
			// Configs must be loaded before the next line, because the academic years are loaded
			// from Configs.annee_univ.
			if (!Tools.isConfigLoaded) Tools.Configs = Tools.LoadConfigs(Tools.Institut);
			if (!Tools.isAnneeUnivLoaded) Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ);

			// The transcript is requested with the student's NCE, class id and sex from the
			// logged-in profile; any failure here or above lands in the catch block.
			rv = Tools.getReleveNotes(Tools.CurrentUser.Profile_Etu.NCE, Tools.CurrentUser.Profile_Etu.Etudes.classe_id, Tools.CurrentUser.Profile_Etu.Sexe);
            sres = rv.Resultats;
			// Cleared before adding so repeated page appearances do not duplicate entries; the
			// handler relies on index 0 meaning the main session and index 1 the resit session.
			PickSession.Items.Clear();
			PickSession.Items.Add("Session Principale");
			PickSession.Items.Add("Session de Contrôle");

            // The initial selection comes from the transcript's own session value.
            PickSession.SelectedIndex = rv.session;
            Tools.EnableActivityIndicator(activity, false);
        }
		catch(Exception ex)
		{
            // On any exception the spinner is turned off and the message shown; the alert is not
            // awaited, so this method returns while the alert is still open.
            Tools.EnableActivityIndicator(activity, false);
            DisplayAlert("Erreur!", ex.Message, "Ok");
        }
	}
	private async void OnSessionPickerSelectedIndexChanged(object sender, EventArgs e)
	{
		// All three grids are emptied at the start of every selection change, before the debounce
		// check, so even a change that is later dropped leaves the grids cleared.
		GRes.Children.Clear();
		GRes.RowDefinitions.Clear();
        GRel1.Children.Clear();
        GRel1.RowDefinitions.Clear();
        GRel2.Children.Clear();
        GRel2.RowDefinitions.Clear();

        // The date caption at column 1, row 0 is added even when no session is selected.
        Label ldate0 = new Label {Text = "Date des Délibérations : ", FontAttributes = FontAttributes.Bold, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
		GRes.Add(ldate0, 1, 0);
        // When the year is terminal, the programme grants a diploma and the PFE counts for
        // validation, the summary captions switch to semester-one wording.
        bool annonce_possible = sres.terminale && sres.formation_diplomante && sres.PFE_pour_validation;
        string moy_str = annonce_possible ? "Moyenne sem1 : " : "Moyenne générale : ";
        string crd_str = annonce_possible ? "Crédits sem1 : " : "Total des Crédits : ";
        if (PickSession.SelectedIndex != -1)
        {
            Tools.EnableActivityIndicator(activity, true);
            // Debounce: if index 0 and then 1 are picked within one second, the first call gets
            // load 1 and the second load 2; when the first wakes, loads is 2, so it returns and
            // only the second call draws the grids and turns the spinner off.
            int load = ++loads;
            await Task.Delay(1000);
            if (load != loads) return;
            List<Epreuve> epreuves_registered = new List<Epreuve>();
            Show_rdn vrn;
			vrn.Show_Notes_S1 = sres.afficher_notes_p_s1;
			vrn.Show_Notes_S2 = sres.afficher_notes_p_s2;
			vrn.Show_Notes_R = sres.afficher_notes_r;
			vrn.Show_Res_P = sres.delib_p_valide;
			vrn.Show_Res_R = sres.delib_c_valide;
			bool notes_affichees = false;
            switch (PickSession.SelectedIndex)
			{
				case 0:
					// Main-session notes are always laid out, whatever the deliberation state;
					// only the summary rows depend on validation.
					notes_affichees = true;
					epreuves_registered = Tools.Epreuves.FindAll(x => x.type != TypeExam.Controle);
					Label ldate1 = new Label { Text = sres.date_delib_p, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
					GRes.Add(ldate1, 2, 0);
					// The average, credits and result rows 1 to 3 appear only after the main
					// deliberation is validated; otherwise one message spans columns 1 and 2 of
					// row 1.
					if (sres.delib_p_valide)
					{
						Resultat_Session r = sres.resultat_principale;
						string res_moy_sem1 = r.moyenne_generale.ToString();
						string res_cr_sem1 = r.total_credits.ToString();
						string mention_sem1 = r.resultat.ToString();

						Label l1 = new Label { Text = moy_str, FontAttributes = FontAttributes.Bold, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l1, 1, 1);
						Label l1v = new Label { Text = res_moy_sem1, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l1v, 2, 1);
						Label l2 = new Label { Text = crd_str, FontAttributes = FontAttributes.Bold, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l2, 1, 2);
						Label l2v = new Label { Text = res_cr_sem1, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l2v, 2, 2);
						Label l3 = new Label { Text = "Résultat de la session : ", FontAttributes = FontAttributes.Bold, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l3, 1, 3);
						Label l3v = new Label { Text = mention_sem1, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l3v, 2, 3);
					}
					else 
					{
						Label l1 = new Label { Text = "Les résultats ne sont pas encore validés par le jury de délibérations", BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l1, 1, 1);
                        Grid.SetColumnSpan(l1, 2);
                    }
					break;
				case 1:
                    var epreuves = Tools.Epreuves;
                    Label ldate2 = new Label { Text = sres.date_delib_c, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
					GRes.Add(ldate2, 2, 0);
					// Resit data is gated in three steps: the main deliberation must be validated,
					// the student must be isAjourne, and the resit deliberation must be validated.
					// Only when all three hold are the summary shown and the notes laid out.
					if (sres.delib_p_valide)
					{
                        if (sres.isAjourne)
						{
							if (sres.delib_c_valide)
							{
								Resultat_Session r = sres.resultat_controle;
								string res_moy_sem1 = r.moyenne_generale.ToString();
								string res_cr_sem1 = r.total_credits.ToString();
								string mention_sem1 = r.resultat.ToString();

								Label l1 = new Label { Text = moy_str, FontAttributes = FontAttributes.Bold, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
								GRes.Add(l1, 1, 1);
								Label l1v = new Label { Text = res_moy_sem1, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
								GRes.Add(l1v, 2, 1);
								Label l2 = new Label { Text = crd_str, FontAttributes = FontAttributes.Bold, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
								GRes.Add(l2, 1, 2);
								Label l2v = new Label { Text = res_cr_sem1, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
								GRes.Add(l2v, 2, 2);
								Label l3 = new Label { Text = "Résultat de la session : ", FontAttributes = FontAttributes.Bold, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
								GRes.Add(l3, 1, 3);
								Label l3v = new Label { Text = mention_sem1, BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
								GRes.Add(l3v, 2, 3);
								notes_affichees = true;
							}
							else
							{
								Label l1 = new Label { Text = "Les résultats ne sont pas encore validés par le jury de délibérations", BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
								GRes.Add(l1, 1, 1);
								Grid.SetColumnSpan(l1, 2);
							}
						}
						else
						{
							// A student who is not isAjourne gets this message and no notes for
							// the resit session.
							Label l1 = new Label { Text = "Vous n'êtes pas concerné(e) par cette session de rattrapage!", BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
							GRes.Add(l1, 1, 1);
							Grid.SetColumnSpan(l1, 2);
						}
					}
					else
					{
						Label l1 = new Label { Text = "Les résultats et notes de la session de rattrapage ne pourront être affichés qu'après la validation de la session principale!", BackgroundColor = Colors.Transparent, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
						GRes.Add(l1, 1, 1);
                        Grid.SetColumnSpan(l1, 2);
                    }                   
                    break;
			}
			if (notes_affichees)
			{
                // Subjects are split by semester 1 and 2 into separate grids; a subject with any
                // other semester value is not shown, and an empty semester leaves its grid blank.
                List<Mat> Mats_S1 = this.rv.Mats.FindAll(x => x.Unite_Semestre == 1);
                if (Mats_S1.Count > 0)
                {
                    ShowMatsSem(GRel1, Mats_S1, 1);
                }
                List<Mat> Mats_S2 = this.rv.Mats.FindAll(x => x.Unite_Semestre == 2);
                if (Mats_S2.Count > 0)
                {
                    ShowMatsSem(GRel2, Mats_S2, 2);
                }
            }
            Tools.EnableActivityIndicator(activity, false);
            // The spinner is turned off first, then after another second the animation plays for
            // four seconds if the student passed the session now selected; loads is not checked
            // again after this delay.
            await Task.Delay(1000);
			if (PickSession.SelectedIndex==0 && sres.isAdmis_p || PickSession.SelectedIndex==1 && sres.isAdmis_c)
			{
				Congrats.IsVisible = true;
				Congrats.IsAnimationPlaying = true;
				await Task.Delay(4000);
				Congrats.IsVisible = false;
				Congrats.IsAnimationPlaying = false;
			}
        }
	}
    /// <summary>
    /// Fills grid g with one table: a header at row 0, then per unit (ordered by Unite_Ordre) its
    /// subjects, and per subject one row per exam visible in the selected session. Three counters
    /// track rows: i is the next exam row, k the first row of the current subject, l the first row
    /// of the current unit.
    /// </summary>
    void ShowMatsSem(Grid g, List<Mat> Mods, int sem)
    {
        if (Mods.Count > 0)
        {
            Label ls1 = new Label { Text = "Unité", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            g.Add(ls1, 0, 0);

            Label ls2 = new Label { Text = "Matière", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            g.Add(ls2, 1, 0);

            Label ls3 = new Label { Text = "Epreuve", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            g.Add(ls3, 2, 0);

            Label ls4 = new Label { Text = "Note", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            g.Add(ls4, 3, 0);

            Label ls5 = new Label { Text = "Moy. Mat.", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            g.Add(ls5, 4, 0);

            Label ls6 = new Label { Text = "Moy. Un.", BackgroundColor = Color.FromArgb("#FF414141"), TextColor = Colors.White, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            g.Add(ls6, 5, 0);

            // Unit ids are ordered by Unite_Ordre, then deduplicated so each unit is drawn once
            // even though every subject in it carries the id.
            List<string> unites = Mods.OrderBy(x => x.Unite_Ordre).Select(x => x.Unite_id).Distinct().ToList();
            int i = 1, k = 1, l = 1;
            for (int j = 0; j < unites.Count; j++)
            {
                int belongsto = 0;
                // Units alternate between two background colours, starting with clr2 for the first
                // unit.
                Color c = j % 2 == 0 ? Tools.clr2 : Tools.clr1;
                List<Mat> mats = Mods.FindAll(x => x.Unite_id == unites[j]);
                // The unit's name, coefficients, credits and average are read from its first
                // subject; mats always has at least one entry because the id came from Mods.
                Mat m0 = mats[0];

                for (int i1 = 0; i1 < mats.Count; i1++)
                {
                    int cptepr = 0;
                    Mat m1 = mats[i1];
                    // In the resit session every exam counts; in the main session exams flagged
                    // isRattrapage are skipped. A subject with no visible exam, or no exams at
                    // all, takes the else branch.
                    if (m1.epreuves.Exists(f => PickSession.SelectedIndex == 1 || (PickSession.SelectedIndex == 0 && !f.isRattrapage)))
                    {
                        foreach (eprv f in m1.epreuves)
                        {
                            if (PickSession.SelectedIndex == 1 || (PickSession.SelectedIndex == 0 && !f.isRattrapage))
                            {
                                // One auto-height row is added for each data row drawn.
                                g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                                Label lepr = new Label { Text = f.epreuve, BackgroundColor = c, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                                g.Add(lepr, 2, i);
                                Label l2 = new Label { Text = f.note, BackgroundColor = c, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                                g.Add(l2, 3, i);
                                i++;
                                cptepr++;
                                belongsto++;
                            }
                        }
                    }
                    else
                    {
                        // A subject without a visible exam still gets one blank row, so its name
                        // and average have a row to sit in and the unit span stays right.
                        g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                        Label lepr = new Label { Text = "", BackgroundColor = c, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        g.Add(lepr, 2, i);

                        Label l2 = new Label { Text = "", BackgroundColor = c, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        g.Add(l2, 3, i);
                        i++;
                        cptepr++;
                        belongsto++;
                    }
                    Label l0 = new Label();
                    l0.Text = m1.Matiere_Nom + " \r\n  cf. " + m1.Matiere_Coeff + " cr. " + m1.Matiere_Credits + " (" + m1.Regime + ")";
                    l0.BackgroundColor = c;
                    l0.TextColor = Colors.Black;
                    l0.FontSize = sz2;
                    l0.HorizontalTextAlignment = TextAlignment.Center;
                    l0.VerticalTextAlignment = TextAlignment.Center;
                    // The subject name and average start at row k and span cptepr rows. Example: a
                    // unit whose first subject has two visible exams and whose second has none
                    // puts the first at rows 1 to 2 (k = 1, span 2) and the second at row 3 (k =
                    // 3, span 1).
                    g.Add(l0, 1, k);
                    Grid.SetRowSpan(l0, cptepr);
                    // The average shown follows the selected session: the principal average for
                    // index 0, the control average otherwise.
                    string moy_str = PickSession.SelectedIndex == 0 ? m1.moyenne.Moyenne_principale : m1.moyenne.Moyenne_Controle;

                    Label l1 = new Label { Text = moy_str, BackgroundColor = c, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    g.Add(l1, 4, k);
                    Grid.SetRowSpan(l1, cptepr);
                    // Only in the main session are subjects flagged aRefaire shown with a red
                    // name.
                    if (PickSession.SelectedIndex == 0 && m1.aRefaire) l0.TextColor = Colors.Red;
                    k += cptepr;
                }
                Label l5 = new Label();
                l5.Text = m0.Unite_Nom + " \r\n  cf. " + m0.Unite_Coeff + " cr. " + m0.Unite_Credits;
                l5.BackgroundColor = c;
                l5.TextColor = Colors.Black;
                l5.FontSize = sz2;
                l5.HorizontalTextAlignment = TextAlignment.Center;
                l5.VerticalTextAlignment = TextAlignment.Center;
                g.Add(l5, 0, l);
                // belongsto is the sum of the unit's subject rows, at least one because each
                // subject adds a row; in the earlier example the unit sits at l = 1 with span 3,
                // and the next unit starts at l = 4.
                if (belongsto > 0) Grid.SetRowSpan(l5, belongsto);

                // The unit average follows the selected session just as the subject averages do.
                string moyunite_str = PickSession.SelectedIndex == 0 ? m0.moyenne_unite.Moyenne_principale : m0.moyenne_unite.Moyenne_Controle;

                Label l6 = new Label { Text = moyunite_str, BackgroundColor = c, TextColor = Colors.Black, FontSize = sz2, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                g.Add(l6, 5, l);
                if (belongsto > 0) Grid.SetRowSpan(l6, belongsto);

                l += belongsto;
            }
        }
    }
}
