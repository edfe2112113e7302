/*
 * Shows the signed-in teacher's record from Tools.CurrentUser.Profile_Ens in entries, labels, date
 * controls and pickers, and writes edits back through Tools.updateEnsProfile. OnAppearing fills
 * the form through ShowProfileEns and then sets the title from page metadata. save_clicked
 * compares each control with the stored profile, copies the differences into prf, and replaces the
 * stored profile only when the server update reports success. Pickers list the French names of
 * their source lists in list order, so a picker's SelectedIndex indexes back into the same list.
 * The photo button installs a command that resizes, uploads and redisplays a new photo.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Security.Cryptography;
using SOLDETRO.ViewModels;
using SOLDETRO.Models;
using System.Net;
using OneSignalSDK.DotNet;
using Microsoft.Extensions.DependencyInjection;
using Application = Microsoft.Maui.Controls.Application;
using System.Net.Mail;
using System.Web;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;

namespace SOLDETRO.Views;

public partial class PageProfileEns : ContentPage
{
    public PageProfileEns()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Async void lifecycle override: the form is filled synchronously first, and only the title
    /// and analytics wait on the page lookup.
    /// </summary>
    protected async override void OnAppearing()
    {
        base.OnAppearing();
        ShowProfileEns();
        // When no page entry matches this type, no screen view is logged and the fixed French
        // title is used.
        var page = await Tools.GetPageByTargetAsync(this.GetType());
        if (page != null)
        {
            Tools.Analytics.LogScreenView(page.Title_ga4);
            this.Title = page.Title;
        }
        else
            this.Title = "Fiche Enseignante";
    }
    /// <summary>
    /// Fills every control from the current profile; the contract and promotion rows are shown or
    /// hidden according to isContractuel and Current_Statut.
    /// </summary>
    void ShowProfileEns()
    {
        // Specialties are loaded on first use so that the Find below and the PSpec picker have a
        // list to work on.
        if (Tools.isDomainesLoaded == false)
            Tools.LoadSpecialites();

        var Spec = Tools.LesSpecialites.Find(t => t.id == Tools.CurrentUser.Profile_Ens.SaSpecialite_id);

        string defaultImageUrl = Tools.PhotosEnsUrl + Tools.CurrentUser.Profile_Ens.Photo;
        // Photo URL is PhotosEnsUrl plus the file name, with a changing nocache tick value so a
        // replaced photo is fetched again instead of shown from cache; an empty name shows the
        // bundled placeholder.
        this.Profile_Image.Source = Tools.CurrentUser.Profile_Ens.Photo.ToString() != "" ? ImageSource.FromUri(new Uri($"{defaultImageUrl}?nocache={DateTime.UtcNow.Ticks}")) : "noavatar.png";

        LabelNom.Text = Tools.CurrentUser.Profile_Ens.FullName;
        // With no grade the label reads "Spécialité : " plus the sub-domain; with grade
        // "Professeur" and sub-domain "Chimie" it reads "Professeur en Chimie".
        LabelFiliere.Text = Tools.CurrentUser.Profile_Ens.Current_Grade == "" ? "Spécialité : " + Spec.Sous_domaine : Tools.CurrentUser.Profile_Ens.Current_Grade + " en " + Spec.Sous_domaine;
        LCIN.Text = Tools.CurrentUser.Profile_Ens.CIN;
        LCNRPS.Text = Tools.CurrentUser.Profile_Ens.Matricule;
        EPrenomFr.Text = Tools.CurrentUser.Profile_Ens.Prenom ;
        ENomFr.Text = Tools.CurrentUser.Profile_Ens.Nom;
        EPrenomAr.Text = Tools.CurrentUser.Profile_Ens.ArabicName;
        // The birth date picker shows no date when the profile holds the Tools.DateNulle
        // sentinel.
        if (Tools.CurrentUser.Profile_Ens.date_naissance != Tools.DateNulle)
        {
            DateNaissP.Date = Tools.CurrentUser.Profile_Ens.date_naissance;
        }
        else
            DateNaissP.Date = null;
        PSexe.ItemsSource = Enum.GetValues(typeof(LeSexe));
        PSexe.SelectedItem = Tools.CurrentUser.Profile_Ens.Sexe;
        ELieuNaissFr.Text = Tools.CurrentUser.Profile_Ens.lieu_naissance;
        // Nationality and country pickers are both built from Objets.LesPays in the same order,
        // which save_clicked relies on when it turns SelectedIndex back into a country object.
        PNat.ItemsSource = Objets.LesPays.Select((x => x.Nat_fr)).ToList();
        PNat.SelectedItem = Tools.CurrentUser.Profile_Ens.Nationality.Nat_fr;
        EAdresse.Text = Tools.CurrentUser.Profile_Ens.Adresse;
        ECodeP.Text = Tools.CurrentUser.Profile_Ens.CodePostal;
        EVille.Text = Tools.CurrentUser.Profile_Ens.Ville;
        PPays.ItemsSource = Objets.LesPays.Select((x => x.Nom_fr)).ToList();
        PPays.SelectedItem = Tools.CurrentUser.Profile_Ens.Pays.Nom_fr;
        PGouv.ItemsSource = Objets.Gouvernorats.Select((x => x.Nom_fr)).ToList();
        PGouv.SelectedItem = Tools.CurrentUser.Profile_Ens.Gouvernorat.Nom_fr;
        EMobile.Text = Tools.CurrentUser.Profile_Ens.phone;
        EEmail.Text = Tools.CurrentUser.Profile_Ens.email;
        EGMail.Text = Tools.CurrentUser.Profile_Ens.GoogleEmail;

        lGrade.Text = Tools.CurrentUser.Profile_Ens.Current_Grade;
        lStatut.Text = Tools.CurrentUser.Profile_Ens.Current_Statut;
        lDepart.Text = Tools.CurrentUser.Profile_Ens.Departeent;
        // All four contract controls follow isContractuel; their text is filled only in the
        // non-permanent branch below.
        lblContrat.IsVisible = Tools.CurrentUser.Profile_Ens.isContractuel;
        lContrat.IsVisible = Tools.CurrentUser.Profile_Ens.isContractuel;
        lblDuree.IsVisible = Tools.CurrentUser.Profile_Ens.isContractuel;
        lDuree.IsVisible = Tools.CurrentUser.Profile_Ens.isContractuel;
        // Status is matched against ProfStatuts.Permanent case-insensitively; only permanent staff
        // see the promotion and tenure dates.
        if (Tools.CurrentUser.Profile_Ens.Current_Statut.ToLower() == ProfStatuts.Permanent.Nom_fr.ToLower())
        {
            DatePassage.IsVisible = true;
            lPassage.IsVisible = true;
            LTitu.IsVisible = true;
            DateTitul.IsVisible = true;
            // A promotion date equal to Tools.DateTimeNulle or to 2000-01-01 is treated as unset
            // and shown as an empty date.
            if (Tools.CurrentUser.Profile_Ens.Date_Passage_Grade != Tools.DateTimeNulle && Tools.CurrentUser.Profile_Ens.Date_Passage_Grade.ToString("yyyy-MM-dd") != "2000-01-01")
            {
                DatePassage.Date = Tools.CurrentUser.Profile_Ens.Date_Passage_Grade;
            }
            else
                DatePassage.NullableDate = null;
            // The tenure date is shown only when isTitularise is true, whatever
            // Date_Titularisation holds.
            if(Tools.CurrentUser.Profile_Ens.isTitularise)
                DateTitul.Date = Tools.CurrentUser.Profile_Ens.Date_Titularisation;
            else
                DateTitul.NullableDate = null;

        }
        else
        {
            DatePassage.IsVisible = false;
            lPassage.IsVisible = false;
            LTitu.IsVisible = false;
            DateTitul.IsVisible = false;
            DatePassage.NullableDate = null;
            DateTitul.NullableDate = null;
            if (Tools.CurrentUser.Profile_Ens.isContractuel)
            {
                lContrat.Text = Tools.CurrentUser.Profile_Ens.Current_Contrat.Type_Contrat.ToString();
                // Builds the period text, e.g. dates 1 Sept 2023 and 30 June 2024 give " du
                // 01/09/2023 au 30/06/2024".
                lDuree.Text = " du " + Tools.CurrentUser.Profile_Ens.Current_Contrat.Date_from.ToString("dd/MM/yyyy") + " au " + Tools.CurrentUser.Profile_Ens.Current_Contrat.Date_to.ToString("dd/MM/yyyy");
            }
        }
        PDip.ItemsSource = Diplomes.Liste.Select(t => t.Nom_fr).ToList();
        PDip.SelectedItem = Tools.CurrentUser.Profile_Ens.DernierDiplome.Nom_fr;

        // PSpec uses Tools.LesSpecialites order, so save_clicked maps its SelectedIndex to a
        // specialty id.
        PSpec.ItemsSource = Tools.LesSpecialites.Select(t => t.Sous_domaine).ToList();
        PSpec.SelectedItem = Spec.Sous_domaine;
    }

    /// <summary>
    /// Points Profile_Image at the placeholder when Photo is null, otherwise at the server URL with
    /// a nocache tick value.
    /// </summary>
    void SetFreshImage(ImageButton profile_Image, string photo)
    {
        if (Tools.CurrentUser.Profile_Ens.Photo == null)
        {
            Profile_Image.Source = "noavatar.png";
        }
        else
        {
            string defaultImageUrl = Tools.PhotosEnsUrl + Tools.CurrentUser.Profile_Ens.Photo;
            string urlWithTimestamp = $"{defaultImageUrl}?nocache={DateTime.UtcNow.Ticks}";
            Profile_Image.Source = ImageSource.FromUri(new Uri(urlWithTimestamp));
        }
    }

    /// <summary>
    /// Runs only when Connectivity reports Internet access; otherwise an alert is shown and the
    /// activity indicator is never turned on.
    /// </summary>
    private async void save_clicked(object sender, EventArgs e)
    {
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {

            Tools.EnableActivityIndicator(activity, true);
            // One-second pause after the indicator is turned on, before the form is read.
            await Task.Delay(1000);

            var invalidControls = new List<string>();
            var ValidationErrors = new List<string>();
            // Each block below compares one control with the stored profile and writes the
            // control's value into prf only when it differs.
            var prf = Tools.CurrentUser.Profile_Ens;
            // CIN
            if (LCIN.Text != Tools.CurrentUser.Profile_Ens.CIN)
            {
                prf.CIN = LCIN.Text;
            }
            //generatedID
            if (LCNRPS.Text != Tools.CurrentUser.Profile_Ens.Matricule)
            {
                prf.Matricule = LCNRPS.Text;
            }
            //arabic name
            if (EPrenomAr.Text != Tools.CurrentUser.Profile_Ens.ArabicName)
            {
                prf.ArabicName = EPrenomAr.Text;
            }
            //date naissance
            if (DateNaissP.Date != Tools.CurrentUser.Profile_Ens.date_naissance)
            {
                prf.date_naissance = DateNaissP.Date ?? prf.date_naissance;
            }
            //sexe
            LeSexe sexe;
            // TryParse's result is not checked; when the text is not a LeSexe name, sexe keeps the
            // enum's default value.
            Enum.TryParse(PSexe.SelectedItem.ToString(), out sexe);
            if (sexe != Tools.CurrentUser.Profile_Ens.Sexe)
            {
                prf.Sexe = sexe;
            }
            //lieu naissance french
            if (ELieuNaissFr.Text != Tools.CurrentUser.Profile_Ens.lieu_naissance)
            {
                prf.lieu_naissance = ELieuNaissFr.Text;
            }
            //nationalité
            if (PNat.SelectedItem != Tools.CurrentUser.Profile_Ens.Nationality.Nat_fr && PNat.SelectedIndex>=0)
            {
                // The SelectedIndex >= 0 guard skips the write when nothing is selected, since -1
                // would be out of range for Objets.LesPays.
                prf.Nationality = Objets.LesPays[PNat.SelectedIndex];
            }
            //adresse
            if (EAdresse.Text != Tools.CurrentUser.Profile_Ens.Adresse)
            {
                prf.Adresse = EAdresse.Text;
            }
            //code postal
            if (ECodeP.Text != Tools.CurrentUser.Profile_Ens.CodePostal)
            {
                prf.CodePostal = ECodeP.Text;
            }
            //Ville
            if (EVille.Text != Tools.CurrentUser.Profile_Ens.Ville)
            {
                prf.Ville = EVille.Text;
            }
            //Pays
            if (PPays.SelectedItem != Tools.CurrentUser.Profile_Ens.Pays.Nom_fr && PPays.SelectedIndex>=0)
            {
                prf.Pays = Objets.LesPays[PPays.SelectedIndex];
            }
            //Gouvernorat
            if (PGouv.SelectedItem != Tools.CurrentUser.Profile_Ens.Gouvernorat.Nom_fr && PGouv.SelectedIndex >= 0)
            {
                prf.Gouvernorat = Objets.Gouvernorats[PGouv.SelectedIndex];
            }
            //phone
            if (EMobile.Text != Tools.CurrentUser.Profile_Ens.phone)
            {
                // Phone and email are trimmed before storing, while the other text fields are
                // stored as typed.
                prf.phone = EMobile.Text.Trim();
            }
            //email
            if (EEmail.Text != Tools.CurrentUser.Profile_Ens.email)
            {
                prf.email = EEmail.Text.Trim();
            }

            // dernier diplome
            if (PDip.SelectedItem != Tools.CurrentUser.Profile_Ens.DernierDiplome.Nom_fr && PDip.SelectedIndex>=0)
            {
                prf.DernierDiplome = Diplomes.Liste[PDip.SelectedIndex];
            }
            // spécialite
            int spec = PSpec.SelectedIndex >= 0 ? Tools.LesSpecialites[PSpec.SelectedIndex].id : Tools.CurrentUser.Profile_Ens.SaSpecialite_id;
            // When no specialty is selected, spec falls back to the current id, so the comparison
            // finds no change.
            if (spec != Tools.CurrentUser.Profile_Ens.SaSpecialite_id && PSpec.SelectedIndex >= 0)
            {
                prf.SaSpecialite_id = spec;
            }
            // date Passage Grade

            if (DatePassage.Date != Tools.CurrentUser.Profile_Ens.Date_Passage_Grade)
            {
                prf.Date_Passage_Grade = DatePassage.Date ?? prf.Date_Passage_Grade;
            }
            // date Titularisation enseignant


            if (DateTitul.Date != Tools.CurrentUser.Profile_Ens.Date_Titularisation)
            {
                prf.Date_Titularisation = DateTitul.Date ?? prf.Date_Titularisation;
            }
            // Both the edited prf and the current profile are passed to the server update; the
            // stored profile is replaced only when it returns true.
            if (Tools.updateEnsProfile(prf,Tools.CurrentUser.Profile_Ens)==true)
            {
                await DisplayAlert("Mise à jour réussie!", "Vos modifications ont été enregistrées  avec succès! ", "OK");
                await stack.ScrollToAsync(0, 0, true);
                // Replaced after the success alert and scroll, so a failed update leaves
                // Tools.CurrentUser.Profile_Ens as it was assigned before.
                Tools.CurrentUser.Profile_Ens=prf;
            }
            else
                await DisplayAlert("Erreur!", "Vos modifications n'ont pas pu être enregistrées! ", "OK");
            // The indicator is turned off after either outcome of the update.
            Tools.EnableActivityIndicator(activity, false);
        }
        else
            await DisplayAlert("Echec de Connexion!", "Veuillez vérifier votre connexion! ", "OK");
    }

    /// <summary>
    /// The sender is disabled only while the command is installed; the confirmation, picking and
    /// upload run later, when Profile_Image executes the command.
    /// </summary>
    async void OnPickPhotoButtonClicked(object sender, EventArgs e)
    {
        (sender as ImageButton).IsEnabled = false;
        // The new photo is always stored as the user name plus ".jpg", so repeated uploads reuse
        // one file name.
        var filename = Tools.CurrentUser.Profile_Ens.usrname + ".jpg";
        Profile_Image.Command = new Command(async () =>
        {
            if (await DisplayAlert("Votre photo du profil",
                 "Voulez-vous Changer votre photo?", "Oui", "Annuler"))
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await Permissions.RequestAsync<Permissions.StorageRead>();

                    var result = await FilePicker.PickAsync(new PickOptions
                    {
                        FileTypes = FilePickerFileType.Images,
                        PickerTitle = "Choisissez une image"
                    });

                    // A cancelled pick returns null, so nothing is deleted or uploaded and only
                    // the indicator is reset.
                    if (result != null)
                    {// Load the original image
                        using (var originalStream = await result.OpenReadAsync())
                        {

                            // Resize and convert to JPEG if necessary
                            byte[] jpegBytes = await Tools.ResizeAndConvertToJpegAsync(originalStream, 200, 260);
                            // The old file is deleted before the upload, so when it already bears
                            // the same user-name file name the new upload is not removed
                            // afterwards.
                            Tools.delFile("useruploads/ens_photos/"+ Tools.CurrentUser.Profile_Ens.Photo);
                            // The image is resized to 200 by 260 before upload; Photo changes only
                            // after the upload has completed.
                            await Task.Run(()=> Tools.WBSvc.upFileAsync(jpegBytes, "useruploads/ens_photos/", filename));
                                Tools.CurrentUser.Profile_Ens.Photo = filename;
                                string defaultImageUrl = Tools.PhotosEnsUrl + Tools.CurrentUser.Profile_Ens.Photo;
                                // Redisplays the photo with a new nocache value so the
                                // just-uploaded file is fetched instead of a cached copy.
                                Profile_Image.Source = Tools.CurrentUser.Profile_Ens.Photo.ToString() != "" ? ImageSource.FromUri(new Uri($"{defaultImageUrl}?nocache={DateTime.UtcNow.Ticks}")) : "noavatar.png";
                            

                        }
                    }
                    await Task.Delay(1000);
                    // Indicator is turned off after the one-second pause whether or not a file was
                    // picked.
                    Tools.EnableActivityIndicator(activity, false);
                }
                else
                    await DisplayAlert("Echec de Connexion!", "Veuillez vérifier votre connexion! ", "OK");
            }
        });
        (sender as ImageButton).IsEnabled = true;
    }

    /// <summary>
    /// Lets an entry hold only text that parses as a number; an empty entry is accepted so the
    /// field can be cleared.
    /// </summary>
    private void tnote_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(e.NewTextValue))
            return;
        // Both "." and "," are turned into Tools.DSep before parsing; input that still fails, such
        // as "1a", puts the previous text back, here "1".
        if (!double.TryParse(e.NewTextValue.Replace(".", Tools.DSep).Replace(",", Tools.DSep), out _))
            ((Entry)sender).Text = e.OldTextValue;
    }
}
