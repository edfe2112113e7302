/*
 * Shows the grades of the current teacher's exams in a grid. On appearing, the page loads the
 * config and the academic year only if they are not loaded yet, fetches the teacher's exams, and
 * fills the module picker with one entry per distinct module id. Picking a module fills the exam
 * picker with that module's exams, and picking an exam builds one header row plus one row per
 * student note. The pickers are read by index, so Mod_Ids must stay in PickMat item order and
 * Mod_Eprvs in PickEprv item order.
 */
using SOLDETRO.ViewModels;
namespace SOLDETRO.Views;

public partial class PageNotes: ContentPage
{
    /// <summary>
    /// Mod_Ids mirrors the PickMat items one to one, and Mod_Eprvs mirrors the PickEprv items for
    /// the module currently selected.
    /// </summary>
    private ItemDetailViewModel viewModel; List<ModuleExam> sMods = new List<ModuleExam>(); List<string> Mod_Ids = new();
    List<ModuleExam> Mod_Eprvs = new();  List<Note> sNotes = new();
    /// <summary>
    /// h1 is the header row height, h2 the student row height, and sz2 the font size used by every
    /// grid label.
    /// </summary>
    double h1= 33; double h2= 25; double sz = 11; double sz2= 12;
    public PageNotes()
    {
        InitializeComponent();

        
        
    }

    /// <summary>
    /// SelectedIndex is -1 when the picker's items are cleared, as ShowEpreuves does, so the guard
    /// skips that case.
    /// </summary>
    private void OnMatPickerSelectedIndexChanged(Object sender, EventArgs e)
    {
        if (this.PickMat.SelectedIndex != -1)
        {
            // Clears the grid so notes of the previous module's exam are not left on screen.
            GReg.Children.Clear();
            String m_id = Mod_Ids[this.PickMat.SelectedIndex];
            // Mod_Eprvs is sorted by type before the picker is filled, so PickEprv item k is
            // Mod_Eprvs[k].
            Mod_Eprvs = Tools.ProfExams.FindAll(x => x.module_id == m_id).OrderBy(x => x.type).ToList();
            this.PickEprv.Items.Clear();
            foreach(var prv in Mod_Eprvs)this.PickEprv.Items.Add(prv.type.ToString());


        }
    }
   
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // ShowEpreuves is async void and not awaited, so the title lookup below runs while the
        // exams are still loading.
        ShowEpreuves();

        // Trouver la page correspondante
        var pageItem = await Tools.GetPageByTargetAsync(GetType());

