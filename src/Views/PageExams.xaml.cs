/*
 * Shows the signed-in user's exams for a chosen exam session and, on a second tab, a surveillance
 * calendar, each drawn into a newly built Grid that replaces TabContent.Content. The constructor
 * fills the session picker and preselects a session, and the selection handler loads that
 * session's exams into the sel and Exams fields. ShowExams draws either tab from those fields, so
 * the tab buttons switch views without loading exams again. The surveillance tab fetches its rows
 * on every display and hands them to createTable, which lays out one row per day and one column
 * per session slot.
 */
using SOLDETRO.Models;
using SOLDETRO.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Platform;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLDETRO.Views;

public partial class PageExams : ContentPage
{
    BaseViewModel viewModel;
    /// <summary>
    /// Session last chosen in the picker; the tab handlers redraw from it, and while it is null
    /// ShowExams only updates the tab colours.
    /// </summary>
    SessionExamens sel;
    /// <summary>
    /// Font sizes: sz for the surveillance table headers, sz2 for table cells and exam headers, sz3
    /// for the "nothing to show" messages.
    /// </summary>
    double sz = 11, sz2 = 13, sz3 = 16;
    List<SessionExamens> sessions = new List<SessionExamens>();
    /// <summary>
    /// Exams of the current user for sel, replaced on each picker change and reused by both tab
    /// buttons.
    /// </summary>
    List<Exam> Exams = new List<Exam>();
    enum wShow
    {
        Exams = 1, Surv = 2
    }
    public PageExams()
	{
		InitializeComponent();
        BindingContext = viewModel = new BaseViewModel();

        // Configs must be loaded before their annee_univ is read on the next line.
        if(!Tools.isConfigLoaded)
        {
            Tools.Configs = Tools.LoadConfigs(Tools.Institut);
        }
        sessions = Tools.GetSessionsExamens(Tools.CurrentUser.Type, Tools.Configs.annee_univ);
        

        LabelTitre.Text = "Session : ";
        PickWeek.ItemsSource = sessions;
        // Setting the selected item changes SelectedIndex, which is what
        // OnPickerSelectedIndexChanged reads to load and show that session's exams.
        PickWeek.SelectedItem = Tools.GetNextSession(sessions);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Title and analytics name come from the matching menu entry; with no entry the fixed
        // French title is used and no screen view is logged.
        MasterPageItem page = await Tools.GetPageByTargetAsync(typeof(PageExams));
        if (page != null)
        {
            Tools.Analytics.LogScreenView(page.Title_ga4, null);
            Title = page.Title;
        }
        else
        {
            Title = "Calendrier des Examens";
        }

    }

    /// <summary>
    /// Loads the exams of the picked session and always returns to the Exams tab, even if the
    /// surveillance tab was showing.
    /// </summary>
    async void OnPickerSelectedIndexChanged(object sender, EventArgs e)
    {
        int selectedIndex = PickWeek.SelectedIndex;
        // SelectedIndex is -1 when nothing is selected, so there is nothing to load.
        if (selectedIndex != -1)
        {
            Tools.EnableActivityIndicator(activity, true);
            // The activity indicator stays visible for at least one second before the exams are
            // fetched.
            await Task.Delay(1000);

            // The index maps straight into sessions because that same list is the picker's
            // ItemsSource.
            sel = sessions[selectedIndex];
            if (sel != null)
            {
                Exams = Tools.GetExamsOf(Tools.CurrentUser, sel.id);

                ShowExams(Tools.CurrentUser, Exams, sel, wShow.Exams);
            }
            Tools.EnableActivityIndicator(activity, false);

        }
    }


    /// <summary>
    /// Redraws from the cached Exams and sel without calling the data source again.
    /// </summary>
    void Onglet1_Clicked(System.Object sender, System.EventArgs e)
    {
        ShowExams(Tools.CurrentUser, Exams, sel, wShow.Exams);
    }

    void Onglet2_Clicked(System.Object sender, System.EventArgs e)
    {
        ShowExams(Tools.CurrentUser, Exams, sel, wShow.Surv);
    }


