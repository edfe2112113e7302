/*
 * Builds the MAUI app and keeps its services for the pages that resolve them.
 */
using SOLDETRO.Platforms.Android;

namespace SOLDETRO;

public static class MauiProgram
{
    public static IServiceProvider Services { get; private set; }

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services.AddSingleton<INotificationManager, AndroidNotificationManager>();
        builder.Services.AddSingleton<IAudio, AudioService>();
        builder.Services.AddSingleton<IDeviceInfo, AppVersion>();
        builder.Services.AddSingleton<IDeviceCalendarService, CalendarService>();
        var app = builder.Build();
        Services = app.Services;
        return app;
    }
}
