/*
 * Scans an exam QR code with the back camera, validates it through Tools.checkQRResult, and lets
 * the user type or dictate a grade from 0 to 20 or mark an absence, then saves it locally with
 * Tools.saveNote. The page switches between three grids (CScan for scanning, CSaisi for entry,
 * CListe for saved grades) through ShowOnlyThisGridAsync. The qr field holds the last scan result
 * and feeds saving, the grade list and the Excel export; xlNotes is refilled by the list view and
 * read by the export. Voice input runs only when the "VoiceRecognitionEnabled" preference is set
 * and the microphone permission is granted, and a one-shot 5-second timer stops each listening
 * session.
 */
using BarcodeScanning;
using CommunityToolkit.Maui.Media;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Mvvm.Messaging;
using SOLDETRO.Controls;
using SOLDETRO.Helpers;
using SOLDETRO.Models;
using SOLDETRO.Platforms.Android;
using SOLDETRO.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Timer = System.Timers.Timer;


namespace SOLDETRO.Views;

[DesignTimeVisible(false)]
public partial class PageQRCode : ContentPage
{
    /// <summary>
    /// When true, a scan whose grade is empty starts listening automatically; it is loaded from the
    /// stored preference and kept in step with it by ChkVoice_CheckedChanged.
    /// </summary>
    bool AutoMic;
    readonly CultureInfo culture = new("fr_FR");
    public ObservableCollection<xlNoteSaisie> xlNotes = [];
    /// <summary>
    /// The grids ShowOnlyThisGridAsync switches between, processed in this order.
    /// </summary>
    Grid[] allGrids;
    /// <summary>
    /// Saved grades for the current exam, grouped by exam group and reloaded on every
    /// Notes_ClickedAsync call.
    /// </summary>
    List<groupNotes> gNotes = [];
    ExcelService excelService;
    private double h1 = 33, h2 = 25;
    private double sz2 = 12;
    /// <summary>
    /// Evaluated once when the page is built; only Gest users see the teacher, student, group and
    /// nce fields after a scan.
    /// </summary>
    private bool show = Tools.CurrentUser.Type == TypeUser.Gest;
    /// <summary>
    /// Result of the last scan; Scan_Clicked replaces it with an empty QRResult, and save, list and
    /// export read its fields.
    /// </summary>
    QRResult qr;
    IProgress<string> text;
    /// <summary>
    /// Token source for StartSpeechRecognition; the timeout handler cancels it.
    /// </summary>
    private CancellationTokenSource cts;
    ISpeechToText speechToText = SpeechToText.Default;
    private Timer speechTimeoutTimer;
    public ICommand ExportToExcelCommand { get; private set; }

    public PageQRCode()
    {
        InitializeComponent();

        // One-shot 5000 ms timer (AutoReset false), so it fires once per Start;
        // StartVoiceRecognition restarts it before each listening session.
        speechTimeoutTimer = new Timer(5000);
        speechTimeoutTimer.Elapsed += OnSpeechTimeoutElapsed;
        speechTimeoutTimer.AutoReset = false;

        // Defaults to false when the preference has never been written.
        AutoMic =SOLDETRO.Helpers.PreferenceHelper.Get<bool>("VoiceRecognitionEnabled", false);

        // Academic years are loaded only once, then reused from Tools.
        if (!Tools.isAnneeUnivLoaded)
        {
            Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ);
        }
        // Must run after InitializeComponent, which creates the three named grids.
        allGrids = new Grid[] { CSaisi,CScan,CListe };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The page title comes from the menu entry that targets this page type, with a fixed
        // fallback when no entry matches.
        MasterPageItem page = await Tools.GetPageByTargetAsync(GetType());
        if(page != null)
        {
            Tools.Analytics.LogScreenView(page.Title_ga4);
            Title = page.Title;
        } 
        else
        {
            Title = "Saisie des Notes";
        }
        // The scan grid is shown before the permission check, so it is already visible when the
        // camera starts.
        await ShowOnlyThisGridAsync(CScan);
        // vérifier permissions ...
        var status = await Methods.AskForRequiredPermissionAsync();
        if (status)
        {
            // showCamera is async void and is not awaited, so its grid switch may still be running
            // while the lines below execute.
            showCamera();
            scaninfos.Text = "Scanning ...";
            // The camera is enabled only after this pause, once the label shows the scanning
            // state.
            await Task.Delay(1000);
            // start scanning ....
            Camera.CameraEnabled = true;
            Tools.EnableActivityIndicator(activity, false);
        }
        else
        {
            // renvoi permission page !!
            await Methods.AskForRequiredPermissionAsync();
        }

