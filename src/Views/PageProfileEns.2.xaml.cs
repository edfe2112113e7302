using Microsoft.Maui.Controls;

namespace SOLDETRO.Views
{
    public partial class PageProfileEns : ContentPage
    {
    }
}
