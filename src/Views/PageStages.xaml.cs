/*
 * When the page appears, it looks up the current student's two internship records (Ouvrier and
 * Technicien) and PFE record by NCE, then writes their fields into the page's labels. Each record
 * either shows its detail grid or an empty-state label, depending on its existe flag. The view is
 * then reset to the first tab, and the title comes from a matching menu entry when one exists.
 */
using Microsoft.Maui.Controls;
using SOLDETRO.Models;

namespace SOLDETRO.Views;

public partial class PageStages : ContentPage
{
    /// <summary>
    /// Refilled on every OnAppearing, so returning to the page reloads the data.
    /// </summary>
    Stage ouvrier, technicien;
    PFE pfe;

    public PageStages()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        Tools.EnableActivityIndicator(activity, true);
        string nce = Tools.CurrentUser.Profile_Etu.NCE;
        ouvrier = Tools.getStage(nce, stageType.Ouvrier);
        technicien = Tools.getStage(nce, stageType.Technicien);
        pfe = Tools.GetPFE(nce);
        ShowStage(ouvrier, LOuvrier, GOuvrier, olperiode, ollieu, null, olresponable, olcoordonnees, olvalidation, oldepot, olexaminateur, olsoutenance, olevaluation);
        ShowStage(technicien, LTech, GTech, tlperiode, tllieu, tlsujet, tlresponable, tlcoordonnees, tlvalidation, tldepot, tlexaminateur, tlsoutenance, tlevaluation);
        ShowPFE(pfe);
        // Returning to the page always lands on the Ouvrier tab, whatever tab was open before.
        ShowTab(wShow.Init);
        Tools.EnableActivityIndicator(activity, false);
        // The activity indicator is already off here, so it does not cover this await.
        MasterPageItem page = await Tools.GetPageByTargetAsync(GetType());
        if (page != null)
        {
            Tools.Analytics.LogScreenView(page.Title_ga4, null);
            Title = page.Title;
        }
        else Title = "Stages & PFE";
    }

    /// <summary>
    /// The subject label is optional: the Ouvrier call passes null, and that field is skipped. Text
    /// is still assigned while the grid is hidden.
    /// </summary>
    static void ShowStage(Stage s, Label empty, Grid grid, Label periode, Label lieu, Label sujet, Label responsable, Label coordonnees,
        Label validation, Label depot, Label examinateur, Label soutenance, Label evaluation)
    {
        empty.IsVisible = !s.existe;
        grid.IsVisible = s.existe;
        periode.Text = s.periode;
        lieu.Text = s.lieu;
        if (sujet != null) sujet.Text = s.sujet;
        responsable.Text = s.reponsable;
        coordonnees.Text = s.coordonnees;
        validation.Text = s.validation;
        depot.Text = s.datedepot;
        examinateur.Text = s.examinateur;
        soutenance.Text = s.soutenance;
        evaluation.Text = s.Evaluation;
    }

    void ShowPFE(PFE p)
    {
        LPFE.IsVisible = !p.existe;
        GPFE.IsVisible = p.existe;
        plsujet.Text = p.sujet;
        pllieu.Text = p.lieu;
        plEncadreur.Text = p.encadreurs;
        pldescription.Text = p.description;
        pltravail.Text = p.travail;
        ploutils.Text = p.outils;
        // These values come from the record's lastdepot object rather than from the PFE itself.
        pldepot.Text = p.lastdepot.laDate;
        plplagiat.Text = p.lastdepot.Plagiat;
        plsoutenance.Text = p.lastdepot.soutenance;
        plpresident.Text = p.lastdepot.president;
        plrapporteur.Text = p.lastdepot.rapporteur;
        plnote.Text = p.lastdepot.note;
        plmention.Text = p.lastdepot.mention;
    }

    /// <summary>
    /// Exactly one content panel is visible. For example, wShow.Tech shows Tab2Content and paints
    /// Tab2Button blue with white text, while the other two buttons turn grey with black text.
    /// </summary>
    void ShowTab(wShow tab)
    {
        Tab1Content.IsVisible = tab == wShow.Init;
        Tab2Content.IsVisible = tab == wShow.Tech;
        Tab3Content.IsVisible = tab == wShow.PFE;
        foreach (var (button, shown) in new[] { (Tab1Button, wShow.Init), (Tab2Button, wShow.Tech), (Tab3Button, wShow.PFE) })
        {
            button.BackgroundColor = Color.FromArgb(tab == shown ? "#2196F3" : "#E0E0E0");
            button.TextColor = tab == shown ? Colors.White : Colors.Black;
        }
    }

    void Tab1Button_Clicked(object sender, EventArgs e) => ShowTab(wShow.Init);

    void Tab2Button_Clicked(object sender, EventArgs e) => ShowTab(wShow.Tech);

    void Tab3Button_Clicked(object sender, EventArgs e) => ShowTab(wShow.PFE);
}
