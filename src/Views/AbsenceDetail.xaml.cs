/*
 * Shows one absence record and lets the user book, view or delete its make-up session. OnAppearing
 * takes the selected absence from NavigationDataService, and showAbs fills the labels and switches
 * between three panels: NoRatt, pRatt and progRatt. Booking runs as a chain: ProgBtn fills the
 * week picker, a chosen week loads free sessions, a chosen session supplies its free rooms, and
 * SaveBtn records the make-up. Save and delete change the absence object and its entry in
 * Tools.lEnsAbs. Leaving the page sends that list with the "RefreshListView" token.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using SOLDETRO.Models;
using SOLDETRO.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using Microsoft.Maui.Controls.Xaml;

namespace SOLDETRO.Views
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class AbsenceDetail : ContentPage
    {
        /// <summary>
        /// Absence on display, set by showAbs and changed in place by save and delete.
        /// </summary>
        AbSEnsItem abs;
        public static string User = "me";
        Color MeClr = Colors.LightGray;
        Color GestClr = Colors.LightBlue;
        List<Conversation> CMessages = new List<Conversation>();

        freecell SelC = new freecell();
        Salle selSalle = new Salle();
        /// <summary>
        /// Stays 1 unless showAbs finds that the first semester-2 Monday of the absence's calendar
        /// has been reached.
        /// </summary>
        int CurrentSem = 1;

        public AbsenceDetail()
        {
            InitializeComponent();
            // Shell back navigation goes through OnBackClicked, so the refresh message is sent
            // whichever way the user leaves.
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior { Command = new Command(() => OnBackClicked(this, EventArgs.Empty)) });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AbSEnsItem AbS = NavigationDataService.SelectedAbs;
            // With no selected absence the page keeps whatever it showed before.
            if (AbS != null)
            {
                showAbs(AbS);
            }

        }
        void showAbs(AbSEnsItem a)
        {
            this.Title = "Absence";
           
            abs = a;

                // Takes the earliest semester-2 Monday of the same calendar. If that Monday is
                // today or earlier, the current semester becomes 2. With no such Monday it stays
                // 1.
                Lundi rentree = Tools.AU.AllLundis.FindAll(x=> (x.Semestre==2 && x.Calendrier_id==abs.Calendrier_id)).OrderBy(x => x.Date_Lundi).FirstOrDefault();

                if (rentree != null && DateTime.Today >= rentree.Date_Lundi)
                {
                    CurrentSem = 2;
                }


            ldate.Text = "Le "+a.date+ " séance "+ a.seance;
            lmodule.Text = a.matiere +" "+ a.groupes;
            // An empty motif is shown as an unjustified absence.
            lmotif.Text = (a.motif == "" ) ? " absence non justifiée":" "+a.motif;
            // An empty rid means no make-up session is booked.
            if (a.rid=="")
            {
                NoRatt.IsVisible = true;
                pRatt.IsVisible = false ;
                progRatt.IsVisible = false;
            }
            else
            {
                lrdate.Text = a.rdate.ToString("Le dd/MM/yyyy");
                lrseance.Text = a.rSeance.ToString();
                lrsalle.Text = a.rSalle.abrev;
                NoRatt.IsVisible = false;
                pRatt.IsVisible = true;
                progRatt.IsVisible = false;
            } 
            // Absences outside the current semester are read-only. Both buttons are hidden, and
            // the early return skips the rule below.
            if (abs.sem!=CurrentSem)
            {
                ProgBtn.IsVisible = false;
                DelBtn.IsVisible = false;
                return;
            }
            if (a.rid!="")
            {
                //si le rattrapage est à moins d'une semaine, impossible de modifier
                if (DateTime.Today.AddDays(5)>= a.rdate)
                   {
                    DelBtn.IsVisible = false;
                }
                else
                {
                    DelBtn.IsVisible = true;
                }
            }
            // Booking stays offered for current-semester absences even when a make-up already
            // exists.
            ProgBtn.IsVisible = true;
        }

        void OnBackClicked(object sender, EventArgs e)
        {
            // Sends the whole shared list, which already holds any save or delete made on this
            // page.
            WeakReferenceMessenger.Default.Send(new ValueChangedMessage<List<AbSEnsItem>>(Tools.lEnsAbs), "RefreshListView");
            Shell.Current.GoToAsync("..");
        }

        private void ProgBtn_Clicked(object sender, EventArgs e)
        {
            NoRatt.IsVisible =false;
            pRatt.IsVisible = false;
            progRatt.IsVisible = true;
            DateTime today = DateTime.Today;
            // Keeps Mondays after today in the absence's semester and calendar. It copies them
            // with Titre set to Short, sorts them by date, and keeps the first entry for each
            // date, so duplicate Mondays appear once.
            List<Lundi> lundis = Tools.AU.AllLundis.FindAll(x => ((x.Date_Lundi > today)  && (x.Semestre == abs.sem) && (x.Calendrier_id==abs.Calendrier_id))).Select(x => new Lundi { Date_Lundi = x.Date_Lundi, Short=x.Short, Semestre=x.Semestre, Titre=x.Short }).OrderBy(x => x.Date_Lundi).ToList().GroupBy(i => i.Date_Lundi).Select(i => i.FirstOrDefault()).ToList();
            PickWeek.ItemsSource = lundis;
        }

        private async void DelBtn_Clicked(object sender, EventArgs e)
        {
            //on supprime le rattrapage
            if (abs.rid!="")
            {
                Tools.EnableActivityIndicator(activity, true);
                await Task.Delay(1000);
                // On failure nothing is changed and no message is shown. Only the indicator is
                // switched off.
                if (Tools.delRattrapage(abs.rid))
                {
                    abs.rattrapage = "Non";
                    abs.rdate = Tools.DateNulle;
                    // Clearing rid is what later makes showAbs and the panels treat the absence as
                    // having no make-up.
                    abs.rid = "";
                    abs.rSalle = new Salle();
                    //mise a jour de nensabs
                    int index = Tools.lEnsAbs.FindIndex(x => x.id == abs.id);
                    // The entry with the same id is replaced by this object. If no entry has that
                    // id, the shared list is left unchanged.
                    if (index >= 0)
                    {
                        Tools.lEnsAbs[index] = abs;
                             
                    }
                    
                    lrdate.Text = "";
                    lrseance.Text ="";
                    lrsalle.Text = "";
                    NoRatt.IsVisible = true;
                    pRatt.IsVisible = false;
                    progRatt.IsVisible = false;
                }
                    Tools.EnableActivityIndicator(activity, false);
            }
        }

        private async void SaveBtn_Clicked(object sender, EventArgs e)
        {
            int idxSeance = PickSeance.SelectedIndex;
            int idxSalle = PickSalle.SelectedIndex;
            // Without both a session and a room, nothing is saved and only the indicator is
            // switched off below.
            if ((idxSeance!=-1) && (idxSalle!=-1))
            {
                Tools.EnableActivityIndicator(activity, true);
                await Task.Delay(1000);
                freecell sl= (freecell)PickSeance.SelectedItem;
                Salle ss= (Salle)PickSalle.SelectedItem;
                // The new make-up id is the largest id in sg_seances plus one. For example, a
                // largest id of 41 gives 42, which becomes rid on success.
                int maxid = Tools.GetMaxId("sg_seances", "id")+1;
                if (Tools.addRattrapage(maxid,abs,sl,ss.id))
                {
                    abs.rid = maxid.ToString();
                    abs.rattrapage = "Oui";
                    abs.rdate = sl.ladate;
                    abs.rSeance = sl.seance;
                    abs.rSalle = ss;
                    //mise a jour de nensabs
                    int index = Tools.lEnsAbs.FindIndex(x => x.id == abs.id);
                    if (index >= 0)
                    {
                        Tools.lEnsAbs[index] = abs;
                    }
                        lrdate.Text = abs.rdate.ToString("Le dd/MM/yyyy");
                    lrseance.Text = abs.rSeance.ToString();
                    lrsalle.Text = abs.rSalle.abrev;
                }
                else
                {
                    await DisplayAlert("Erreur!", "Le rattrapage n'a pas pu être enregistré. Veuillez réessayer ultérieurement", "OK");
                }
                // Panels follow rid after success or failure. A failed save on an absence that
                // already had a make-up still shows pRatt.
                NoRatt.IsVisible = abs.rid == "";
                pRatt.IsVisible = abs.rid != "";
                progRatt.IsVisible = false;
            }
            Tools.EnableActivityIndicator(activity, false);
        }

        private async void PickWeek_SelectedIndexChanged(object sender, EventArgs e)
        {
            //on charge les séances possibles
            if (PickWeek.SelectedIndex != -1)
            {
                Tools.EnableActivityIndicator(activity, true);
                await Task.Delay(1000);
                Lundi lSelected = (Lundi)PickWeek.SelectedItem;
                // Free sessions are requested for this absence, the chosen week's Monday, the
                // current user's profile PiD and the absence's group ids.
                List<freecell> lfc = await Tools.GetFreeSeances(abs.id, lSelected.Date_Lundi, Tools.CurrentUser.Profile_Ens.PiD, abs.grps_ids);
                PickSeance.ItemsSource = lfc;
                if (lfc.Count == 0)
                {
                    await DisplayAlert("Aucune séance disponible", "Il n'y a pas de séances libres pour cette semaine. Veuillez en choisir une autre.", "OK");
                }
                else
                {
                    // Clears any session selection. PickSalle keeps the rooms of the previous
                    // session until a new session is chosen.
                    PickSeance.SelectedIndex = -1;
                }
                Tools.EnableActivityIndicator(activity, false);
            }
        }

        private async void PickSeance_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PickSeance.SelectedIndex != -1)
            {
                Tools.EnableActivityIndicator(activity, true);
                await Task.Delay(1000);
                SelC = (freecell)PickSeance.SelectedItem;
                // Room choices come from the chosen free cell itself, without a further query.
                PickSalle.ItemsSource = SelC.salleslibres;
                Tools.EnableActivityIndicator(activity, false);
            }
        }

        private void PickSalle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PickSalle.SelectedIndex != -1)
            {
                // Kept in a field only. SaveBtn_Clicked reads PickSalle.SelectedItem directly.
                selSalle = (Salle)PickSalle.SelectedItem;
            }
        }
    }
}