    /// <summary>
    /// Builds a new Grid for the chosen tab and puts it into TabContent; with a null session no
    /// content is replaced, but the tab colours are still set.
    /// </summary>
    void ShowExams(UserInfos usr, List<Exam> Exams, SessionExamens ss, wShow sh)
    {
        if (ss != null)
        {
            if (sh == wShow.Exams)
            {
                Grid grille = new Grid()
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Fill
                    ,
                    Margin = 0,
                    ColumnSpacing = 1,
                    RowSpacing = 1

                };
                grille.Children.Clear();
                grille.RowDefinitions.Clear();
                // Row 0 is the fixed 35-unit header row; each exam block adds an Auto row further
                // down.
                grille.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                grille.ColumnDefinitions.Clear();

                // Seven star columns: the subject column gets 5 shares and each other column 3, so
                // with 23 shares the subject takes about 22% of the width.
                grille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                grille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grille.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

                if (Exams.Count > 0)
                {

                    // r1 counts the rows already filled below the header; cells go at r1 + 1 and
                    // r1 moves on once per room line.
                    int r1 = 0;
                    // r2 counts exam blocks only, to alternate their background colour.
                    int r2 = 0;

                    var l0c1 = new Label
                    {
                        Text = "Matière",
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0c1, 0, r1);

                    var l0c2 = new Label
                    {
                        Text = "Classe",
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0c2, 1, r1);

                    var l0c3 = new Label
                    {
                        Text = "Date",
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0c3, 2, r1);

                    var l0c4 = new Label
                    {
                        Text = "Horaire",
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0c4, 3, r1);

                    var l0c5 = new Label
                    {
                        Text = "Durée",
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0c5, 4, r1);
                    var l0c6 = new Label
                    {
                        Text = "Grp",
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0c6, 5, r1);

                    var l0c7 = new Label
                    {
                        Text = "Salle",
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0c7, 6, r1);


                    // One block per distinct eprv_id, in order of first appearance in Exams.
                    foreach(int id in Exams.Select(x => x.eprv_id).Distinct().ToList())
                    {
                        
                        // Within a block, exams are ordered by derog and then by upper-cased
                        // groupeTP, so the group text later joined for each room follows that
                        // order.
                        List<Exam> Exm = Exams.FindAll(x => x.eprv_id == id).OrderBy(x => x.derog).
                ThenBy(x => x.groupeTP.ToUpper()).ToList();

                        // Even blocks get Tools.clr2 and odd ones Tools.clr1, so neighbouring
                        // blocks differ.
                        Color backgroundColor = r2 % 2 == 0 ? Tools.clr2 : Tools.clr1;
                        grille.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                        if (Exm.Count > 0)
                        {

                            // Subject, class and duration of the whole block are taken from the
                            // first exam after sorting.
                            Exam ex1 = Exm[0];

                            List<string> sals = Exm.Select(x => x.Salle).Distinct().ToList();

                            var l1c1 = new Label
                            {
                                Text = ex1.Matiere,
                                MinimumHeightRequest = 35,
                                BackgroundColor = backgroundColor,
                                TextColor = Colors.Black,
                                FontSize = sz2,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,


                            };
                            grille.Add(l1c1, 0, r1 + 1);

                            var l1c2 = new Label
                            {
                                Text = ex1.Classe,
                                BackgroundColor = backgroundColor,
                                TextColor = Colors.Black,
                                FontSize = sz2,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,

                            };
                            grille.Add(l1c2, 1, r1 + 1);

                            // The block is split by calendar day; each day, time slot and room
                            // gets its own line.
                            List<DateTime> dates = Exm.Select(x => x.Debut.Date).Distinct().ToList();
                            foreach (DateTime dt in dates)
                            {
                                List<Exam> Exm1 = Exm.FindAll(x => x.Debut.Date == dt);
                                List<string> sal1 = Exm1.Select(x => x.Salle).Distinct().ToList();
                                // Time slot text is start time to start plus the first exam's
                                // Duree in minutes, e.g. Debut 09:00 with Duree 90 gives "09:00 -
                                // 10:30"; when date equals the DateNulle date the slot is an empty
                                // string.
                                List<string> seances1 = Exm1.Select(x => x.date != Tools.DateNulle.Date ? x.Debut.ToString("HH:mm") + " - " + x.Debut.AddMinutes((double)ex1.Duree).ToString("HH:mm") : "").Distinct().ToList();

                                // A day equal to the DateNulle date is shown as an empty cell
                                // rather than a date.
                                string sdt = dt.Date == Tools.DateNulle.Date ? "" : dt.ToString("dd/MM yyyy");

                                var l1c3 = new Label
                                {
                                    Text = sdt,
                                    BackgroundColor = backgroundColor,
                                    TextColor = Colors.Black,
                                    FontSize = sz2,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,

                                };
                                grille.Add(l1c3, 2, r1 + 1);

                                // The date cell spans as many lines as the larger of its slot
                                // count and room count, e.g. one slot in two rooms gives 2.
                                int Nligne = Math.Max(seances1.Count(), sal1.Count());
                                int Nligne1 = Math.Max(Nligne, dates.Count);


                                // Subject and class spans are set again on each day of the loop,
                                // so the value computed for the last day is the one kept.
                                Grid.SetRowSpan(l1c3, Nligne);
                                Grid.SetRowSpan(l1c1, Nligne1);
                                Grid.SetRowSpan(l1c2, Nligne1);


                                // The date, subject and class labels were already added at the
                                // first line of this day; the inner loops only add the time,
                                // duration, group and room cells.
                                foreach (string ss0 in seances1)
                                {
                                    // Rebuilds the same slot text as above so exams can be matched
                                    // to slot ss0 by string equality.
                                    List<Exam> Exm2 = Exm1.FindAll(x => (x.date != Tools.DateNulle.Date ? x.Debut.ToString("HH:mm") + " - " + x.Debut.AddMinutes((double)ex1.Duree).ToString("HH:mm") : "") == ss0);
                                    List<string> sal2 = Exm2.Select(x => x.Salle).Distinct().ToList();


                                    var l1c4 = new Label
                                    {
                                        Text = ss0,
                                        BackgroundColor = backgroundColor,
                                        TextColor = Colors.Black,
                                        FontSize = sz2,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                    };
                                    grille.Add(l1c4, 3, r1 + 1);
                                    // Time and duration cells span one line per distinct room in
                                    // the slot.
                                    Grid.SetRowSpan(l1c4, sal2.Count);

                                    // Duration text comes from the first exam of the slot, while
                                    // the slot end time used the block's first exam.
                                    var l1c5 = new Label
                                    {
                                        Text = Exm2[0].Duree_str,
                                        BackgroundColor = backgroundColor,
                                        TextColor = Colors.Black,
                                        FontSize = sz2,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                    };
                                    grille.Add(l1c5, 4, r1 + 1);
                                    Grid.SetRowSpan(l1c5, sal2.Count);

                                    // Each distinct room in the slot becomes one line holding its
                                    // group text and room name.
                                    foreach (string salle in sal2)
                                    {
                                        List<Exam> Exm3 = Exm2.FindAll(x => x.Salle == salle);
                                        if (Exm3.Count > 0)
                                        {
                                            Exam e = Exm3[0];
                                            // Each exam's groupeTP has every occurrence of its
                                            // class name removed after upper-casing, is passed
                                            // through FirstLetterToUpper, and the pieces are
                                            // joined with no separator; "_DEROG" in the joined
                                            // text then becomes " & dérog.".
                                            string g = string.Join("", Exm3.OrderBy(x => x.derog).Select(x => Tools.FirstLetterToUpper(x.groupeTP.ToUpper().Replace(x.Classe.ToUpper(), ""))).ToList()).Replace("_DEROG", " & dérog.");

                                            var l1c6 = new Label
                                            {
                                                Text = g,
                                                BackgroundColor = backgroundColor,
                                                TextColor = Colors.Black,
                                                FontSize = sz2,
                                                HorizontalTextAlignment = TextAlignment.Center,
                                                VerticalTextAlignment = TextAlignment.Center,
                                            };
                                            grille.Add(l1c6, 5, r1 + 1);

                                            var l1c7 = new Label
                                            {
                                                Text = salle,
                                                BackgroundColor = backgroundColor,
                                                TextColor = Colors.Black,
                                                FontSize = sz2,
                                                HorizontalTextAlignment = TextAlignment.Center,
                                                VerticalTextAlignment = TextAlignment.Center,
                                            };
                                            grille.Add(l1c7, 6, r1 + 1);
                                            // Advancing r1 only here means the next room, slot,
                                            // day or block starts on the following line.
                                            r1++;
                                        }
                                    }
                                }
                            }
                            // Block counter for the colour alternation moves on only when the
                            // block had exams.
                            r2++;
                        }



                    }
                }
                else
                {
                    // With no exams no header is drawn, only this message placed at row 1 across
                    // six columns.
                    var l0 = new Label
                    {

                        Text = "Vous n'avez aucun examen programmé pour cette session.",
                        Margin = 20,
                        BackgroundColor = Colors.Transparent,
                        TextColor = Colors.Black,
                        FontSize = sz3,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,

                    };
                    grille.Add(l0, 0, 1);
                    Grid.SetColumnSpan(l0, 6);

                }
                TabContent.Content = grille;
            }
            else
            {
                // The surveillance tab also starts from a new Grid, so nothing of the Exams tab is
                // kept.
                Grid grille = new Grid()
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Fill
                    ,
                    Margin = 0,
                    ColumnSpacing = 1,
                    RowSpacing = 1

                };
                grille.Children.Clear();
                grille.RowDefinitions.Clear();
                if (ss != null)
                {
                    // Surveillance data is requested only when the session's pub_surv is true;
                    // otherwise a message is shown.
                    if (ss.pub_surv == true)
                    {
                        // Surveillances are requested for the user's Profile_Ens.PiD, so that
                        // profile has to be set for this tab.
                        List<Surveillance> srvs = Tools.GetJoursSUrveillace(usr.Profile_Ens.PiD, ss.id);

                        createTable(grille, ss, srvs);
                    }
                    else
                    {
                        var l0 = new Label
                        {

                            Text = "Le calendrier de surveillance n'est pas disponible pour cette session.",
                            Margin = 20,
                            BackgroundColor = Colors.Transparent,
                            TextColor = Colors.Black,
                            FontSize = sz3,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,

                        };
                        grille.Add(l0, 0, 0);
                        Grid.SetColumnSpan(l0, 6);

                    }
                }
                TabContent.Content = grille;
            }
        }
        // Runs even when ss is null, so the buttons always reflect the requested tab.
        SetActiveTab(sh);


    }

    /// <summary>
    /// The active tab gets a blue background with white text and the other a light grey one with
    /// grey text.
    /// </summary>
    void SetActiveTab(wShow sh)
    {
        if(sh == wShow.Exams)
        {
            Tab1Button.BackgroundColor = Color.FromArgb("#2196F3");
            Tab1Button.TextColor = Colors.White;
            Tab2Button.BackgroundColor = Color.FromArgb("#E0E0E0");
            Tab2Button.TextColor = Colors.Gray;
        }
        else
        {
            Tab1Button.BackgroundColor = Color.FromArgb("#E0E0E0");
            Tab1Button.TextColor = Colors.Gray;
            Tab2Button.BackgroundColor = Color.FromArgb("#2196F3");
            Tab2Button.TextColor = Colors.White;
        }
    }

    /// <summary>
    /// Draws a day-by-slot table of surveillances into g, or a message when srvs is empty; no
    /// column definitions are added, so columns come only from where labels are placed.
    /// </summary>
    void createTable(Grid g, SessionExamens s, List<Surveillance> srvs)
    {
        if(srvs.Count>0)
        {
            g.Children.Clear();
            g.RowDefinitions.Clear();
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            var l0 = new Label
            {
                Text = "Date",
                BackgroundColor = Color.FromArgb("#FF414141"),
                TextColor = Colors.White,
                FontSize = sz,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,

            };
            g.Add(l0, 0, 0);
            // Column i (from 1) is headed by s.Seances[i - 1]; column 0 holds the dates.
            for (int i = 1; i <= s.Seances.Count; i++)
            {
                var l1 = new Label
                {
                    Text = s.Seances[i - 1],
                    BackgroundColor = Color.FromArgb("#FF414141"),
                    TextColor = Colors.White,
                    FontSize = sz,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,

                };
                g.Add(l1, i, 0);
            }



            int offset = 0;
            // Day count is inclusive of both ends: a session from Monday 3rd to Saturday 8th gives
            // dif.Days = 5 and six days; a count below zero makes Enumerable.Range throw.
            TimeSpan dif = s.date_fin - s.date_debut;
            var days = Enumerable.Range(offset, dif.Days+1).Select(offset => s.date_debut.AddDays(offset));
            int r = 1;
            foreach (DateTime d in days)
            {
               
                // Sundays get no row, and r only advances for days that are drawn.
                if (d.DayOfWeek!=DayOfWeek.Sunday)
                {
                   
                    g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Auto) });

                    var l2 = new Label
                    {
                        Text = d.ToString("ddd dd/MM/yy"),
                        BackgroundColor = Color.FromArgb("#FF414141"),
                        TextColor = Colors.White,
                        FontSize = sz,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    g.Add(l2, 0, r);

                    for (int i = 1; i <= s.Seances.Count; i++)
                    {

                        // A cell matches when ldate equals d exactly, including the time of day
                        // carried over from date_debut, and seance equals the 1-based column
                        // index.
                        List<Surveillance> Srv = srvs.FindAll(x => x.ldate == d && x.seance == i);
                        // Slots with at least one surveillance get a translucent green background,
                        // the others translucent grey.
                        var bgc = Srv.Count > 0 ? Color.FromArgb("#5a00ff8a") : Color.FromArgb("#5acccccc");
                        string text = "";
                        if(Srv.Count>0)
                        {
                            // Only the first match decides the text: "abs." in red when it is
                            // marked as an absence, empty otherwise.
                            text = Srv[0].absence ? "abs." : "";
                        }

                        var l1 = new Label
                        {
                            HeightRequest = 35,
                            Text = text,
                            BackgroundColor = bgc,
                            TextColor =Colors.Red,
                            FontSize = sz2,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                        };
                        g.Add(l1, i, r);
                    }
                    r++;
                }
            }
        }
        else
        {           
            // Message for a published session with no surveillance for this user, placed at row 0
            // and spanning five columns.
            var l0 = new Label
            {

                Text =  "Aucune sureveillance programmée pour cette session ",
                Margin = 20,
                BackgroundColor = Colors.Transparent,
                TextColor = Colors.Black,
                FontSize = sz3,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,

            };
            g.Add(l0, 0, 0);
            Grid.SetColumnSpan(l0, 5);
        }
    }
}
