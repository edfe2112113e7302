using CommunityToolkit.Mvvm.Messaging;
using SOLDETRO.ViewModels;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Views;

using Font = Microsoft.Maui.Font;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SkiaSharp;
using System.ComponentModel;
using DocumentFormat.OpenXml.EMMA;

[DesignTimeVisible(false)]
public partial class PageBilan : ContentPage
{
    private sealed partial class fu
    {
    }
}
