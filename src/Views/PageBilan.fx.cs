/*
 * Gives PageBilan's nested class fx an empty parameterless constructor.
 */
namespace SOLDETRO.Views;

using SOLDETRO.Models;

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
