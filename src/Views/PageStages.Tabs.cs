/*
 * Adds to the PageStages page a private enumeration, wShow, naming three display states.
 */
using Java.Sql;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Security.Cryptography;
using static Microsoft.Maui.ApplicationModel.Permissions;
namespace SOLDETRO.Views;

[DesignTimeVisible(false)]
public partial class PageStages : ContentPage
{
    /// <summary>
    /// Members start at 1, so default(wShow), which is 0, matches no named member.
    /// </summary>
    private enum wShow
    {
        Init = 1,
        Tech = 2,
        PFE = 3,
    }
}
