/*
 * Scans a final-project deposit QR code with the camera, shows the decoded deposit details and
 * lets the user record the deposit. The page switches between two grids, CScan for scanning and
 * CSaisi for the details, through ShowOnlyThisGridAsync. A detection disables the camera, and
 * Tools.checkQRDepotPFE validates the code. A valid result fills the labels and switches to
 * CSaisi, while an invalid result shows its errors and re-enables the camera. save_clicked reads
 * the code from the qr field, so it expects a scan to have set that field first.
 */
namespace SOLDETRO.Views;

using BarcodeScanning;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

[DesignTimeVisible(false)]
public partial class PageDepotPFE : ContentPage
{
    public ICommand ExportToExcelCommand { get; private set; }
    /// <summary>
    /// Holds the grids ShowOnlyThisGridAsync toggles. A grid left out of this array is never hidden
    /// by it.
    /// </summary>
    Grid[] allGrids;

    /// <summary>
    /// Holds the latest scan result. Detection sets it, Scan_Clicked resets it to an empty result,
    /// and save_clicked reads its code.
    /// </summary>
    QRDepotResult qr;
    CultureInfo culture = new CultureInfo("fr_FR");
    Double h1 = 33, h2 = 25, sz2 = 12;
    Boolean show = Tools.CurrentUser.Type == TypeUser.Gest ? true : false;
    private IProgress<string> text;
    private CancellationTokenSource cts;
    private System.Timers.Timer speechTimeoutTimer;
    private CommunityToolkit.Maui.Media.ISpeechToText speechToText = CommunityToolkit.Maui.Media.SpeechToText.Default;

