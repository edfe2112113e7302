/*
 * Code-behind for a list cell whose layout is defined in XAML and loaded by InitializeComponent.
 */
using Microsoft.Maui.Controls;

namespace SOLDETRO.Views.Cells
{
    public partial class IncomingViewCell : ViewCell
    {
        public IncomingViewCell()
        {
            InitializeComponent();
        }
    }
}