        // Without permissions the page returns to MainPage and the microphone settings below are
        // never applied.
        if(!status)
        {
            await Shell.Current.GoToAsync("//MainPage");
            return;
        }

        bool enabled = SOLDETRO.Helpers.PreferenceHelper.Get<bool>("VoiceRecognitionEnabled", false);
        // Voice input needs both a microphone and a speech-recognition service; either one missing
        // disables the checkbox.
        bool isDeviceCompatible = SpeechAvailabilityService.HasMicrophone() && SpeechAvailabilityService.HasSpeechRecognition();

        chkVoice.IsEnabled = isDeviceCompatible;
        chkVoice.IsChecked = isDeviceCompatible && enabled;

        // On an incompatible device the stored preference is also cleared, so
        // TryStartVoiceRecognition returns early later on.
        if (!isDeviceCompatible)
        {
            chkVoice.IsChecked = false;
            SOLDETRO.Helpers.PreferenceHelper.Set<bool>("VoiceRecognitionEnabled", false);
        }
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // disable cameraview
        Camera.CameraEnabled = false;
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    /// <summary>
    /// Writes recognized text into the grade field on the main thread, because the text may arrive
    /// from a background thread.
    /// </summary>
    private void OnSpeechRecognized(object sender, string text)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            tnote.Text = text;
        });
    }
    /// <summary>
    /// Goes through TryStartVoiceRecognition so the preference and permission checks also apply to
    /// manual starts.
    /// </summary>
    private async void Start_Clicked(object sender, EventArgs e)
    {
        await TryStartVoiceRecognition();
    }

    /// <summary>
    /// Handles a camera detection: it ignores empty results or detections while the scan grid is
    /// hidden, validates the first code, then fills the entry form and switches to it.
    /// </summary>
    private async void CameraView_OnDetected(object sender, OnDetectionFinishedEventArg e)
    {
        var barcodeResults = e?.BarcodeResults;

        if (barcodeResults == null || barcodeResults.Count == 0)
            return;

        if (!CScan.IsVisible)
            return;

        Tools.EnableActivityIndicator(activity, true);
        await Task.Delay(200);

        // Only the first decoded barcode is used; any others in the same frame are ignored.
        var barcode = barcodeResults.FirstOrDefault();
        if (barcode == null || string.IsNullOrWhiteSpace(barcode.DisplayValue))
        {
            Tools.EnableActivityIndicator(activity, false);
            return;
        }

        // The rest runs on the UI thread, because it changes controls and the camera state.
        Dispatcher.Dispatch(async () =>
        {
            try
            {
                scaninfos.Text = "Code identifié ...";
                // The camera is turned off during validation so that no second detection starts;
                // it is turned back on after an invalid code or an exception.
                Camera.CameraEnabled = false;
                string note;
                qr = await Tools.checkQRResult(barcode.DisplayValue);

                if (!qr.isValid)
                {
                    // Shows each validation error on its own line and stays on the scan grid.
                    scaninfos.Text = string.Join(Environment.NewLine, qr.erreurs);
                    Camera.CameraEnabled = true;
                    return;
                }

                // A null or blank grade becomes "", which is also what triggers automatic
                // dictation below.
                note = string.IsNullOrWhiteSpace(qr.note) ? "" : qr.note;

                // Mettre à jour l'interface
                tepreuve.Text = qr.epreuve;
                tclasse.Text = qr.classe;
                tcode.Text = qr.code;

                if (show)
                {
                    tens.Text = qr.enseignant;
                    tnom.Text = qr.etudiant;
                    tgroupe.Text = qr.groupe;
                    tnce.Text = qr.nce;
                }
                else // masque les informations de l'étudiant
                {
                    // For non-Gest users, rows 1, 4, 5 and 6 of CSaisi are collapsed to height
                    // zero; these indexes must match the row layout in the XAML.
                    CSaisi.RowDefinitions[1].Height = new GridLength(0);
                    CSaisi.RowDefinitions[4].Height = new GridLength(0);
                    CSaisi.RowDefinitions[5].Height = new GridLength(0);
                    CSaisi.RowDefinitions[6].Height = new GridLength(0);

                    tens.IsVisible = false;
                    tnom.IsVisible = false;
                    tgroupe.IsVisible = false;
                    tnce.IsVisible = false;

                    tens.Text = "";
                    tnom.Text = "";
                    tgroupe.Text = "";
                    tnce.Text = "";
                }


                // The checkbox is cleared first and set from qr.cb only after the grade text is
                // written, so the scanned absence flag is the last value applied.
                ccb.IsChecked = false;

                // Afficher la note
                tnote.Text = note;
                notif.Text = "";
                ccb.IsChecked = qr.cb; // Case cochée

                // Basculer la vue puis InputNote
                await ShowOnlyThisGridAsync(CSaisi);
                await Task.Delay(200);
                tnote.Focus(); 

                // Reconnaissance vocale 
                if (AutoMic && tnote.Text=="")
                {
                    await Task.Delay(300);
                    await TryStartVoiceRecognition();
                }
            }
            catch (Exception ex)
            {
                scaninfos.Text = "Erreur : " + ex.Message;
                Camera.CameraEnabled = true;
            }
            finally
            {
                Tools.EnableActivityIndicator(activity, false);
            }
        });
    }
    /// <summary>
    /// Selects the whole text on focus, so typing replaces the current value.
    /// </summary>
    protected void Txt_Focussed(object sender, FocusEventArgs e)
    {
        ((Entry)sender).CursorPosition = 0;
        ((Entry)sender).SelectionLength = ((Entry)sender).Text.Length;
    }
    /// <summary>
    /// Shows the scan grid and selects the back camera; enabling detection is left to the caller.
    /// </summary>
    private async void showCamera()
    {
        await ShowOnlyThisGridAsync(CScan);
        Camera.IsVisible = true;
        Camera.CameraFacing = CameraFacing.Back;
    }
    /// <summary>
    /// Saves the current grade for the scanned student, but only when qr carries a non-empty nce;
    /// otherwise it only toggles the activity indicator.
    /// </summary>
    private async void save_clicked(object sender, EventArgs e)
    {
        Tools.EnableActivityIndicator(activity, true);
        await Task.Delay(1000);
        if (qr.nce != "") {
            double noteValue = 0;
            // Both '.' and ',' are mapped to Tools.DSep before parsing, so "12.5" and "12,5" both
            // parse as 12.5.
            bool isNumber = double.TryParse(tnote.Text.Trim().Replace(".", Tools.DSep).Replace(",", Tools.DSep), out noteValue);
            // Text that does not parse (for example an empty field) passes this check; a number
            // must be between 0 and 20, so "20" is accepted and "20,5" is rejected.
            if (!isNumber || (isNumber && noteValue <= 20 && noteValue >= 0))
            {
                string note;
                string presence;
                // A checked box saves presence "3" with an empty grade; otherwise presence "1" is
                // saved with the typed grade.
                if (ccb.IsChecked)
                {
                    presence = "3";
                    note = "";
                }
                else
                {
                    presence = "1";
                    // The stored grade always uses '.' and has no spaces, so "12,5" is saved as
                    // "12.5" whatever the culture.
                    note = tnote.Text.Trim().Replace(',', '.').Replace(" ", string.Empty);
                }

                // sauvegarde dans local
                if (Tools.saveNote(qr.epreuve_id, qr.nce, note, presence, qr.groupe_id, Tools.CurrentUser.Username))
                {
                    notif.Text = "Note enregistrée";
                    notif.TextColor = Colors.Green;
                }
                else
                {
                    notif.Text = "Erreur!";
                    notif.TextColor = Colors.Red;
                }
            }
            else
            {
                notif.Text = "La note saisie doit être entre 0 et 20";
                notif.TextColor = Colors.Red;
                // Clears the field and refocuses it, so the user can retype the grade at once.
                tnote.Text = "";
                tnote.Focus();
            }
        }
        Tools.EnableActivityIndicator(activity, false);
    }

    /// <summary>
    /// Keeps the grade field numeric: any change that does not parse after separator normalisation
    /// is reverted to the previous text (typing "1a" after "1" leaves "1"), and an empty value is
    /// always allowed.
    /// </summary>
    private void tnote_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(e.NewTextValue))
            return;

        var inputText = e.NewTextValue;
        var oldText = e.OldTextValue;

        // normalisation
        string normalized = inputText
            .Replace(".", Tools.DSep)
            .Replace(",", Tools.DSep);

        if (!double.TryParse(normalized, out double i))
        {
            // valeur invalide -> restaurer
            ((Entry)sender).Text = oldText;
            return;
        }

        // valeur valide
        ccb.IsChecked = false;


    }
    /// <summary>
    /// Builds the table of saved grades for the current exam: a header row, then one row per grade,
    /// grouped by exam group. It also refills xlNotes for the export, then shows CListe.
    /// </summary>
    private async void Notes_ClickedAsync(object sender, EventArgs e)
    {
        Tools.EnableActivityIndicator(activity, true);
        await Task.Delay(1000);
        gNotes = Tools.GetNotesSaisies(qr.epreuve_id);
         tepreuve2.Text = qr.epreuve_saved;

        if (gNotes.Count > 0)
        {
            GReg.IsVisible = true;
            listevidelbl.IsVisible = false;
            // Removes the previous table before rebuilding it from scratch.
            GReg.Clear();

            // -- en haut
            var label = new Label
            {
                Text = "Groupes",
                BackgroundColor = Color.FromArgb("#FF414141"),
                TextColor = Colors.White,
                FontSize = sz2,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            GReg.Add(label, 0, 0);
            label = new Label
            {
                Text = "N",
                BackgroundColor = Color.FromArgb("#FF414141"),
                TextColor = Colors.White,
                FontSize = sz2,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            GReg.Add(label, 1, 0);
            label = new Label
            {
                Text = "Code",
                BackgroundColor = Color.FromArgb("#FF414141"),
                TextColor = Colors.White,
                FontSize = sz2,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            GReg.Add(label, 2, 0);
            label = new Label
            {
                Text = "Note",
                BackgroundColor = Color.FromArgb("#FF414141"),
                TextColor = Colors.White,
                FontSize = sz2,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            GReg.Add(label, 3, 0);    

            xlNotes.Clear();
            // ln is the running grid row across all groups (row 0 is the header), while i restarts
            // at 1 in each group; with groups of 2 and 3 grades, the rows are 1–2 and 3–5 and N
            // reads 1,2 then 1,2,3.
            int ln = 0;
            foreach (var gn in gNotes)
            {
                for (int i = 1; i <= gn.ExamNotes.Count; i++)
                {
                    ln++;
                    // Row colours alternate within each group, starting again at clr1 for the
                    // first grade of every group.
                    Color tclr = i % 2 == 0 ? Tools.clr2 : Tools.clr1;
                    var en = gn.ExamNotes[i - 1];

                    // The group name is added only on a group's first row and spans all of that
                    // group's rows.
                    if (i == 1)
                    {
                        label = new Label
                        {
                            Text = gn.ExamGroup,
                            BackgroundColor = tclr,
                            TextColor = en.forecolor,
                            FontSize = sz2,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                        };
                        GReg.Add(label, 0, ln);
                        CListe.SetRowSpan(label, gn.ExamNotes.Count);
                    }

                    string code = en.code;

                    // Gest and Admin users see the student name in place of the code; the export
                    // below still uses the code.
                    if (Tools.CurrentUser.Type == TypeUser.Gest || Tools.CurrentUser.Type == TypeUser.Admin)
                    {
                        code = en.nom;
                    }
                    label = new Label
                    {
                        Text = i.ToString(),
                        BackgroundColor = tclr,
                        TextColor = en.forecolor,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    GReg.Add(label, 1, ln);
                    label = new Label
                    {
                        Text = code,
                        BackgroundColor = tclr,
                        TextColor = en.forecolor,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    GReg.Add(label, 2, ln);
                    label = new Label
                    {
                        Text = en.note_presence,
                        BackgroundColor = tclr,
                        TextColor = en.forecolor,
                        FontSize = sz2,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    GReg.Add(label, 3, ln);
                    // Each exported row keeps the same group, number and grade shown in the table.
                    xlNotes.Add(new xlNoteSaisie
                    {
                        N = i.ToString(),
                        Groupe = gn.ExamGroup,
                        Code = en.code,
                        Note = en.note_presence
                    });
                }
            }
        }
        else
        {
            GReg.IsVisible = false;
            listevidelbl.IsVisible = true;
            listevidelbl.Text = "Aucune Note saisie!";
        }

        Tools.EnableActivityIndicator(activity, false);
        // The keyboard is hidden before the switch, so the list is not covered.
        HideInput();
        await ShowOnlyThisGridAsync(CListe);

    }

    /// <summary>
    /// Exports the rows collected by the last Notes_ClickedAsync call to an .xlsx file and lets the
    /// user pick where to save it; it does nothing when no rows were collected.
    /// </summary>
    private async void Imprimer_Clicked(object sender, EventArgs e)
    {
        if(xlNotes.Count>0)
        {
            Tools.EnableActivityIndicator(activity, true);
            await Task.Delay(1000);
            var status = await Permissions.RequestAsync<Permissions.StorageWrite>();
            
            // The file name is built from the exam and class of the last scan.
            var fileName = $"Notes_{qr.epreuve}_{qr.classe}.xlsx";
            var filePath = Path.Combine(FileSystem.AppDataDirectory, fileName);
            excelService = new ExcelService();

            // The workbook is written under the app data directory first, and the returned path is
            // the one used from here on.
            var tmpfile = excelService.GenerateExcel(filePath);

            var excelMap = new ExcelStructure
            {
                Headers = new List<string> { "Groupes", "N", "Code", "Note" }
            };
            foreach (var xln in xlNotes)
            {
                // Values follow the header order: group, number, code, grade.
                excelMap.Values.Add(new List<string> { xln.Groupe, xln.N, xln.Code , xln.Note });
            }
            excelService.InsertDataIntoSheet(tmpfile, "Notes", excelMap);

            // The file is read into memory so that FileSaver gets a stream and copies it to the
            // location the user chooses.
            var bytes = await System.IO.File.ReadAllBytesAsync(tmpfile);
            using var stream = new MemoryStream(bytes);

            var result = await FileSaver.Default.SaveAsync(fileName, stream);
            if (result.IsSuccessful)
                await DisplayAlert("Succès", "Fichier enregistré :\n" + result.FilePath, "OK");
            else
                await DisplayAlert("Erreur", result.Exception?.Message ?? "Erreur inconnue", "OK");
            Tools.EnableActivityIndicator(activity, false);
        }
    }

    /// <summary>
    /// Marking the absence clears any typed grade; unchecking leaves the field as it is.
    /// </summary>
    private void ccb_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if(e.Value) // si checked
        {
            tnote.Text = "";
        }
    }

    /// <summary>
    /// Shows one grid and hides the others, one grid at a time in allGrids order: the target waits
    /// 150 ms, then fades in from 0 over 200 ms, and every other visible grid fades out over 150 ms
    /// and is then hidden. Going from CScan to CSaisi, CSaisi fades in before CScan fades out,
    /// because CSaisi comes first in the array.
    /// </summary>
    private async Task ShowOnlyThisGridAsync(Grid gridToShow)
    {
        uint fadeInDuration = 200;
        uint fadeOutDuration = 150;

        foreach (var grid in allGrids)
        {
            if (grid == gridToShow)
            {
                await Task.Delay(Convert.ToInt16(fadeOutDuration));
                // Opacity is reset to 0 before the grid is made visible, so it does not flash at
                // full opacity before the fade.
                grid.Opacity = 0.0;
                grid.IsVisible = true;

                await grid.FadeTo(1.0, fadeInDuration);
            }
            else if (grid.IsVisible)
            {
                await grid.FadeTo(0.0, fadeOutDuration);
                grid.IsVisible = false;
            }
        }
    }
    /// <summary>
    /// Clears the previous scan and its fields, hides the keyboard and turns the camera back on for
    /// the next QR code.
    /// </summary>
    private async void Scan_Clicked(object sender, EventArgs e)
    {
        qr = new QRResult();
        tnote.Text = "";

        tepreuve.Text = "";
        tclasse.Text = "";
        tcode.Text = "";
        tens.Text = "";
        tnom.Text = "";
        tnce.Text = "";
        notif.Text = "";

        tnote.Unfocus();
        HideInput();

        Camera.CameraEnabled = true;
        await ShowOnlyThisGridAsync(CScan);
        scaninfos.Text = "Scanning ...";
        await Task.Delay(1000);
    }
    /// <summary>
    /// Android only: hides the soft keyboard for the native view of tnote, then moves focus to
    /// focusStealer so the entry does not reopen it.
    /// </summary>
    private void HideInput()
    {
        var imm = Android.App.Application.Context.GetSystemService(Android.Content.Context.InputMethodService)
                  as Android.Views.InputMethods.InputMethodManager;

        var activity = MainActivity.Instance;
        var view = activity.CurrentFocus;

        if (imm != null && tnote.Handler?.PlatformView is Android.Views.View platformView)
        {
            imm.HideSoftInputFromWindow(platformView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        focusStealer.Focus();
    }
    /// <summary>
    /// Only switches the microphone icon; it does not start or stop listening.
    /// </summary>
    private void EnableMic(bool enable)
    {
        if(enable)  // active
        {
            start.Source = "mic.png";
        } else      // disactive
        {
            start.Source = "micoff.png";
        }
    }
    /// <summary>
    /// Single-shot dictation with ListenAsync. Each call creates a new timeout timer and a new
    /// token source; the timer handler cancels the token after 5 seconds. A non-blank result is
    /// reduced by Tools.extractNote before it is written into the grade field.
    /// </summary>
    private async void StartSpeechRecognition()
    {
        try
        {
            // The progress callback receives partial results but does not display them.
            var progress = new Progress<string>(partialResult =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                });
            });

            // demarrage du timeout 
            speechTimeoutTimer = new Timer(5000);
            speechTimeoutTimer.Elapsed += OnSpeechTimeoutElapsed;
            speechTimeoutTimer.AutoReset = false;
            speechTimeoutTimer.Start();

            cts = new CancellationTokenSource();

            EnableMic(true);

            SpeechToTextResult result = await speechToText.ListenAsync(
                new CultureInfo("fr_FR"),
                progress,
                cts.Token);

            //stop timeout
            speechTimeoutTimer?.Stop();

            if (!string.IsNullOrWhiteSpace(result.Text))
            {
                tnote.Text = Tools.extractNote(result.Text);
                // The icon is reset only when text was recognised; an empty result leaves it
                // showing as active.
                EnableMic(false);
            }
        }
        catch (Exception ex)
        {
            speechTimeoutTimer?.Stop();
            EnableMic(false);
            await DisplayAlert("Erreur", ex.Message, "OK");
        }
    }
    /// <summary>
    /// The timer fires on a worker thread, so cancelling and stopping are done on the main thread.
    /// </summary>
    private void OnSpeechTimeoutElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            cts?.Cancel();
            await StopListening(CancellationToken.None);
            EnableMic(false);
        });
    }
    /// <summary>
    /// Continuous dictation: the completion handler is removed before it is added, so it is never
    /// attached twice, and the timer is restarted to give a fresh 5-second window. Any start
    /// failure turns voice input off through DisableSpeechAsync.
    /// </summary>
    async Task StartVoiceRecognition()
    {
        speechToText.RecognitionResultCompleted -= OnRecognitionTextCompleted;
        speechToText.RecognitionResultCompleted += OnRecognitionTextCompleted;
        EnableMic(true);
        speechTimeoutTimer.Stop();
        speechTimeoutTimer.Start();
        try
        {
            await speechToText.StartListenAsync(
                new CultureInfo("fr_FR"),
                CancellationToken.None);
        }
        catch (FeatureNotSupportedException)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await DisableSpeechAsync();
            });
        }
        catch (Exception)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await DisableSpeechAsync();
            });
        }
    }
    /// <summary>
    /// Stops the recognizer and detaches the completion handler; StartVoiceRecognition attaches it
    /// again on the next start.
    /// </summary>
    async Task StopListening(CancellationToken cancellationToken)
    {
        await speechToText.StopListenAsync(CancellationToken.None);
        EnableMic(false);
        speechToText.RecognitionResultCompleted -= OnRecognitionTextCompleted;
    }
    /// <summary>
    /// A null result only resets the icon; otherwise Tools.extractNote takes the grade out of the
    /// spoken text, and the pending timeout still stops listening later.
    /// </summary>
    void OnRecognitionTextCompleted(object sender, SpeechToTextRecognitionResultCompletedEventArgs args)
    {
        if (args.RecognitionResult == null)
        {
            EnableMic(false);
            return;
        }
        tnote.Text = Tools.extractNote(args.RecognitionResult);
        EnableMic(false);
    }
    /// <summary>
    /// Reconnaissance vocale
    /// </summary>
    private async void ChkVoice_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (e.Value) // si cocher=true
        {
            // Enabling the option is refused on devices without a microphone or speech
            // recognition, and the checkbox is then disabled.
            bool canUseMic = SpeechAvailabilityService.HasMicrophone();
            bool supportsSpeech = SpeechAvailabilityService.HasSpeechRecognition();

            if (!canUseMic || !supportsSpeech)
            {
                chkVoice.IsChecked = false;
                chkVoice.IsEnabled = false; // facultatif
                AutoMic = false;
                await DisplayAlert("Indisponible",
                    "La reconnaissance vocale n’est pas disponible sur cet appareil.", "OK");
                return;
            }

            // Permission is requested only when it is not already granted; a refusal unchecks the
            // box and stores false.
            var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();
            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<Permissions.Microphone>();

            if (status != PermissionStatus.Granted)
            {
                chkVoice.IsChecked = false;
                SOLDETRO.Helpers.PreferenceHelper.Set<bool>("VoiceRecognitionEnabled", false);
                AutoMic = false;
                return;
            }

            SOLDETRO.Helpers.PreferenceHelper.Set<bool>("VoiceRecognitionEnabled", true);
            AutoMic = true;
        }
        else
        {
            SOLDETRO.Helpers.PreferenceHelper.Set<bool>("VoiceRecognitionEnabled", false);
            AutoMic = false;
        }
    }
    /// <summary>
    /// Starts dictation only when the preference is on and the microphone permission is already
    /// granted. It never asks for the permission itself and returns silently otherwise.
    /// </summary>
    async Task TryStartVoiceRecognition()
    {
        bool enabled = SOLDETRO.Helpers.PreferenceHelper.Get<bool>("VoiceRecognitionEnabled", false);
        if (!enabled)
            return;

        var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();
        if (status != PermissionStatus.Granted)
            return;

        await StartVoiceRecognition();
    }
    /// <summary>
    /// Désactive les fonctionnalité vocales
    /// </summary>
    async Task DisableSpeechAsync()
    {
        SOLDETRO.Helpers.PreferenceHelper.Set<bool>("VoiceRecognitionEnabled", false);
        chkVoice.IsChecked = false;

        await DisplayAlert(
            "Reconnaissance vocale indisponible",
            "Cette fonctionnalité n’est pas supportée sur cet appareil.\n" +
            "La saisie clavier reste disponible.",
            "OK");
    }
}
