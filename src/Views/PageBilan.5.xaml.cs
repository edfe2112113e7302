namespace SOLDETRO.Views;

using SOLDETRO.Models;
using SOLDETRO.Utilities;

using Microsoft.Maui.Controls;
public partial class PageBilan : ContentPage
{
    private sealed partial class fx
    {
        public fx()
        {
        }
    }
}
