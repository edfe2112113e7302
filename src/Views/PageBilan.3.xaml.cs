using CommunityToolkit.Mvvm.Messaging;
using SOLDETRO.LocalDataBase;
using SOLDETRO.Messages;
using SOLDETRO.Utils;
using SOLDETRO.ViewModels;
using SOLDETRO.Views.Generic;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Views;

using Font = Microsoft.Maui.Font;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using SOLDETRO.Services.Api;
using Newtonsoft.Json;
using SkiaSharp;
using SOLDETRO.Domain;
using System.ComponentModel;
using DocumentFormat.OpenXml.EMMA;

[DesignTimeVisible(false)]
public partial class PageBilan : ContentPage
{
    private sealed partial class fu
    {
    }
}
