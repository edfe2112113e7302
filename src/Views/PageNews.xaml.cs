/*
 * Shows a news list whose view model is created here and set as the binding context, loading the
 * first batch of items each time the page appears and then recording view timestamps in
 * preferences. More items are requested when the collection reaches its remaining-items threshold
 * or when a scroll view nears its bottom. A tap, either by selection or on a frame, puts the item
 * into NavigationDataService.SelectedNews before navigating to NewsDetail, which shares the item
 * through that slot.
 */
using SOLDETRO.Models;
using SOLDETRO.Views;
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Maui.Views;
using SOLDETRO.ViewModels;
using CommunityToolkit.Maui.Alerts;
using System.Text.Json;
using SOLDETRO.Helpers;
using Plugin.Firebase.Analytics;
using System.Net.Sockets;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using OneSignalSDK.DotNet.Core.User;

namespace SOLDETRO.Views;

[DesignTimeVisible(false)]
public partial class PageNews : ContentPage
{
    private NewsViewModel? viewModel;

    private bool IsLoaded;
    NetworkAccess current = Connectivity.NetworkAccess;

    public PageNews()
    {
        InitializeComponent();

        viewModel = new NewsViewModel();
        BindingContext = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Runs on every appearance, and both timestamps are written only after this initial load
        // completes.
        await viewModel!.LoadInitialNewsAsync();
        PreferenceHelper.Set("datelastpost", DateTime.Now);
        PreferenceHelper.Set("datelastnewsview", DateTime.Now);

        MasterPageItem page = await Tools.GetPageByTargetAsync(this.GetType());
        // With no matching menu entry, no analytics screen view is logged and the fixed title is
        // used instead.
        if (page != null)
        {
            Tools.Analytics.LogScreenView(page.Title_ga4, null);
            Title = page.Title;
        }
        else
        {
            Title = "Actualités & Notifications";
        }

    }

    protected override void OnDisappearing()
    {
        IsLoaded = false;
        base.OnDisappearing();
    }

    private async void CollectionView_RemainingItemsThresholdReached(object sender, EventArgs e)
    {
        await viewModel.LoadMoreNewsAsync();
    }
      
    private async void OnItemTapped(object sender, SelectionChangedEventArgs e)
    {
        var selectedNews = e.CurrentSelection.FirstOrDefault() as NewsItem;
        if (selectedNews == null)
            return;

        // Désélectionner pour permettre de cliquer à nouveau
        (sender as CollectionView)!.SelectedItem = null;

       
        // Stocker la news sélectionnée dans votre service de navigation
        NavigationDataService.SelectedNews = selectedNews;
        // The item is stored before navigating so the detail page can read it on arrival.
        await Shell.Current.GoToAsync(nameof(NewsDetail));
        
    }
    private async void OnTapped(object sender, EventArgs e)
    {
        // Only a Frame whose binding context is a NewsItem leads to navigation; other senders are
        // ignored.
        if (sender is Frame frame )
        {
            var selectedNews = frame.BindingContext as NewsItem;
            if (selectedNews != null)
            {
                // Stocker la news sélectionnée dans votre service de navigation
                NavigationDataService.SelectedNews = selectedNews;
                await Shell.Current.GoToAsync(nameof(NewsDetail));
            }
        }
       

    }
    private async void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
    {
        var scrollView = (ScrollView)sender;
        
        var viewHeight = scrollView.Height;
        var contentHeight = scrollView.ContentSize.Height;
        
        // With a height of 600 and content of 2000, more items load once ScrollY reaches 1350.
        if (e.ScrollY + viewHeight >= contentHeight - 50) // Charger plus quand il reste 50px
        {
            await viewModel.LoadMoreNewsAsync();
        }
    }
}
