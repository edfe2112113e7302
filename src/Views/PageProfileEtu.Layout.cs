/*
 * Builds the profile form's control tree in code and stores the data controls in fields. A header
 * places the name and filière labels and a framed photo button over an image by proportional
 * bounds; the button's Clicked goes to OnPickPhotoButtonClicked. Three colored frames follow, with
 * grids for general, contact and baccalauréat data, then a save button wired to save_clicked, all
 * inside a scroll view. Local helpers place controls by row, column and span on grids of ten equal
 * columns and 35-unit rows.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace SOLDETRO.Views;

public partial class PageProfileEtu : ContentPage
{
    Label LabelNom, LabelFiliere, LCIN, LNCE, EPrenomFr, ENomFr;
    ImageButton Profile_Image;
    ScrollView stack;
    Entry EPrenomAr, ENomAr, ELieuNaissFr, ELieuNaissAr, EAdresse, ECodeP, EVille, EMobile, EEmail, EParent, EMobileParent;
    DatePicker DateNaissP;
    Picker PSexe, PNat, PPays, PGouv, PLien, PAnneeBac, PSection, PSession, PMention;
    ActivityIndicator activity;

    /// <summary>
    /// Tells nullable analysis that every listed field is non-null once this method returns.
    /// </summary>
    [MemberNotNull(nameof(LabelNom))]
    [MemberNotNull(nameof(LabelFiliere))]
    [MemberNotNull(nameof(Profile_Image))]
    [MemberNotNull(nameof(stack))]
    [MemberNotNull(nameof(LCIN))]
    [MemberNotNull(nameof(LNCE))]
    [MemberNotNull(nameof(EPrenomFr))]
    [MemberNotNull(nameof(EPrenomAr))]
    [MemberNotNull(nameof(ENomFr))]
    [MemberNotNull(nameof(ENomAr))]
    [MemberNotNull(nameof(DateNaissP))]
    [MemberNotNull(nameof(PSexe))]
    [MemberNotNull(nameof(ELieuNaissFr))]
    [MemberNotNull(nameof(ELieuNaissAr))]
    [MemberNotNull(nameof(PNat))]
    [MemberNotNull(nameof(EAdresse))]
    [MemberNotNull(nameof(ECodeP))]
    [MemberNotNull(nameof(EVille))]
    [MemberNotNull(nameof(PPays))]
    [MemberNotNull(nameof(PGouv))]
    [MemberNotNull(nameof(EMobile))]
    [MemberNotNull(nameof(EEmail))]
    [MemberNotNull(nameof(EParent))]
    [MemberNotNull(nameof(PLien))]
    [MemberNotNull(nameof(EMobileParent))]
    [MemberNotNull(nameof(PAnneeBac))]
    [MemberNotNull(nameof(PSection))]
    [MemberNotNull(nameof(PSession))]
    [MemberNotNull(nameof(PMention))]
    [MemberNotNull(nameof(activity))]
    private void InitializeComponent()
    {
        // Page resources
        var buttonStyle = new Style(typeof(Button));
        buttonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
        buttonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
        buttonStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Colors.Transparent });
        buttonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 40 });
        buttonStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 0d });
        buttonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 100d });
        buttonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromArgb("#CC5C5B5B") });
        buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Colors.White });

        var resources = new ResourceDictionary();
        resources.Add("buttonStyle", buttonStyle);
        Resources = resources;

        SetBinding(Page.TitleProperty, new Binding("Title"));
        BackgroundImageSource = ImageSource.FromFile("bg.webp");

        // Header
        var headerImage = new Image
        {
            Aspect = Aspect.Fill,
            Source = ImageSource.FromFile("bgh.png")
        };
        AbsoluteLayout.SetLayoutBounds(headerImage, new Rect(0d, 0d, 1d, 0.6));
        AbsoluteLayout.SetLayoutFlags(headerImage, AbsoluteLayoutFlags.All);

        LabelNom = new Label
        {
            Padding = new Thickness(10d, 0d, 0d, 0d),
            BackgroundColor = Colors.Transparent,
            FontAttributes = FontAttributes.Bold,
            FontSize = 17d,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.White
        };
        AbsoluteLayout.SetLayoutBounds(LabelNom, new Rect(0d, 0.15, -1d, -1d));
        AbsoluteLayout.SetLayoutFlags(LabelNom, AbsoluteLayoutFlags.PositionProportional);

        LabelFiliere = new Label
        {
            Padding = new Thickness(10d, 0d, 0d, 0d),
            BackgroundColor = Colors.Transparent,
            FontAttributes = FontAttributes.Bold,
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = Color.FromArgb("#000000"),
            VerticalTextAlignment = TextAlignment.Center,
            WidthRequest = 275d
        };
        AbsoluteLayout.SetLayoutBounds(LabelFiliere, new Rect(0d, 0.7, -1d, -1d));
        AbsoluteLayout.SetLayoutFlags(LabelFiliere, AbsoluteLayoutFlags.PositionProportional);

        Profile_Image = new ImageButton
        {
            Aspect = Aspect.AspectFill,
            BackgroundColor = Colors.Transparent,
            BorderColor = Colors.Transparent,
            BorderWidth = 0d,
            HorizontalOptions = LayoutOptions.Fill,
            Source = ImageSource.FromFile("noavatar.png"),
            VerticalOptions = LayoutOptions.Fill
        };
        Profile_Image.Clicked += OnPickPhotoButtonClicked;

        var photoFrame = new Frame
        {
            Padding = new Thickness(0d),
            CornerRadius = 7f,
            HasShadow = true,
            HeightRequest = 135d,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 105d,
            Content = Profile_Image
        };
        AbsoluteLayout.SetLayoutBounds(photoFrame, new Rect(0.95, 0d, -1d, -1d));
        AbsoluteLayout.SetLayoutFlags(photoFrame, AbsoluteLayoutFlags.PositionProportional);

        var headerLayout = new AbsoluteLayout
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        headerLayout.Children.Add(headerImage);
        headerLayout.Children.Add(LabelNom);
        headerLayout.Children.Add(LabelFiliere);
        headerLayout.Children.Add(photoFrame);

        var headerGrid = new Grid
        {
            Margin = new Thickness(0d, 0d, 0d, 20d),
            HeightRequest = 120d,
            HorizontalOptions = LayoutOptions.Fill
        };
        headerGrid.Children.Add(headerLayout);

        // General information
        var generalTitle = SectionTitle("Informations générales");
        Grid.SetRow(generalTitle, 2);
        Grid.SetColumn(generalTitle, 0);
        generalTitle.Padding = new Thickness(5d);

        var generalGrid = FormGrid(6);
        generalGrid.Children.Add(Caption("N° CIN :", 0, 0, 2));
        LCIN = ValueLabel(0, 2, 3, TextAlignment.Start);
        generalGrid.Children.Add(LCIN);
        generalGrid.Children.Add(Caption("N° Inscrit :", 0, 5, 2));
        LNCE = ValueLabel(0, 7, 3, TextAlignment.Start);
        generalGrid.Children.Add(LNCE);

        generalGrid.Children.Add(Caption("Prénom  :", 1, 0, 2));
        EPrenomFr = ValueLabel(1, 2, 3, TextAlignment.Center);
        generalGrid.Children.Add(EPrenomFr);
        EPrenomAr = FormEntry(1, 5, 3, TextAlignment.Center, true);
        generalGrid.Children.Add(EPrenomAr);
        generalGrid.Children.Add(Caption("الإسم :", 1, 8, 2));

        generalGrid.Children.Add(Caption("Nom  :", 2, 0, 2));
        ENomFr = ValueLabel(2, 2, 3, TextAlignment.Center);
        generalGrid.Children.Add(ENomFr);
        ENomAr = FormEntry(2, 5, 3, TextAlignment.Center, true);
        generalGrid.Children.Add(ENomAr);
        generalGrid.Children.Add(Caption("اللقب :", 2, 8, 2));

        generalGrid.Children.Add(Caption("Date Naiss. :", 3, 0, 2, 13d));
        DateNaissP = new DatePicker
        {
            BackgroundColor = Colors.Transparent,
            FontAttributes = FontAttributes.Italic,
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(DatePicker)),
            Format = "dd MMM yyyy",
            TextColor = Colors.Black
        };
        Place(DateNaissP, 3, 2, 3);
        generalGrid.Children.Add(DateNaissP);
        generalGrid.Children.Add(Caption("Sexe :", 3, 5, 2));
        PSexe = FormPicker(3, 7, 3, true);
        generalGrid.Children.Add(PSexe);

        generalGrid.Children.Add(Caption("Lieu Naiss. :", 4, 0, 2, 13d));
        ELieuNaissFr = FormEntry(4, 2, 3, TextAlignment.Center, false);
        generalGrid.Children.Add(ELieuNaissFr);
        ELieuNaissAr = FormEntry(4, 5, 3, TextAlignment.Center, true);
        generalGrid.Children.Add(ELieuNaissAr);
        generalGrid.Children.Add(Caption("مكان الولادة :", 4, 8, 2));

        generalGrid.Children.Add(Caption("Nationalité  :", 5, 0, 3));
        PNat = FormPicker(5, 3, 5, true);
        generalGrid.Children.Add(PNat);

        // Contact details
        var contactTitle = SectionTitle("Coordonnées");

        var contactGrid = FormGrid(7);
        contactGrid.Children.Add(Caption("Adresse:", 0, 0, 2));
        EAdresse = FormEntry(0, 2, 8, TextAlignment.Start, false);
        contactGrid.Children.Add(EAdresse);

        contactGrid.Children.Add(Caption("Code Postal:", 1, 0, 2, 13d));
        ECodeP = FormEntry(1, 2, 3, TextAlignment.Center, false);
        contactGrid.Children.Add(ECodeP);
        contactGrid.Children.Add(Caption("Ville:", 1, 5, 2));
        EVille = FormEntry(1, 7, 3, TextAlignment.Center, false);
        contactGrid.Children.Add(EVille);

        contactGrid.Children.Add(Caption("Pays:", 2, 0, 2));
        PPays = FormPicker(2, 2, 3, false);
        contactGrid.Children.Add(PPays);
        contactGrid.Children.Add(Caption("Gouv.:", 2, 5, 2));
        PGouv = FormPicker(2, 7, 3, false);
        contactGrid.Children.Add(PGouv);

        contactGrid.Children.Add(Caption("Mobile:", 3, 0, 2));
        EMobile = FormEntry(3, 2, 8, TextAlignment.Center, false);
        contactGrid.Children.Add(EMobile);

        contactGrid.Children.Add(Caption("Email:", 4, 0, 2));
        EEmail = FormEntry(4, 2, 8, TextAlignment.Center, false);
        contactGrid.Children.Add(EEmail);

        contactGrid.Children.Add(Caption("Parent:", 5, 0, 2));
        EParent = FormEntry(5, 2, 3, TextAlignment.Center, false);
        contactGrid.Children.Add(EParent);
        contactGrid.Children.Add(Caption("Lien:", 5, 5, 2));
        PLien = FormPicker(5, 7, 3, false);
        contactGrid.Children.Add(PLien);

        contactGrid.Children.Add(Caption("Mobile du parent:", 6, 0, 3));
        EMobileParent = FormEntry(6, 3, 7, TextAlignment.Center, false);
        contactGrid.Children.Add(EMobileParent);

        // Baccalaureate
        var bacTitle = SectionTitle("Baccalauréat");

        var bacGrid = FormGrid(4);
        bacGrid.Children.Add(Caption("Année du Bac:", 0, 0, 3));
        PAnneeBac = FormPicker(0, 3, 7, false);
        bacGrid.Children.Add(PAnneeBac);
        bacGrid.Children.Add(Caption("Section :", 1, 0, 3));
        PSection = FormPicker(1, 3, 7, false);
        bacGrid.Children.Add(PSection);
        bacGrid.Children.Add(Caption("Session :", 2, 0, 3));
        PSession = FormPicker(2, 3, 7, false);
        bacGrid.Children.Add(PSession);
        bacGrid.Children.Add(Caption("Mention :", 3, 0, 3));
        PMention = FormPicker(3, 3, 7, false);
        bacGrid.Children.Add(PMention);

        // Save button
        var saveButton = new Button
        {
            Margin = new Thickness(20d),
            BackgroundColor = Color.FromArgb("#CC585858"),
            BorderColor = Colors.Transparent,
            BorderWidth = 1d,
            CornerRadius = 7,
            Style = buttonStyle,
            Text = "Enregistrer",
            TextColor = Colors.White,
            WidthRequest = 150d
        };
        saveButton.Clicked += save_clicked;

        var form = new StackLayout { Orientation = StackOrientation.Vertical };
        form.Children.Add(generalTitle);
        form.Children.Add(Section(Color.FromArgb("#7FB2FF78"), generalGrid));
        form.Children.Add(contactTitle);
        form.Children.Add(Section(Color.FromArgb("#7FFCE6A8"), contactGrid));
        form.Children.Add(bacTitle);
        form.Children.Add(Section(Color.FromArgb("#7FF0A8FC"), bacGrid));
        form.Children.Add(saveButton);

        stack = new ScrollView
        {
            Margin = new Thickness(0d),
            Orientation = ScrollOrientation.Vertical,
            Content = form
        };

        var mainLayout = new StackLayout { Orientation = StackOrientation.Vertical };
        AbsoluteLayout.SetLayoutBounds(mainLayout, new Rect(0d, 0d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
        mainLayout.Children.Add(headerGrid);
        mainLayout.Children.Add(stack);

        activity = new ActivityIndicator
        {
            BackgroundColor = Colors.Transparent,
            IsEnabled = false,
            IsRunning = false,
            IsVisible = false
        };
        Place(activity, 1, 0, 2);
        AbsoluteLayout.SetLayoutBounds(activity, new Rect(0.5, 0.5, -1d, -1d));
        AbsoluteLayout.SetLayoutFlags(activity, AbsoluteLayoutFlags.PositionProportional);

        var root = new VerticalStackLayout { Spacing = 15d };
        root.Children.Add(mainLayout);
        root.Children.Add(activity);

        Content = new ScrollView { Content = root };

        static void Place(BindableObject view, int row, int column, int columnSpan)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
        }

        static Label SectionTitle(string text)
        {
            return new Label
            {
                BackgroundColor = Colors.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                TextColor = Colors.Red,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        static Label Caption(string text, int row, int column, int columnSpan, double? fontSize = null)
        {
            var label = new Label
            {
                BackgroundColor = Colors.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = fontSize ?? Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.End,
                Text = text,
                TextColor = Colors.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Place(label, row, column, columnSpan);
            return label;
        }

        static Label ValueLabel(int row, int column, int columnSpan, TextAlignment alignment)
        {
            var label = new Label
            {
                BackgroundColor = Colors.Transparent,
                FontAttributes = FontAttributes.Italic,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = alignment,
                TextColor = Colors.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Place(label, row, column, columnSpan);
            return label;
        }

        static Entry FormEntry(int row, int column, int columnSpan, TextAlignment alignment, bool rightToLeft)
        {
            var entry = new Entry
            {
                BackgroundColor = Colors.Transparent,
                FontAttributes = FontAttributes.Italic,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                HorizontalTextAlignment = alignment,
                TextColor = Colors.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            if (rightToLeft)
            {
                entry.FlowDirection = FlowDirection.RightToLeft;
            }
            Place(entry, row, column, columnSpan);
            return entry;
        }

        static Picker FormPicker(int row, int column, int columnSpan, bool rightToLeft)
        {
            var picker = new Picker
            {
                BackgroundColor = Colors.Transparent,
                FontAttributes = FontAttributes.Italic,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker)),
                TextColor = Colors.Black
            };
            if (rightToLeft)
            {
                picker.FlowDirection = FlowDirection.RightToLeft;
            }
            Place(picker, row, column, columnSpan);
            return picker;
        }

        static Grid FormGrid(int rowCount)
        {
            var grid = new Grid
            {
                Margin = new Thickness(0d),
                BackgroundColor = Colors.Transparent,
                ColumnSpacing = 0d,
                RowSpacing = 0d
            };
            for (int column = 0; column < 10; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10d, GridUnitType.Star) });
            }
            for (int row = 0; row < rowCount; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35d) });
            }
            return grid;
        }

        static Frame Section(Color background, View content)
        {
            return new Frame
            {
                Margin = new Thickness(5d),
                Padding = new Thickness(3d),
                BackgroundColor = background,
                BorderColor = Colors.Black,
                CornerRadius = 10f,
                HasShadow = true,
                Content = content
            };
        }
    }
}
