/*
 * Builds the flyout from Tools.CurrentUser when the shell is created, so the user, its profile for
 * its type and its Menus must be set first, as App.InitApp does. The header shows the name and
 * photo, a fixed home item comes first, then one entry per server menu item in order: logout
 * entries become confirmation menu items, the rest pages built from their TargetType.
 */
using SOLDETRO.Models;
using SOLDETRO.ViewModels;
using SOLDETRO.Views;
using System;


namespace SOLDETRO;

public partial class AppShell : Shell
{
    /// <summary>
    /// Lets menu entries that share a TargetType register its route only once.
    /// </summary>
    HashSet<string> registeredRoutes = new HashSet<string>();

    public AppShell()
    {
        InitializeComponent();
        BuildMenu();
        AddRoutes();
    }
    void AddRoutes()
    {
        Routing.RegisterRoute("NewsDetail", typeof(NewsDetail));
        Routing.RegisterRoute("AbsenceDetail", typeof(AbsenceDetail));
        Routing.RegisterRoute("DemandeDetail", typeof(DemandeDetail));
    }
    void BuildMenu()
    {
        // Clearing first makes the menu replace, not extend, any existing items.
        this.Items.Clear();
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            // The default avatar stays when no photo name is stored; otherwise the type's photo
            // base URL is prefixed to the file name.
            string Photo = "noavatar.png";
            switch (Tools.CurrentUser.Type)
            {
                case TypeUser.Enseignant:
                    LabelInfos.Text = Tools.CurrentUser.Profile_Ens.Prenom + " " + Tools.CurrentUser.Profile_Ens.Nom;
                    if (Tools.CurrentUser.Profile_Ens.Photo != null)
                    {
                        Photo = Tools.PhotosEnsUrl + Tools.CurrentUser.Profile_Ens.Photo;
                    }
                    Profile.Source = Photo;
                    break;
                case TypeUser.Etudiant:
                    LabelInfos.Text = Tools.CurrentUser.Profile_Etu.Prenom + " " + Tools.CurrentUser.Profile_Etu.Nom;
                    if (Tools.CurrentUser.Profile_Etu.photo.ToString() != "")
                    {
                        Photo = Tools.PhotosEtuUrl + Tools.CurrentUser.Profile_Etu.photo;
                    }
                    Profile.Source = Photo;
                    break;
                case TypeUser.Gest:
                    LabelInfos.Text = Tools.CurrentUser.Profile_Gest.Prenom + " " + Tools.CurrentUser.Profile_Gest.Nom;
                    if (Tools.CurrentUser.Profile_Gest.Photo != "")
                    {
                        Photo = Tools.PhotosGestUrl + Tools.CurrentUser.Profile_Gest.Photo;
                    }
                    Profile.Source = Photo;
                    break;
            }
        }
        else
        {
            // Offline, the header stays empty but the menu is still built below from the stored
            // menus.
            DisplayAlert("Echec de Connexion!", "Veuillez Vérifier votre connexion! ", "OK");
        }
        ShellContent accueil = new ShellContent() { Title = "Accueil", Route = "MainPage", ContentTemplate = new DataTemplate(typeof(MainPage)), Icon = "home.png" };
        FlyoutItem item = new FlyoutItem() { Title = "Accueil",  Icon = "home.png", Items = { accueil } };
        this.Items.Add(item);

        foreach (MasterPageItem mpi in Tools.CurrentUser.Menus)
        {
            if (mpi.ActionType == MasterPageItemType.Quitter)
            {
                this.Items.Add(CreateItemMenu(mpi));
            }
            else
            {
                this.Items.Add(CreatePage(mpi));
            }
        }
    }

    /// <summary>Menu Déconnexion</summary>

    ShellItem CreateItemMenu(MasterPageItem item)
    {
        // Returned as ShellItem through Shell's implicit conversion from MenuItem, so it appears
        // in the flyout as an action, not a page.
        return new MenuItem
        {
            Text = item.Title_menu, // Shell utilise Text
            IconImageSource = item.Icon,
            Command = new Command(async () =>
            {
                var answer = await Shell.Current.DisplayAlert(
                    "Déconnexion",
                    "Voulez-vous vous déconnecter ?",
                    "Oui",
                    "Non");

                // On confirmation, stored infos are cleared and the whole shell is replaced by a
                // new login page.
                if (answer)
                {
                    Tools.ClearInfos();
                    Application.Current.MainPage =
                        new NavigationPage(new LoginPage(loginType.Login));
                }
            })
        };
    }
    /// <summary>Menu Principal</summary>
    FlyoutItem CreatePage(MasterPageItem item)
    {
        // The route uses the target type's short name, so two different types with the same name
        // share one route.
        var routeName = item.TargetType.Name;
        if (!registeredRoutes.Contains(routeName))
        {
            Routing.RegisterRoute(routeName, item.TargetType);
            registeredRoutes.Add(routeName);
        }
        var fsec = new FlyoutItem
        {
            Title = item.Title,
            Icon = item.Icon,
            Items =
            {
            new ShellContent
            {
                Title = item.Title,
                Icon = item.Icon,
                ContentTemplate = new DataTemplate(item.TargetType),
            }
        }
        };

           
        return fsec;
    }
}
