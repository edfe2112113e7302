/*
 * Declares PageBilan's private nested PageState class, which holds no members and has only a
 * parameterless constructor with an empty body.
 */
using System.Net.Http.Headers;
using System.ComponentModel;
using Colors = Microsoft.Maui.Graphics.Colors;
using System.Drawing;
using SOLDETRO.Helpers;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Storage;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Views;

public partial class PageBilan : ContentPage
{
    private sealed class PageState
    {
        public PageState()
        {
        }
    }
}