    public PageDepotPFE()
    {
        this.InitializeComponent();
        // Tools.AU is loaded from the configured annee_univ only when it is not loaded already.
        if (!Tools.isAnneeUnivLoaded)
        {
            Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ);
        }
        // This must follow InitializeComponent, because that call creates CSaisi and CScan.
        allGrids = new[] { CSaisi, CScan };
    }
    protected async override void OnAppearing()
    {
        base.OnAppearing();
        // The title comes from the page entry found for this page type, with a fixed fallback when
        // none is found.
        var page = await Tools.GetPageByTargetAsync(this.GetType());
        if (page != null)
        {
            Tools.Analytics.LogScreenView(page.Title_ga4, null);

            Title = page.Title;
        }
        else { Title = "Saisie des Notes"; }

        await ShowOnlyThisGridAsync(CScan);

        // If permission is refused, it is asked once more, but the page still navigates back to
        // MainPage because only the first answer is checked.
        bool status = await Methods.AskForRequiredPermissionAsync();
        if (status)
        {
            showCamera();
            scaninfos.Text = "Scanning ...";
            await Task.Delay(1000);
            Camera.CameraEnabled = true;
            Tools.EnableActivityIndicator(activity, false);
        }
        else
        {
            bool status1 = await Methods.AskForRequiredPermissionAsync();
        }

        if (!status)
        {
            await Shell.Current.GoToAsync("//MainPage");
        }


    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Camera.CameraEnabled = false;
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    private async void CameraView_OnDetected(object sender, OnDetectionFinishedEventArg e)
    {
        var results = e?.BarcodeResults;
        // Detections are ignored when empty or while the scan grid is hidden, so frames arriving
        // after the switch to CSaisi do nothing.
        if (results is null || results.Count == 0 || !CScan.IsVisible)
            return;

        Tools.EnableActivityIndicator(activity, true);
        await Task.Delay(200);

        // iOS peut renvoyer plusieurs frames → on prend la première fiable
        var barcode = results.FirstOrDefault();
        if (barcode is null || string.IsNullOrWhiteSpace(barcode.DisplayValue))
        {
            Tools.EnableActivityIndicator(activity, false);
            return;
        }

        // The label and camera updates run through the page dispatcher.
        Dispatcher.Dispatch(async () =>
        {
            try
            {
                scaninfos.Text = "Code identifié ...";

                // The camera is turned off before validation so further frames cannot trigger
                // another pass on the same code.
                Camera.CameraEnabled = false;

                qr = Tools.checkQRDepotPFE(barcode.DisplayValue);
                // The errors are shown one per line, and the camera is re-enabled so the user can
                // scan again.
                if (!qr.isValid)
                {
                    scaninfos.Text = string.Join(System.Environment.NewLine, qr.erreurs);
                    Camera.CameraEnabled = true;
                    return;
                }

                tetu.Text = qr.etudiants;
                tfil.Text = qr.filiere;
                tsujet.Text = qr.sujet;
                tenc.Text = qr.encadreur;
                cenc.Text = qr.enc_dec;
                cenc.TextColor = qr.enc_clr;

                trap.Text = qr.rapporteur;
                crap.Text = qr.rapp_dec;
                crap.TextColor = qr.rapp_clr;

                ccomm.Text = qr.comm_dec;
                ccomm.TextColor = qr.comm_clr;

                tdep.Text = qr.date_depot;

                scaninfos.Text = "Code valide.";
                await ShowOnlyThisGridAsync(CSaisi);
                await Task.Delay(200);

            }
            catch (Exception ex)
            {
                scaninfos.Text = "Erreur : " + ex.Message;
                Camera.CameraEnabled = true;
            }
            finally
            {
                // This runs on every path, including the early return for an invalid code.
                Tools.EnableActivityIndicator(activity, false);
            }
        });

    }

    private async void showCamera()
    {
        await ShowOnlyThisGridAsync(CScan);
        Camera.IsVisible = true;
        Camera.CameraFacing = BarcodeScanning.CameraFacing.Back;
    }

    private async void save_clicked(object sender, EventArgs e)
    {
        Tools.EnableActivityIndicator(activity, true);
        await Task.Delay(1000);
        // On success, today's date in dd/MM/yyyy format is shown as the deposit date.
        if (Tools.saveDepotFinal(qr.code))
        {
            tdep.Text = DateTime.Today.ToString("dd/MM/yyyy");
            notif.Text = "Dépôt enregistré";
            notif.TextColor = Colors.Green;
        }
        else
        {
            notif.Text = "Erreur!";
            notif.TextColor = Colors.Red;
        }
        Tools.EnableActivityIndicator(activity, false);

    }
    /// <summary>
    /// Walks allGrids in order and awaits each fade, so the timing depends on the order of the
    /// array. With {CSaisi, CScan}, showing CScan first fades CSaisi out (150 ms), then waits 150
    /// ms and fades CScan in (200 ms), about 500 ms in total. Showing CSaisi fades it in first and
    /// fades CScan out afterwards, so both grids are briefly visible.
    /// </summary>
    private async Task ShowOnlyThisGridAsync(Grid gridToShow)
    {
        uint fadeInDuration = 200;  // optionnel : durée différente pour le fade-in
        uint fadeOutDuration = 150;  // optionnel : durée différente pour le fade-out

        foreach (var grid in allGrids)
        {
            if (grid == gridToShow)
            {
                await Task.Delay((int)fadeOutDuration); // anticipe la disparition de l’autre
                grid.Opacity = 0;
                grid.IsVisible = true;
                await grid.FadeTo(1, fadeInDuration);
            }
            else if (grid.IsVisible)
            {
                await grid.FadeTo(0, fadeOutDuration);
                grid.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Clears every detail label and the notification, and replaces qr with an empty result. It
    /// then re-enables the camera and returns to the scan grid so a new code can be read.
    /// </summary>
    private async void Scan_Clicked(object sender, EventArgs e)
    {
        qr = new QRDepotResult();
        tetu.Text = "";
        tfil.Text = "";
        tsujet.Text = "";
        tenc.Text = "";
        cenc.Text = "";

        trap.Text = "";
        crap.Text = "";

        ccomm.Text = "";

        tdep.Text = "";

        notif.Text = "";

        Camera.CameraEnabled = true;
        await ShowOnlyThisGridAsync(CScan);
        scaninfos.Text = "Scanning ...";
        await Task.Delay(1000);
    }

}
