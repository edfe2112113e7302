/*
 * Shows the current user's student profile in editable fields and sends edits back to the server.
 * Each time the page appears, ShowProfileEtu fills the entries and pickers from
 * Tools.CurrentUser.Profile_Etu, using the shared Objets lists as picker sources, and the title is
 * taken from the matching menu entry. save_clicked reads the controls back, copies only changed
 * values into the profile, posts it with Tools.updateEtuProfile and keeps it as the current
 * profile on success. The photo button attaches a tap command to the avatar that picks an image,
 * resizes it to JPEG, replaces the stored photo on the server and reloads the avatar.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SOLDETRO.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Networking;
using SOLDETRO.ViewModels;
using System.Net.Http;
using SkiaSharp;
using Microsoft.Maui.Graphics.Platform;
using CommunityToolkit.Maui.Converters;


namespace SOLDETRO.Views;

[DesignTimeVisible(false)]
public partial class PageProfileEtu : ContentPage
{
    private ItemDetailViewModel viewModel;

    public PageProfileEtu() { InitializeComponent(); }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so returning to the page reloads the fields from the stored
        // profile and discards unsaved edits.
        ShowProfileEtu();



        // Looks up the menu entry for this page type; when found it supplies the analytics screen
        // name and the title, otherwise the French default title is used.
        MasterPageItem pageItem = await (Tools.GetPageByTargetAsync(this.GetType()));
        if (pageItem != null)
        {
            Tools.Analytics.LogScreenView(pageItem.Title_ga4);
            Title = pageItem.Title;
        }
        else
            Title = "Fiche Etudiant";


    }


    private void ShowProfileEtu()
    {
        // img avatar
        string photoname;
        photoname = Tools.PhotosEtuUrl + Tools.CurrentUser.Profile_Etu.photo;
        // An empty photo name shows the bundled noavatar.png. Otherwise the nocache query, built
        // from the current tick count, makes each URI distinct so a cached copy of an older photo
        // is not reused.
        Profile_Image.Source = (Tools.CurrentUser.Profile_Etu.photo.ToString() != "") ?
            ImageSource.FromUri(new Uri($"{photoname}?nocache={DateTime.UtcNow.Ticks}")) : "noavatar.png";
        LabelNom.Text = Tools.CurrentUser.Profile_Etu.FullName;
        LabelFiliere.Text = Tools.CurrentUser.Profile_Etu.Etudes.Diplome + "\r\nGroupe " + Tools.CurrentUser.Profile_Etu.Etudes.groupe_name;

        LCIN.Text = Tools.CurrentUser.Profile_Etu.CIN;
        LNCE.Text = Tools.CurrentUser.Profile_Etu.NCE;
        EPrenomFr.Text = Tools.CurrentUser.Profile_Etu.Prenom;
        EPrenomAr.Text = Tools.CurrentUser.Profile_Etu.Prenom_Arabe;
        ENomFr.Text = Tools.CurrentUser.Profile_Etu.Nom;
        ENomAr.Text = Tools.CurrentUser.Profile_Etu.Nom_Arabe;
        DateNaissP.Date = Tools.CurrentUser.Profile_Etu.Date_Naissance;
        // Enum pickers hold enum values, so SelectedItem can be set directly from the profile's
        // enum field.
        PSexe.ItemsSource = Enum.GetValues(typeof(LeSexe));
        PSexe.SelectedItem = Tools.CurrentUser.Profile_Etu.Sexe;

        ELieuNaissFr.Text = Tools.CurrentUser.Profile_Etu.Lieu_Naissance;
        ELieuNaissAr.Text = Tools.CurrentUser.Profile_Etu.Lieu_Naissance_Arabe;
        // The nationality, country, governorate and section pickers list names projected from the
        // Objets lists in their order. save_clicked relies on that order to map SelectedIndex back
        // to the matching list entry.
        PNat.ItemsSource = Objets.LesPays.Select(x => x.Nat_fr).ToList();
        PNat.SelectedItem = Tools.CurrentUser.Profile_Etu.nationalite.Nat_fr;

        EAdresse.Text = Tools.CurrentUser.Profile_Etu.Adresse;
        ECodeP.Text = Tools.CurrentUser.Profile_Etu.codepostal;
        EVille.Text = Tools.CurrentUser.Profile_Etu.ville;
        PPays.ItemsSource = Objets.LesPays.Select(x => x.Nom_fr).ToList();
        PPays.SelectedItem = Tools.CurrentUser.Profile_Etu.pays.Nom_fr;
        PGouv.ItemsSource = Objets.Gouvernorats.Select(x => x.Nom_fr).ToList();
        PGouv.SelectedItem = Tools.CurrentUser.Profile_Etu.Gouvernorat.Nom_fr;
        EMobile.Text = Tools.CurrentUser.Profile_Etu.Mobile;
        EEmail.Text = Tools.CurrentUser.Profile_Etu.Email;

        EParent.Text = Tools.CurrentUser.Profile_Etu.nomparent;
        PLien.ItemsSource = Enum.GetValues(typeof(LienParent));
        PLien.SelectedItem = Tools.CurrentUser.Profile_Etu.parente;
        EMobileParent.Text = Tools.CurrentUser.Profile_Etu.mobileparent;

        int firstYear;
        // Offers the last 30 years, newest first: with current year Y, firstYear is Y-29, Range
        // yields Y-29 to Y, and Reverse turns it into Y down to Y-29.
        firstYear = DateTime.Today.AddYears(-29).Year;
        PAnneeBac.ItemsSource = Enumerable.Range(firstYear, 30).Reverse().ToList();
        PAnneeBac.SelectedItem = Tools.CurrentUser.Profile_Etu.annee_bac;

        PSection.ItemsSource = Objets.LesBacs.Select(x => x.Nom_fr).ToList();
        PSection.SelectedItem = Tools.CurrentUser.Profile_Etu.Section_bac.Nom_fr;
        PSession.ItemsSource = Enum.GetValues(typeof(LaSession));
        PSession.SelectedItem = Tools.CurrentUser.Profile_Etu.Session_bac;
        PMention.ItemsSource = Enum.GetValues(typeof(Bac_Mention));
        PMention.SelectedItem = Tools.CurrentUser.Profile_Etu.Mention_bac;


    }

    private async void save_clicked(object sender, EventArgs e)
    {
        // The update runs only when the device reports internet access; otherwise only a
        // connection alert is shown.
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            Tools.EnableActivityIndicator(activity, true);
            // Waits one second with the activity indicator shown before reading the fields.
            await Task.Delay(1000);

            // Each block below copies a control's value into prf only when it differs from the
            // stored profile.
            Profile_Etudiant prf = Tools.CurrentUser.Profile_Etu;
            if (EPrenomAr.Text != Tools.CurrentUser.Profile_Etu.Prenom_Arabe)
            {
                prf.Prenom_Arabe = EPrenomAr.Text;
            }
            if (ENomAr.Text != Tools.CurrentUser.Profile_Etu.Nom_Arabe)
            {
                prf.Nom_Arabe = ENomAr.Text;
            }
            if (DateNaissP.Date != Tools.CurrentUser.Profile_Etu.Date_Naissance)
            {
                prf.Date_Naissance = DateNaissP.Date.Value;
            }
            LeSexe sexe;
            // If the text does not parse, TryParse leaves sexe at the enum's default value,
            // which is then compared and possibly stored.
            Enum.TryParse<LeSexe>(PSexe.SelectedItem.ToString(), out sexe);
            if (sexe != Tools.CurrentUser.Profile_Etu.Sexe)
            {
                prf.Sexe = sexe;
            }
            if (ELieuNaissFr.Text != Tools.CurrentUser.Profile_Etu.Lieu_Naissance)
            {
                prf.Lieu_Naissance = ELieuNaissFr.Text;
            }
            if (ELieuNaissAr.Text != Tools.CurrentUser.Profile_Etu.Lieu_Naissance_Arabe)
            {
                prf.Lieu_Naissance_Arabe = ELieuNaissAr.Text;
            }
            if (PNat.SelectedItem != Tools.CurrentUser.Profile_Etu.nationalite.Nat_fr)
            {
                // A negative SelectedIndex means nothing is selected. Otherwise the index points
                // into Objets.LesPays, in the same order the picker was filled.
                if (PNat.SelectedIndex >= 0)
                    prf.nationalite = Objets.LesPays[PNat.SelectedIndex];
            }
            if (EAdresse.Text != Tools.CurrentUser.Profile_Etu.Adresse)
            {
                prf.Adresse = EAdresse.Text;
            }
            if (ECodeP.Text != Tools.CurrentUser.Profile_Etu.codepostal)
            {
                prf.codepostal = ECodeP.Text;
            }
            if (EVille.Text != Tools.CurrentUser.Profile_Etu.ville)
            {
                prf.ville = EVille.Text;
            }
            if (PPays.SelectedItem != Tools.CurrentUser.Profile_Etu.pays.Nom_fr)
            {
                if (PPays.SelectedIndex >= 0) prf.pays = Objets.LesPays[PPays.SelectedIndex];
            }
            if (PGouv.SelectedItem != Tools.CurrentUser.Profile_Etu.Gouvernorat.Nom_fr)
            {
                if (PGouv.SelectedIndex >= 0) prf.Gouvernorat = Objets.Gouvernorats[PGouv.SelectedIndex];
            }
            if (EMobile.Text != Tools.CurrentUser.Profile_Etu.Mobile)
            {
                // The mobile number is trimmed before storing; the other text fields are stored as
                // typed.
                prf.Mobile = EMobile.Text.Trim();
            }
            if (EEmail.Text != Tools.CurrentUser.Profile_Etu.Email)
            {
                prf.Email = EEmail.Text;
            }
            if (EParent.Text != Tools.CurrentUser.Profile_Etu.nomparent)
            {
                prf.nomparent = EParent.Text;
            }
            LienParent lien;
            Enum.TryParse<LienParent>(PLien.SelectedItem?.ToString(), out lien);
            if (lien != Tools.CurrentUser.Profile_Etu.parente)
            {
                prf.parente = lien;
            }
            if (EMobileParent.Text != Tools.CurrentUser.Profile_Etu.mobileparent)
            {
                prf.mobileparent = EMobileParent.Text;
            }
            // Compared as strings because SelectedItem is a boxed int. The cast back to int is
            // valid because the picker was filled with ints.
            if (PAnneeBac.SelectedItem?.ToString() != Tools.CurrentUser.Profile_Etu.annee_bac.ToString())
            {
                if (PAnneeBac.SelectedIndex >= 0) prf.annee_bac = (int)PAnneeBac.SelectedItem;
            }
            if (PSection.SelectedItem != Tools.CurrentUser.Profile_Etu.Section_bac.Nom_fr)
            {
                if (PSection.SelectedIndex >= 0) prf.Section_bac = Objets.LesBacs[PSection.SelectedIndex];
            }
            LaSession session;
            Enum.TryParse<LaSession>(PSession.SelectedItem?.ToString(), out session);
            if (session != Tools.CurrentUser.Profile_Etu.Session_bac)
            {
                prf.Session_bac = session;
            }
            Bac_Mention mention;
            Enum.TryParse<Bac_Mention>(PMention.SelectedItem?.ToString(), out mention);
            if (mention != Tools.CurrentUser.Profile_Etu.Mention_bac)
            {
                prf.Mention_bac = mention;
            }






            // Posts the profile keyed by CIN. On success it shows a confirmation, stores prf as
            // the current profile and scrolls back to the top; on failure it only shows an error.
            if (await Tools.updateEtuProfile(Tools.CurrentUser.Profile_Etu.CIN, prf))
            {
                await DisplayAlert("Mise à jour réussie!", "Vos modifications ont été enregistrées  avec succès! ", "OK");
                Tools.CurrentUser.Profile_Etu = prf;
                await stack.ScrollToAsync(0, 0, true);
            }
            else
            {
                await DisplayAlert("Erreur!", "Vos modifications n'ont pas pu être enregistrées! ", "OK");
            }

            // Hides the indicator after either outcome.
            Tools.EnableActivityIndicator(activity, false);

        }
        else
        {
            await DisplayAlert("Echec de Connexion!", "Veuillez vérifier votre connexion! ", "OK");
        }
    }



    /// <summary>
    /// Clicking disables the button, assigns a command to Profile_Image and re-enables the button.
    /// The dialog, picker and upload run only when that command is invoked, not during this
    /// handler.
    /// </summary>
    private async void OnPickPhotoButtonClicked(object sender, EventArgs e)
    {
        (sender as ImageButton).IsEnabled = false;
        // The uploaded file is always named after the CIN, so every new upload gets the same
        // server name.
        var filename = (Tools.CurrentUser.Profile_Etu.CIN + ".jpg");
        Profile_Image.Command = new Command(async () =>
        {
            if (await DisplayAlert("Votre photo du profil", "Voulez-vous Changer votre photo?", "Oui", "Annuler"))
            {
                if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
                {
                    // Requests storage read permission; the picker is opened whatever the result.
                    await Permissions.RequestAsync<Permissions.StorageRead>();
                    var image = await FilePicker.PickAsync(new PickOptions { FileTypes = FilePickerFileType.Images, PickerTitle = "Choisissez une image" });
                    // A cancelled pick returns null and skips the upload, but the indicator is
                    // still hidden below.
                    if (image != null)
                    {
                        using (var originalStream = await image.OpenReadAsync())
                        {
                            // Resizes the picked image with 200 and 260 as target dimensions and
                            // encodes it as JPEG bytes.
                            var jpegBytes = await Tools.ResizeAndConvertToJpegAsync(originalStream, 200, 260);

                            // Deletes the previous photo on the server under its old name before
                            // the new file is uploaded.
                            Tools.delFile("useruploads/etu_photos/" + Tools.CurrentUser.Profile_Etu.photo);

                            // The upload runs through Task.Run and is awaited, so photo is updated
                            // only after the upload call completes.
                            await Task.Run(() => Tools.WBSvc.upFileAsync(jpegBytes, "useruploads/etu_photos/", filename));
                            Tools.CurrentUser.Profile_Etu.photo = filename;
                            string photoname = Tools.PhotosEtuUrl + Tools.CurrentUser.Profile_Etu.photo;
                            // filename always ends in .jpg, so photo is never empty here and the
                            // URI branch is taken. The fresh nocache tick makes the replaced image
                            // load instead of a cached one.
                            Profile_Image.Source = (Tools.CurrentUser.Profile_Etu.photo.ToString() != "") ?
                                ImageSource.FromUri(new Uri($"{photoname}?nocache={DateTime.UtcNow.Ticks}")) : "noavatar.png";

                        }
                    }

                    // Waits one second, then hides the indicator; this runs whether or not an
                    // image was picked.
                    await Task.Delay(1000);
                    Tools.EnableActivityIndicator(activity, false);
                }
                else
                {
                    await DisplayAlert("Echec de Connexion!", "Veuillez vérifier votre connexion! ", "OK");
                }
            }
        });
        (sender as ImageButton).IsEnabled = true;
    }

}
