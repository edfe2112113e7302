/*
 * Shows the signed-in teacher's teaching absences, supervision absences and leave in three tabs,
 * with the whole page built in code. The constructor loads shared settings if they are not loaded
 * yet and fetches the teacher's absence record. It then fills each tab's ListView through
 * ShowList, which colours the rows and chooses between the table and its empty-state label. The
 * teaching list can be replaced later by a "RefreshListView" message. Tapping a teaching row
 * stores it in NavigationDataService and opens "AbsenceDetail".
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using SOLDETRO;
using SOLDETRO.Models;
using Microsoft.Maui.Layouts;
using System.Net.Http;

namespace SOLDETRO.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PageAbsEns : ContentPage
{
    private Button Tab1Button;
    private Button Tab2Button;
    private Button Tab3Button;
    private Grid Tab1Content;
    private Label LabelAbsences;
    private StackLayout GAbsences;
    private Grid GEns;
    private ListView ListAbsEns;
    private Grid Tab2Content;
    private Label LabelSurv;
    private StackLayout GSurvs;
    private ListView ListAbsSurv;
    private Grid Tab3Content;
    private Label LabelConges;
    private StackLayout GConges;
    private ListView ListConges;
    private ActivityIndicator activity;

    public PageAbsEns()
    {
        InitializeComponent();
        // Registered before the try block, so a later refresh message still reaches the page even
        // if the first load throws.
        WeakReferenceMessenger.Default.Register<ValueChangedMessage<List<AbSEnsItem>>, string>(this, "RefreshListView", (r, m) => ShowAbsEns(m.Value));
        try
        {
            // Configs must be loaded first because the academic-year load reads
            // Configs.annee_univ.
            if (!Tools.isConfigLoaded) Tools.Configs = Tools.LoadConfigs(Tools.Institut);
            if (!Tools.isAnneeUnivLoaded) Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ);
            absProf abs = Tools.GetEnsAbs(Tools.CurrentUser.Profile_Ens.PiD);
            // Kept in Tools.lEnsAbs so other code can share it; a null list becomes empty so
            // ShowList shows "Aucune Absence." rather than failing.
            Tools.lEnsAbs = abs.Ens ?? new List<AbSEnsItem>();
            ShowAbsEns(Tools.lEnsAbs);
            ShowList(abs.Survs ?? new List<AbSSurvItem>(), ListAbsSurv, LabelSurv, GSurvs, (x, c) => x.Clr = c);
            ShowList(abs.Conges ?? new List<CongeItem>(), ListConges, LabelConges, GConges, (x, c) => x.Clr = c);
        }
        catch (Exception ex)
        {
            // On any load error the message is shown and each list keeps the state
            // InitializeComponent gave it.
            DisplayAlert("Erreur!", ex.Message, "Ok");
        }
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        // When no menu entry matches this page type, no screen view is logged and a fixed title is
        // used.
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

    void ShowAbsEns(List<AbSEnsItem> list) =>
        ShowList(list, ListAbsEns, LabelAbsences, GAbsences, (x, c) => x.Clr = c);

    /// <summary>Shows a list with alternating row colours, or its empty-state label when it is empty.</summary>
    static void ShowList<T>(List<T> list, ListView view, Label empty, StackLayout panel, Action<T, Color> setClr)
    {
        // Even indexes get clr2 and odd ones clr1, so rows 0, 1, 2 are coloured clr2, clr1, clr2.
        for (int i = 0; i < list.Count; i++)
            setClr(list[i], i % 2 == 0 ? Tools.clr2 : Tools.clr1);
        // Clearing the source first makes the view rebind even when the same list object is passed
        // again.
        view.ItemsSource = null;
        view.ItemsSource = list;
        empty.IsVisible = list.Count == 0;
        panel.IsVisible = list.Count > 0;
    }

    void ShowTab(int tab)
    {
        var buttons = new[] { Tab1Button, Tab2Button, Tab3Button };
        var contents = new[] { Tab1Content, Tab2Content, Tab3Content };
        // Exactly one of the three tabs is visible and highlighted; the others get the grey,
        // black-text style.
        for (int i = 0; i < 3; i++)
        {
            contents[i].IsVisible = i == tab;
            buttons[i].BackgroundColor = Color.FromArgb(i == tab ? "#2196F3" : "#E0E0E0");
            buttons[i].TextColor = i == tab ? Colors.White : Colors.Black;
        }
    }

    private void Tab1Button_Clicked(object sender, EventArgs e) => ShowTab(0);

    private void Tab2Button_Clicked(object sender, EventArgs e) => ShowTab(1);

    private void Tab3Button_Clicked(object sender, EventArgs e) => ShowTab(2);

    private async void ListAbsEns_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem is not AbSEnsItem abs) return;
        // Clearing the selection lets the same row be tapped again; the event this raises has a
        // null item and stops at the type check.
        ListAbsEns.SelectedItem = null;
        NavigationDataService.SelectedAbs = abs;
        await Shell.Current.GoToAsync("AbsenceDetail");
    }

    /// <summary>One cell of a row: a label bound to a field of the item, on the row's colour.</summary>
    static Label RowLabel(string path, int column, TextAlignment align = TextAlignment.Center)
    {
        var label = new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalTextAlignment = align,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = Colors.Black
        };
        // The path is resolved against the row's item, and "Clr" picks up the colour ShowList
        // assigned.
        label.SetBinding(Label.TextProperty, path);
        label.SetBinding(BackgroundColorProperty, "Clr");
        Grid.SetColumn(label, column);
        return label;
    }

    static ViewCell Row(int[] widths, params Label[] cells)
    {
        var grid = new Grid { ColumnSpacing = 2, Padding = new Thickness(1) };
        foreach (int w in widths)
            grid.ColumnDefinitions.Add(new ColumnDefinition(w == 0 ? GridLength.Star : new GridLength(w)));
        foreach (var cell in cells)
            grid.Add(cell);
        return new ViewCell { View = grid };
    }

    /// <summary>
    /// These widths match the columns of the tab's header grid, so cells line up under their
    /// headings.
    /// </summary>
    private object LoadAbsEnsTemplate() => Row(new[] { 90, 0, 90, 50, 50 },
        RowLabel("date", 0), RowLabel("matiere", 1, TextAlignment.Start), RowLabel("groupes", 2), RowLabel("justifie", 3), RowLabel("rattrapage", 4));

    private object LoadAbsSurvTemplate() => Row(new[] { 25, 0, 90, 80, 50 },
        RowLabel("N", 0), RowLabel("session", 1, TextAlignment.Start), RowLabel("date", 2), RowLabel("seances", 3), RowLabel("justifie", 4));

    private object LoadCongesTemplate() => Row(new[] { 25, 0, 75, 100, 100 },
        RowLabel("N", 0), RowLabel("Motif", 1, TextAlignment.Start), RowLabel("NJours", 2), RowLabel("From", 3), RowLabel("Reprise", 4));

    /// <summary>
    /// Builds the whole visual tree and assigns every field, so it must run before the constructor
    /// touches any list.
    /// </summary>
    private void InitializeComponent()
    {
        SetBinding(TitleProperty, new Binding("Title"));
        BackgroundImageSource = ImageSource.FromFile("bg.webp");

        var root = new AbsoluteLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        var mainGrid = new Grid
        {
            Padding = new Thickness(0, 0, 0, 0),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        AbsoluteLayout.SetLayoutBounds(mainGrid, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);

        Tab1Button = new Button
        {
            BackgroundColor = Color.FromArgb("#2196F3"),
            Text = "Enseignement",
            TextColor = Colors.White
        };
        Tab1Button.Clicked += Tab1Button_Clicked;
        mainGrid.Add(Tab1Button, 0, 0);

        Tab2Button = new Button
        {
            BackgroundColor = Color.FromArgb("#E0E0E0"),
            Text = "Surveillance",
            TextColor = Colors.Black
        };
        Tab2Button.Clicked += Tab2Button_Clicked;
        mainGrid.Add(Tab2Button, 1, 0);

        Tab3Button = new Button
        {
            BackgroundColor = Color.FromArgb("#E0E0E0"),
            Text = "Congés",
            TextColor = Colors.Black
        };
        Tab3Button.Clicked += Tab3Button_Clicked;
        mainGrid.Add(Tab3Button, 2, 0);

        var scroll = new ScrollView
        {
            BackgroundColor = Colors.Transparent,
            Orientation = ScrollOrientation.Vertical,
            VerticalOptions = LayoutOptions.FillAndExpand,
            VerticalScrollBarVisibility = ScrollBarVisibility.Default
        };

        var tabsGrid = new Grid();

        // Teaching absences
        Tab1Content = CreateTabContent(true);

        LabelAbsences = new Label
        {
            Padding = new Thickness(25),
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            IsVisible = false,
            Text = "Aucune Absence.",
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        Tab1Content.Add(LabelAbsences);

        GAbsences = new StackLayout { IsVisible = false };

        GEns = new Grid
        {
            Margin = new Thickness(1),
            Padding = new Thickness(1),
            ColumnSpacing = 2,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowSpacing = 1,
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition(new GridLength(90)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(90)),
                new ColumnDefinition(new GridLength(50)),
                new ColumnDefinition(new GridLength(50))
            },
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition(new GridLength(30))
            }
        };
        GEns.Add(CreateHeaderLabel("Date"), 0);
        GEns.Add(CreateHeaderLabel("Cours"), 1);
        GEns.Add(CreateHeaderLabel("Groupes"), 2);
        GEns.Add(CreateHeaderLabel("Justif."), 3);
        GEns.Add(CreateHeaderLabel("Ratt."), 4);
        GAbsences.Add(GEns);

        ListAbsEns = new ListView
        {
            RowHeight = 50,
            SeparatorColor = Colors.Black,
            SeparatorVisibility = SeparatorVisibility.Default,
            ItemTemplate = new DataTemplate(LoadAbsEnsTemplate)
        };
        ListAbsEns.ItemSelected += ListAbsEns_ItemSelected;
        GAbsences.Add(ListAbsEns);
        Tab1Content.Add(GAbsences);
        tabsGrid.Add(Tab1Content);

        // Supervision absences
        Tab2Content = CreateTabContent(false);

        var survStack = new StackLayout();

        LabelSurv = new Label
        {
            Padding = new Thickness(25),
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            Text = "Aucune absence.",
            TextColor = Colors.Black,
            VerticalOptions = LayoutOptions.Start
        };
        survStack.Add(LabelSurv);

        GSurvs = new StackLayout();

        var survHeader = new Grid
        {
            Margin = new Thickness(0),
            ColumnSpacing = 1,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowSpacing = 1,
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition(new GridLength(25)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(90)),
                new ColumnDefinition(new GridLength(80)),
                new ColumnDefinition(new GridLength(50))
            },
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition(new GridLength(33))
            }
        };
        survHeader.Add(CreateHeaderLabel("N"), 0);
        survHeader.Add(CreateHeaderLabel("Session"), 1);
        survHeader.Add(CreateHeaderLabel("date"), 2);
        survHeader.Add(CreateHeaderLabel("Séances"), 3);
        survHeader.Add(CreateHeaderLabel("Justif."), 4);
        GSurvs.Add(survHeader);

        ListAbsSurv = new ListView
        {
            RowHeight = 50,
            SeparatorVisibility = SeparatorVisibility.Default,
            ItemTemplate = new DataTemplate(LoadAbsSurvTemplate)
        };
        GSurvs.Add(ListAbsSurv);
        survStack.Add(GSurvs);
        Tab2Content.Add(survStack);
        tabsGrid.Add(Tab2Content);

        // Leave
        Tab3Content = CreateTabContent(false);

        LabelConges = new Label
        {
            Padding = new Thickness(60),
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            Text = "Aucun congé enregistré.",
            TextColor = Colors.Red,
            VerticalOptions = LayoutOptions.Start
        };
        Tab3Content.Add(LabelConges);

        GConges = new StackLayout();

        var congesHeader = new Grid
        {
            Margin = new Thickness(0),
            ColumnSpacing = 1,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowSpacing = 1,
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition(new GridLength(25)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(75)),
                new ColumnDefinition(new GridLength(100)),
                new ColumnDefinition(new GridLength(100))
            },
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition(new GridLength(30))
            }
        };
        congesHeader.Add(CreateHeaderLabel("N"), 0);
        congesHeader.Add(CreateHeaderLabel("Motif"), 1);
        congesHeader.Add(CreateHeaderLabel("Durée"), 2);
        congesHeader.Add(CreateHeaderLabel("à partir du"), 3);
        congesHeader.Add(CreateHeaderLabel("Reprise"), 4);
        GConges.Add(congesHeader);

        ListConges = new ListView
        {
            RowHeight = 60,
            SeparatorVisibility = SeparatorVisibility.Default,
            ItemTemplate = new DataTemplate(LoadCongesTemplate)
        };
        GConges.Add(ListConges);
        Tab3Content.Add(GConges);
        tabsGrid.Add(Tab3Content);

        scroll.Content = tabsGrid;
        mainGrid.Add(scroll, 0, 1);
        Grid.SetColumnSpan(scroll, 3);
        root.Add(mainGrid);

        activity = new ActivityIndicator
        {
            BackgroundColor = Colors.Transparent,
            IsEnabled = false,
            IsRunning = false,
            IsVisible = false
        };
        AbsoluteLayout.SetLayoutBounds(activity, new Rect(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        AbsoluteLayout.SetLayoutFlags(activity, AbsoluteLayoutFlags.PositionProportional);
        root.Add(activity);

        Content = root;
    }

    /// <summary>
    /// Only the first tab's grid starts visible; ShowTab switches them afterwards.
    /// </summary>
    private static Grid CreateTabContent(bool isVisible)
    {
        return new Grid
        {
            Margin = new Thickness(0, 10, 0, 0),
            Padding = new Thickness(2),
            HorizontalOptions = LayoutOptions.Fill,
            IsVisible = isVisible,
            VerticalOptions = LayoutOptions.Fill
        };
    }

    /// <summary>
    /// Dark heading cell used for every column title of the three tables.
    /// </summary>
    private static Label CreateHeaderLabel(string text)
    {
        return new Label
        {
            BackgroundColor = Color.FromArgb("#414141"),
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = text,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.FillAndExpand,
            VerticalTextAlignment = TextAlignment.Center
        };
    }
}
