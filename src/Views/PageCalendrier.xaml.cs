/*
 * Shows the university-year calendar as two grids, one per semester, and syncs those dates with
 * the device calendar through IDeviceCalendarService. When the page appears, it asks for calendar
 * read and write access, builds the grids from Tools.GetCalUniv, and sets the agenda button's
 * label and mode. GetAgendaItems compares the server list in Calendrier with the device events for
 * the current year by id, sorting them into items to add, update and delete. The todel flag and
 * the button text record whether the next click removes every synced date or applies that
 * difference.
 */
using SOLDETRO.Models;

namespace SOLDETRO.Views;

public partial class PageCalendrier : ContentPage
{
    private IDeviceCalendarService _calendarService;
    AgendaItems agenda = new AgendaItems();
    List<CalItem> Calendrier = new List<CalItem>();
    /// <summary>
    /// When true, the next button click deletes all device events for the year; when false, it
    /// adds, updates and deletes to match Calendrier.
    /// </summary>
    bool todel;
    public PageCalendrier()
    {
        InitializeComponent();

        _calendarService = MauiProgram.Services.GetService<IDeviceCalendarService>();

    }
    /// <summary>
    /// Any title set inside ShowCalendrier is replaced afterwards by the page entry's title, or by
    /// "Calendrier" when no entry is found.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (await EnsureCalendarPermissionsAsync())
        {
            // The event list returned here is discarded; GetAgendaItems reads it again when it
            // needs it.
            if (_calendarService != null) { _calendarService.GetEventList(Tools.AU); ShowCalendrier(); }
        }
        else
        {
            await Application.Current.MainPage.DisplayAlert("Permission refusée", "L'accès au calendrier est requis.", "OK");
        }
        MasterPageItem? page = await Tools.GetPageByTargetAsync(this.GetType());
        if(page != null) { Tools.Analytics.LogScreenView(page.Title_ga4); Title = page.Title; }
        else
        {
            Title = "Calendrier";
        }
    }
    /// <summary>
    /// Loads configs and the year on first use, fetches this user's items for Tools.AU, and fills
    /// CalS1 and CalS2. Items whose semestre is neither "1" nor "2" appear in neither grid.
    /// </summary>
    private void ShowCalendrier()
    {
        try
        {
            #region Affichage Calendrier
            Tools.EnableActivityIndicator(activity, true);

            if (!Tools.isConfigLoaded) { Tools.Configs = Tools.LoadConfigs(Tools.Institut); };
            if (!Tools.isAnneeUnivLoaded) { Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ); }
            this.Title = "Calendrier de l'A.U. " + Tools.AU.AU;
            Calendrier = Tools.GetCalUniv(Tools.CurrentUser, Tools.AU.id);
            List<CalItem> calS1 = Calendrier.FindAll(x => x.semestre == "1");
            List<CalItem> calS2 = Calendrier.FindAll(x => x.semestre == "2");
            #region remplir les calendriers
            ShowCalendrier(CalS1, calS1);
            ShowCalendrier(CalS2, calS2);
            #endregion remplir les calendriers
            // CheckMAJCalendrier is async void and is not awaited, so the activity indicator can
            // be hidden before the button label is settled. Its exceptions also bypass this catch.
            CheckMAJCalendrier(calS2);
            #endregion Affichage Calendrier

            Tools.EnableActivityIndicator(activity, false);
        }

        catch (Exception ex)
        {
            Tools.EnableActivityIndicator(activity, false);
            DisplayAlert("Erreur!", ex.Message, "Ok");
        }
    }
    /// <summary>
    /// Handles only read access; OnAppearing calls the plural variant below.
    /// </summary>
    public async Task<bool> EnsureCalendarPermissionAsync()
    {
        var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.CalendarRead>();

        if (status != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
        {
            status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.CalendarRead>();
        }

        return status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
    }
    /// <summary>
    /// Asks only for the permissions not yet granted, then returns true only when both read and
    /// write end up granted.
    /// </summary>
    public async Task<bool> EnsureCalendarPermissionsAsync()
    {
        var readStatus = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.CalendarRead>();
        var writeStatus = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.CalendarWrite>();

        if (readStatus != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
            readStatus = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.CalendarRead>();

        if (writeStatus != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
            writeStatus = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.CalendarWrite>();

        return readStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted &&
               writeStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
    }

    /// <summary>
    /// Lays out one row per event, with its name label spanning all rows of events that share that
    /// trimmed name. For example, names "Examens", "Examens", "Vacances" give "Examens" at row 0
    /// spanning 2 and "Vacances" at row 2. An empty list leaves the grid with no children and no
    /// columns.
    /// </summary>
    private void ShowCalendrier(Grid g, List<CalItem> Cal)
    {
        g.Children.Clear();
        g.ColumnDefinitions.Clear();
        if (Cal.Count > 0)
        {
            #region Supression des limites du Calendrier s'il existe dans l'A.U.
            // Column 0 holds the name. Students get one 175-wide dates column; other users get a
            // 100-wide Concerned column before a 125-wide dates column.
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            if (Tools.CurrentUser.Type == TypeUser.Etudiant)
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(175) });
            else
            {
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(125) });
            }
            #endregion Supression des limites du Calendrier s'il existe dans l'A.U.
            double labelSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            List<string> EventsCat = Cal.Select(x => x.Nom.Trim()).Distinct().ToList();
            int c = 0;
            int r = 0;
            foreach (var cat in EventsCat)
            {
                List<CalItem> evs = Cal.FindAll(x => x.Nom.Trim() == cat.Trim());
                // The colour alternates per name group, using counter c, not per row, so all rows
                // of one group share a shade.
                Color clrrow = c % 2 == 0 ? Tools.clr2 : Tools.clr1;
                #region Row
                Label lblTitle = new Label
                {
                    Text = cat.Trim(),
                    FlowDirection = FlowDirection.RightToLeft,
                    BackgroundColor = clrrow,
                    TextColor = Colors.Black,
                    FontSize = labelSize,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(0, 0, 5, 0),
                    FontAttributes = FontAttributes.Bold
                };
                g.Add(lblTitle, 0, r); Grid.SetRowSpan(lblTitle, evs.Count);
                foreach (var ev in evs)
                {
                    // ic is the column for the dates label: 1 for students, or 2 once the
                    // Concerned label has taken column 1.
                    int ic = 1;
                    if (Tools.CurrentUser.Type != TypeUser.Etudiant)
                    {
                        Label lblConcerns = new Label
                        {
                            Text = ev.Concerned,
                            FlowDirection = FlowDirection.RightToLeft,
                            BackgroundColor = clrrow,
                            TextColor = Colors.Black,
                            FontSize = labelSize,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            Padding = new Thickness(0, 0, 5, 0)
                        };
                        g.Add(lblConcerns, ic, r);
                        ic = 2;
                    }
                    Label lblDates = new Label
                    {
                        Text = ev.Dates,
                        FlowDirection = FlowDirection.RightToLeft,
                        BackgroundColor = clrrow,
                        TextColor = Colors.Black,
                        FontSize = labelSize,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Padding = new Thickness(0, 0, 5, 0)
                    };
                    g.Add(lblDates, ic, r);
                    // r counts rows across all groups, so the next group's name label starts right
                    // below the last event row.
                    r += 1;
                }
                c += 1;
                #endregion Row
            }
        }
    }
    /// <summary>
    /// An empty GMail hides the button. Otherwise the label and todel depend on the device state.
    /// With no write permission, or no device events for the year, the mode is "add". If device
    /// events exist and differ from the server list, the mode is "update". If they match exactly,
    /// the mode is "delete".
    /// </summary>
    private async void CheckMAJCalendrier(List<CalItem> AUCal)
    {
        if (Tools.CurrentUser.GMail.Trim() != "")
        {
            btn_agenda.IsVisible = true;
            if (await Permissions.CheckStatusAsync<Permissions.CalendarWrite>() == PermissionStatus.Granted)
            {
                agenda = GetAgendaItems(Calendrier);
                if (agenda.Agenda_Items.Count > 0)
                {
                    if (agenda.Items_Add.Count > 0 || agenda.Items_Delete.Count > 0 || agenda.Items_Update.Count > 0)
                    {
                        todel = false;
                        btn_agenda.Text = "MàJ des dates dans mon agenda";
                    }
                    else
                    {
                        todel = true;
                        btn_agenda.Text = "Supprimer les dates de mon agenda";
                    }
                }
                else
                {
                    todel = false;
                    btn_agenda.Text = "Ajouter les dates à mon agenda";
                }
            }
            else
            {
                todel = false;
                btn_agenda.Text = "Ajouter les dates à mon agenda";
            }
        }
        else { btn_agenda.IsVisible = false; }
    }
    /// <summary>
    /// Matches server and device items by id. Example: server ids {1,2,3} and device ids {2,3,4},
    /// with item 2 renamed, give Add=[1], Update=[2] and Delete=[4]. The loops read the Calendrier
    /// field, not aUCal.
    /// </summary>
    private AgendaItems GetAgendaItems(List<CalItem> aUCal)
    {
        AgendaItems ag = new AgendaItems();
        List<CalItem> Items_Add = new List<CalItem>();
        List<CalItem> Items_Delete = new List<CalItem>();
        List<CalItem> Items_Update = new List<CalItem>();
        List<CalItem> agenda_items = _calendarService.GetEventList(Tools.AU);
        foreach (var item in Calendrier)
        {
            var exist = agenda_items.FindIndex(x => x.id == item.id);
            if (exist < 0)
            {
                Items_Add.Add(item);
                continue;
            }
            CalItem oldItem = agenda_items[exist];
            // Compares names and Concerned case-insensitively, and Concerned only for
            // non-students. Dates are compared by day only, so a change in time of day alone
            // triggers no update.
            if ((oldItem.Nom.ToLower() != item.Nom.ToLower())
                || ((item.Concerned.ToLower() != oldItem.Concerned.ToLower()) && (Tools.CurrentUser.Type != TypeUser.Etudiant))
                || (item.dfrom.Date != oldItem.dfrom.Date)
                || (item.dto.Date != oldItem.dto.Date))
            {
                // The device entry receives the server values, so UpdateEvents works on the entry
                // already known to the device.
                oldItem.Nom = item.Nom;
                oldItem.Concerned = item.Concerned;
                oldItem.dfrom = item.dfrom;
                oldItem.dto = item.dto;
                Items_Update.Add(oldItem);
                continue;
            }
        }
        foreach (var item in agenda_items)
        {
            if (Calendrier.FindIndex(x => x.id == item.id) < 0)
            {
                Items_Delete.Add(item);
                continue;
            }
        }
        ag.Agenda_Items = agenda_items;
        ag.Items_Add = Items_Add;
        ag.Items_Delete = Items_Delete;
        ag.Items_Update = Items_Update;
        return ag;
    }

    /// <summary>
    /// Re-requests both permissions, ignoring the results, and recomputes the difference at click
    /// time rather than reusing the one from page load.
    /// </summary>
    private async void btn_agenda_Clicked(object sender, EventArgs e)
    {
        #region Update Agenda Calendar
        Tools.EnableActivityIndicator(activity,true);
        await Task.Delay(1000);
        await Permissions.RequestAsync<Permissions.CalendarRead>();
        await Permissions.RequestAsync<Permissions.CalendarWrite>();

        agenda = GetAgendaItems(Calendrier);

        if (todel)
        {
            // Delete mode removes every device event for the year, not only those in Calendrier,
            // then switches the button back to add mode.
            _calendarService.DeleteEventList(agenda.Agenda_Items);
            todel = false;
            btn_agenda.Text = "Ajouter les dates à mon agenda";
        }
        else
        {
            // Applies updates, then deletes, then adds, and afterwards switches the button to
            // delete mode whatever lists were empty.
            if (agenda.Items_Update.Count > 0)
                _calendarService.UpdateEvents(agenda.Items_Update);

            if (agenda.Items_Delete.Count > 0)
                _calendarService.DeleteEventList(agenda.Items_Delete);

            if (agenda.Items_Add.Count > 0)
                _calendarService.AddItemCalendar(agenda.Items_Add);

            todel = true;
            btn_agenda.Text = "Supprimer les dates de mon agenda";
        }
        Tools.EnableActivityIndicator(activity, false);
        #endregion Update Agenda Calendar
    }
}
