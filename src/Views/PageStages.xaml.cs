using Microsoft.Maui.Controls;

namespace SOLDETRO.Views;

public partial class PageStages : ContentPage
{
}
