/*
 * Shows download progress on a modal page. UpdateProgress can be called from any thread because it
 * posts its changes to the main thread. The cancel button signals CancellationSource, if one was
 * set, and then pops the modal.
 */
using System;
using System.Threading;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel; // pour MainThread
namespace SOLDETRO.Views
{
    public partial class DownloadPopup : ContentPage
    {
        public CancellationTokenSource CancellationSource { get; set; }

        public DownloadPopup()
        {
            InitializeComponent();
        }

        public void UpdateProgress(DownloadProgress p)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Percent is used as a fraction from 0 to 1, because the bar expects that range
                // and P0 formats 0.5 as fifty percent.
                ProgressBar.Progress = p.Percent;
                ProgressLabel.Text = $"{p.TotalRead / 1024} Ko sur {p.TotalBytes / 1024} Ko ({p.Percent:P0})";
            });
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            CancellationSource?.Cancel();
            await Application.Current.MainPage.Navigation.PopModalAsync(); // Ferme le popup
        }
    }
}