        if (pageItem != null)
        {
            Tools.Analytics.LogScreenView(pageItem.Title_ga4, pageItem.PageId.ToString());
            Title = pageItem.Title;
    }
        else
        {
            Title = "Notes des examens";
        }
    }
    /// <summary>
    /// The pickers are rebuilt every time the page appears, which discards any previous selection.
    /// </summary>
    private async void ShowEpreuves()
    {
        if (!Tools.isConfigLoaded)
        {
            Tools.Configs = Tools.LoadConfigs(Tools.Institut);
        }
        if (!Tools.isAnneeUnivLoaded)
        {
            Tools.AU = Tools.LoadAnneesUniv(Tools.Configs.annee_univ);
        }
        Tools.ProfExams = await Tools.GetProfExamsof(Tools.CurrentUser.Profile_Ens.PiD);
        // Distinct keeps first-seen order, and this order sets the PickMat indices used in
        // OnMatPickerSelectedIndexChanged.
        Mod_Ids = Tools.ProfExams.Select(x => x.module_id).Distinct().ToList();
        this.PickMat.Items.Clear();
        foreach (String id in Mod_Ids)
        {
            // sMods is never empty here because each id came from ProfExams. Its first exam
            // supplies the label, for example module "Algebre", groupes "G1", semestre 3 gives
            // "Algebre (G1) S3".
            sMods= Tools.ProfExams.FindAll(x => x.module_id == id);
            this.PickMat.Items.Add(sMods[0].module + " ("+ sMods[0].groupes + ") S" + sMods[0].semestre);
            
        }
    }

    private async void OnEprvPickerSelectedIndexChanged(Object sender, EventArgs e)
    {
        if (this.PickEprv.SelectedIndex != -1)
        {
            Tools.EnableActivityIndicator(this.activity, true);
            // The indicator is shown before the one-second wait. The selection is then checked
            // again because the items may have been cleared during the wait.
            await Task.Delay(1000);
            if (this.PickEprv.SelectedIndex == -1) { Tools.EnableActivityIndicator(this.activity, false); return; }
            ModuleExam me = Mod_Eprvs[this.PickEprv.SelectedIndex];
            // Notes are fetched for the exam's epreuve_id and its groupesids. When the list is
            // empty, only the grid clear below runs and the grid stays blank.
            sNotes = Tools.NotesOfEpreuve(me.epreuve_id, me.groupesids);
            GReg.Children.Clear();
            if (sNotes.Count > 0)
            {
                // Row 0 holds six header labels, one for each of columns 0 to 5.
                var N = new Label {Text="N", HeightRequest= h1, BackgroundColor=Color.FromArgb("#FF414141"), TextColor= Colors.White, 
                    FontSize= sz2, HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                GReg.Add(N, 0, 0);
                var n = new Label {Text="N° Inscri.", HeightRequest= h1, BackgroundColor=Color.FromArgb("#FF414141"), TextColor= Colors.White, 
                    FontSize= sz2, HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                GReg.Add(n, 1, 0);
                var e1 = new Label {Text="Etudiant", HeightRequest= h1, BackgroundColor=Color.FromArgb("#FF414141"), TextColor= Colors.White, 
                    FontSize= sz2, HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                GReg.Add(e1, 2, 0);
                var s = new Label {Text="Statut", HeightRequest= h1, BackgroundColor=Color.FromArgb("#FF414141"), TextColor= Colors.White, 
                    FontSize= sz2, HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                GReg.Add(s, 3, 0);
                var d = new Label {Text="Dispense", HeightRequest= h1, BackgroundColor=Color.FromArgb("#FF414141"), TextColor= Colors.White, 
                    FontSize= sz2, HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                GReg.Add(d, 4, 0);
                var k = new Label {Text="Note", HeightRequest= h1, BackgroundColor=Color.FromArgb("#FF414141"), TextColor= Colors.White, 
                    FontSize= sz2, HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                GReg.Add(k, 5, 0);
              
                
                // Student rows start at 1 because row 0 holds the header. The index i is both the
                // grid row and the displayed counter, and it sets the row colour: even rows use
                // clr2 and odd rows use clr1.
                for (int i = 1; i <= sNotes.Count; i++) {
                    Color col = (i % 2 == 0) ? Tools.clr2 : Tools.clr1;
                    Note no= sNotes[i-1]; var res= Tools.CNote(no);
                    // CNote's tuple supplies the grade text (Item1, column 5) and the dispense
                    // text (Item2, column 4). A non-zero Item3 turns the whole row's text red.
                    Color col2= (res.Item3==0)?Colors.Black:Colors.Red;
                    var il = new Label {Text=i.ToString(), HeightRequest= h2, BackgroundColor= col,TextColor= col2, 
                        FontSize= sz2, HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                    GReg.Add(il, 0, i);
                    var cne = new Label {Text=no.NCE, HeightRequest= h2, BackgroundColor= col,TextColor= col2, 
                        FontSize= sz2, HorizontalTextAlignment=TextAlignment.Start, VerticalTextAlignment=TextAlignment.Center};
                    GReg.Add(cne, 1, i);
                    var nom = new Label {Text=no.Nom_ETu, HeightRequest= h2, BackgroundColor= col, TextColor= col2,
                        FontSize= sz2, HorizontalTextAlignment=TextAlignment.Start, VerticalTextAlignment=TextAlignment.Center};
                    GReg.Add(nom, 2, i);

                    var satut = new Label{Text=no.Satut.Nom_M, HeightRequest=h2, BackgroundColor= col, TextColor= col2,
                        FontSize= sz2,HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                    GReg.Add(satut, 3, i);
                    var dis = new Label{Text=res.Item2, HeightRequest=h2, BackgroundColor= col, TextColor= col2,
                        FontSize= sz2,HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                    GReg.Add(dis, 4, i);
                    
                    var ns = new Label{Text=res.Item1, HeightRequest=h2, BackgroundColor= col, TextColor= col2,
                        FontSize= sz2,HorizontalTextAlignment=TextAlignment.Center, VerticalTextAlignment=TextAlignment.Center};
                    GReg.Add(ns, 5, i);
                
                }
            }
            // The indicator is turned off whether or not any notes were found.
            Tools.EnableActivityIndicator(this.activity, false);
        }
    }

    private void save_clicked (System.Object sender, System.EventArgs e)
    { 
    }
}
