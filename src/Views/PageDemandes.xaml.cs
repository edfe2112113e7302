/*
 * The student's requests, newest first; a tapped request opens DemandeDetail. The list is shown
 * again when DemandeDetail sends the "RefreshListView" message.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using SOLDETRO.Helpers;
using SOLDETRO.Models;

namespace SOLDETRO.Views;

public partial class PageDemandes : ContentPage
{
    public PageDemandes()
    {
        InitializeComponent();
        // The handler gets the page as an argument rather than capturing this, so the messenger's
        // weak hold on the page stays weak.
        WeakReferenceMessenger.Default.Register<PageDemandes, ValueChangedMessage<List<DemandeItem>>, string>(this, "RefreshListView",
            (page, m) => page.ListDemandes.ItemsSource = m.Value);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        Tools.EnableActivityIndicator(activity, true);
        // The list reloads each time the page appears, and Tools.demandes is kept because
        // OnItemSelected looks up the full record in it by id.
        Tools.demandes = Tools.GetDemandes();
        Tools.LesDemandes = Tools.ConvertDemandes2Items(Tools.demandes);
        ListDemandes.ItemsSource = Tools.LesDemandes;
        PreferenceHelper.Set(Params.datelastdemandesview, DateTime.Now);
        Tools.EnableActivityIndicator(activity, false);
        MasterPageItem page = await Tools.GetPageByTargetAsync(GetType());
        // With no menu entry for this page type, the fixed title is used and no screen view is
        // logged.
        Title = page != null ? page.Title : "Mes demandes";
        if (page != null) Tools.Analytics.LogScreenView(page.Title_ga4, null);
    }

    async void OnItemSelected(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.FirstOrDefault() is not DemandeItem item) return;
        // Clearing the selection lets the same request be tapped again; the change this raises
        // reenters here with nothing selected and returns early.
        ListDemandes.SelectedItem = null;
        NavigationDataService.SelectedDemande = Tools.demandes.First(d => d.id == item.Id);
        await Shell.Current.GoToAsync("DemandeDetail");
    }
}
