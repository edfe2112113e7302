/*
 * Builds a teaching load summary for the signed-in user. Each time the page appears, it loads the
 * configuration and academic year from Tools only if they are not already loaded, then fetches the
 * charge record for the user's profile and that year. It fills four text fields and shows each of
 * the four lists only when its collection has items. Any exception hides the spinner and shows its
 * message in an alert.
 */
using SOLDETRO.Models;
using SOLDETRO.Services;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Maui.Core.Extensions;

namespace SOLDETRO.Views;

public partial class PageBilan : ContentPage
{
    BilanCharge charges;

	public PageBilan()
	{
		InitializeComponent();
		// The page is its own binding context, so XAML bindings resolve against this class's
		// members.
		this.BindingContext = this;
	}

    protected override async void OnAppearing()
    {
        try
        {
            Tools.EnableActivityIndicator(activity, true);
            Rep1.IsVisible = false;
            Rep2.IsVisible = false;
            // The order matters: the year load reads Configs.annee_univ, and the charge fetch
            // needs AU.id.
            if (!Tools.isConfigLoaded) { Tools.Configs = Tools.LoadConfigs(Tools.Institut); }
            if (!Tools.isAnneeUnivLoaded) { Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ); }
            charges = Tools.GetProfCharge(Tools.CurrentUser.Profile_Ens.PiD, Tools.AU.id);
            ch_s1.Text = charges.charge_sem1;
            ch_s2.Text = charges.charge_sem2;
            ch_an.Text = charges.charge_annuelle;
            ch_b.Text = charges.balance;

            
            // An empty list hides its section. If a list were null, Count would throw and control
            // would jump to the catch.
            if (charges.modules_sem1.Count > 0)
            {
                Ch1.IsVisible = true;
                ChargeS1.ItemsSource = charges.modules_sem1;
            }
            else
            {
                Ch1.IsVisible = false;
            }

            if (charges.modules_sem2.Count > 0)
            {
                Ch2.IsVisible = true;
                ChargeS2.ItemsSource = charges.modules_sem2;
            }
            else
            {
                Ch2.IsVisible = false;
            }

            if (charges.reps_sem1.Count > 0)
            {
                Rep1.IsVisible = true;
                RepListS1.ItemsSource = charges.reps_sem1;
            }
            else
            {
                Rep1.IsVisible = false;
            }

            if (charges.reps_sem2.Count > 0)
            {
                Rep2.IsVisible = true;
                RepListS2.ItemsSource = charges.reps_sem2;
            }
            else
            {
                Rep2.IsVisible = false;
            }

            Tools.EnableActivityIndicator(activity, false);
        }
        catch (Exception ex)
        {
            Tools.EnableActivityIndicator(activity, false);
            this.DisplayAlert("Erreur!",ex.Message,"Ok");
        }
    }
}
