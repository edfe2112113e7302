using SOLDETRO;
using Microsoft.Maui.Controls;
using System.ComponentModel;
using System.Linq;

namespace SOLDETRO.Views
{
    [DesignTimeVisible(false)]
    public partial class PageProfileEtu : ContentPage
    {
        #region Init
        public PageProfileEtu()
        {
            InitializeComponent();
            // On Recupere les données
            cmbPays.ItemsSource = Mdl.Pays.ListPays().OrderBy(p => p.Nom).Select(p => p.Nom).ToList();
            cmbVille.ItemsSource = Ville.ListVille().OrderBy(p => p.Libelle).Select(p => p.Libelle).ToList();
            cmbSection.ItemsSource = Bac_Section.ListBacSection().OrderBy(p => p.Bac_Section_Libelle).Select(p => p.Bac_Section_Libelle).ToList();
        }
        #endregion
    }
}
