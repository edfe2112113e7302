using System;
using Microsoft.Maui.Controls;
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using ObservableCollections = System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using SOLDETRO.Models;



namespace SOLDETRO.Views
{
    public partial class NewsDetail : ContentPage
    {
        int ind;
        ObservableCollections.ObservableCollection<SOLDETRO.Models.NewsItem> lNews = new ObservableCollections.ObservableCollection<SOLDETRO.Models.NewsItem>();

        public NewsDetail()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The item is read on each appearance rather than in the constructor, so returning to
            // the page shows the current selection. A null selection leaves the previous content
            // in place.
            var item = NavigationDataService.SelectedNews;
            if (item != null)
            {
                showNews(item);
            }

        }

        void showNews(SOLDETRO.Models.NewsItem item)
        {
            Tools.EnableActivityIndicator(activity, true);
            Title = item.Title;

            // A date equal to Tools.DateTimeNulle gives an empty string, so the label reads only
            // "Publié le ".
            string datenews = item.DateCreated == Tools.DateTimeNulle ? "" : item.DateCreated.ToString("dd/MM/yyyy");
            LabelInfos.Text = $"Publié le {datenews}";

            ViewBody.Focus();
            ViewBody.Source = new HtmlWebViewSource { Html = item.Body };
            ViewBody.Unfocus();

            Tools.EnableActivityIndicator(activity, false);
        }

        private async void OnBackClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs args)
        {
            if (args.Url.StartsWith("file://"))
            {
                return;
            }

            // Cancel is set before the first await, because the WebView reads it once the handler
            // returns at that await.
            args.Cancel = true;

            try
            {
                await Launcher.Default.OpenAsync(new Uri(args.Url));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erreur", "Erreur lors de l'ouverture du lien: " + ex.Message, "OK");
            }
        }

        private void OnSwiped(object sender, SwipedEventArgs e)
        {
        }
    }
}
