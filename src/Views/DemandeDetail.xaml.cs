/*
 * Displays one request picked elsewhere and stored in NavigationDataService: its HTML content goes
 * in a web view and its message thread in a two-column grid. OnAppearing reads the selected
 * request and passes it to showDemande, which records Demande_id, loads the page and the messages,
 * and decides whether cancelling is offered. The send and cancel handlers both rely on Demande_id.
 * A successful cancel also edits the shared Tools.demandes list, rebuilds Tools.LesDemandes and
 * broadcasts that list before navigating back.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using SOLDETRO.Models;
using System.Web;
using System;
using System.Text.Json;


namespace SOLDETRO.Views;

public partial class DemandeDetail : ContentPage
{
    /// <summary>
    /// Bubble backgrounds: MeClr for messages whose author is "me", GestClr for every other author;
    /// ShowMessages and ConvertConversations both use them.
    /// </summary>
    Color MeClr = Colors.LightGray;
    Color GestClr = Colors.LightBlue;
    /// <summary>
    /// Thread of the displayed request. send_clicked appends to it and redraws without reloading
    /// from Tools.
    /// </summary>
    List<Conversation> CMessages = new();
    public static string User = "me";

    /// <summary>
    /// Stays empty until showDemande runs; the send and cancel handlers pass it to Tools.
    /// </summary>
    string Demande_id = "";

    public DemandeDetail()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        Demande DemSelected = NavigationDataService.SelectedDemande;
        // A request with a null id is not shown, so the page keeps whatever it displayed before.
        if (DemSelected.id != null) showDemande(DemSelected);
    }


    void showDemande(Demande d)
    {
        this.Title = d.modele_name;
        // Cancel is offered only while the status is En_cours and the request is younger than the
        // Tools limit in hours. For example, with a limit of 24, a request created 5 hours ago
        // shows the frame and one created 30 hours ago hides it.
        if (((d.statut == Demande_Statut.En_cours) && (DateTime.Now.Subtract(d.created).TotalHours < Tools.Nbre_Heure_Max_Annuler_Demande_Etu))) DeleteFrame.IsVisible = true;
        else DeleteFrame.IsVisible = false;

        Demande_id = d.id;
        string html = d.htmlContent;
        html += @"
            <script>
                document.querySelectorAll('a').forEach(a => {
                    a.addEventListener('click', function(e) {
                        e.preventDefault();
                        window.location.href = 'app://openlink?url=' + encodeURIComponent(this.href);
                    });
                });
            </script>";

        MyWebView.Source = new HtmlWebViewSource { Html = html };


        MyWebView.Navigating += async (s, e) => {
            if (e.Url.StartsWith("app://openlink"))
            {
                e.Cancel = true;
                var uri = new Uri(e.Url);
                var query = HttpUtility.ParseQueryString(uri.Query);
                var urlToOpen = query.Get("url");
                if (!string.IsNullOrEmpty(urlToOpen))
                {
                    await Launcher.OpenAsync(urlToOpen);
                }
            }
        };



        Tools.UpdateDateViewDemande(d);
        CMessages = Tools.GetMessagesDemande(d.id);
        ShowMessages(CMessages);
    }
    /// <summary>
    /// Rebuilds the grid from scratch, sorted by When ascending. Each message takes two rows: a
    /// 27-high header row and a star-sized body row, which is why nRow advances by 2. The third
    /// message therefore uses rows 4 and 5. Both labels span two columns.
    /// </summary>
    void ShowMessages(List<Conversation> Cnvs)
    {
        GMessages.Children.Clear();
        GMessages.RowDefinitions.Clear();

        int nRow = 0;

        foreach (Conversation conv in Cnvs.OrderBy(x => x.When).ToList())
        {
            GMessages.RowDefinitions.Add(new RowDefinition { Height = 27 });
            GMessages.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });


            // The comparison ignores case, so "Me" or "ME" also count as the user's own messages,
            // which start in column 0 and are left-aligned. Other authors start in column 1 and
            // are right-aligned.
            if (conv.Who.ToLower() == "me")
            {
                Label HeaderLabel = new Label
                {
                    HeightRequest = 27,
                    Text = "J'ai dit le " + conv.When.ToString("dd/MM/yyyy à HH:mm") + " :",
                    BackgroundColor = Colors.Transparent,
                    TextColor = Colors.Black,
                    FontSize = 10,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.End

                };

                Label labMsg = new Label
                {
                    Text = conv.Message,
                    BackgroundColor = MeClr,
                    TextColor = Colors.Black,
                    FontSize = 12,
                    Padding = new Thickness(10, 10, 10, 10),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };

                GMessages.Add(HeaderLabel, 0, nRow);
                GMessages.Add(labMsg, 0, nRow + 1);
                Grid.SetColumnSpan(labMsg, 2);
                Grid.SetColumnSpan(HeaderLabel, 2);
            }
            else
            {
                Label HeaderLabel = new Label
                {
                    HeightRequest = 27,
                    Text = conv.Who + " a dit le " + conv.When.ToString("dd/MM/yyyy à HH:mm") + " :",
                    BackgroundColor = Colors.Transparent,
                    TextColor = Colors.Black,
                    FontSize = 10,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.End

                };

                Label labMsg = new Label
                {
                    Text = conv.Message,
                    BackgroundColor = GestClr,
                    TextColor = Colors.Black,
                    FontSize = 12,
                    Padding = new Thickness(10, 10, 10, 10),
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };


                GMessages.Add(HeaderLabel, 1, nRow);
                GMessages.Add(labMsg, 1, nRow + 1);
                Grid.SetColumnSpan(HeaderLabel, 2);
                Grid.SetColumnSpan(labMsg, 2);

            }
            ;
            nRow += 2;

        }
    }
    
    /// <summary>
    /// Maps messages, oldest first, to ChatItem values. Own messages get column "0", Start
    /// alignment and a 128 right margin; other authors get column "1", End alignment and a 128 left
    /// margin.
    /// </summary>
    List<ChatItem> ConvertConversations(List<Conversation> msgs)
    {

        List<ChatItem> lst = new List<ChatItem>() { };
        foreach (Conversation conv in msgs.OrderBy(x => x.When).ToList())
        {
            ChatItem ci = new ChatItem
            {
                Auteur = conv.Who + " (" + conv.When.ToString("dd/MM/yyyy HH:mm") + ")",
                Message = conv.Message,
                Couleur = (conv.Who.ToLower() == "me") ? MeClr : GestClr,
                HAlign = (conv.Who.ToLower() == "me") ? "Start" : "End",
                ColNbre = (conv.Who.ToLower() == "me") ? "0" : "1",
                Margins = (conv.Who.ToLower() == "me") ? "10,10,128,10" : "128,10,10,10"
            };
            lst.Add(ci);

        }
        return lst;

    }


    void OnBackClicked(object sender, EventArgs e)
    {
        Shell.Current.GoToAsync("..");
    }


    /// <summary>
    /// Runs only after the user confirms. The local list changes only if Tools.delDemande reports
    /// success.
    /// </summary>
    private async void delete_clicked(object sender, EventArgs e)
    {
        if (await this.DisplayAlert("Annulation d'une demande en ligne", "Voulez-vous annuler cette demande?", "Yes", "No"))
        {
            if (Tools.delDemande(Demande_id))
            {
                int i = Tools.demandes.FindIndex(X => X.id == Demande_id);
                Tools.demandes.RemoveAt(i);

                Tools.LesDemandes = Tools.ConvertDemandes2Items(Tools.demandes);

                // Listeners registered for the "RefreshListView" token receive the rebuilt list so
                // they can refresh their view.
                WeakReferenceMessenger.Default.Send(new ValueChangedMessage<List<DemandeItem>>(Tools.LesDemandes), "RefreshListView");
                Shell.Current.GoToAsync("..");
            }
        }
    }

    /// <summary>
    /// Ignores blank or whitespace-only text. The message is stamped with local time and author
    /// "me". It is added to the thread and the input is cleared only when Tools.addDemandeMessage
    /// succeeds; otherwise the typed text stays in place.
    /// </summary>
    async void send_clicked(object sender, EventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(Msg.Text))
        {
            Conversation conv = new Conversation
            {
                Message = Msg.Text,
                Who = "me",
                When = DateTime.Now
            };

            if (Tools.addDemandeMessage(Demande_id, conv))
            {
                CMessages.Add(conv);
                Msg.Text = "";
                ShowMessages(CMessages);
            }
        }
    }

}
