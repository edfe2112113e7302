using SOLDETRO.Models;
using SOLDETRO.Services;
using Microsoft.Extensions.DependencyInjection;

namespace SOLDETRO.Views;

public partial class PageBilan : ContentPage
{
}
