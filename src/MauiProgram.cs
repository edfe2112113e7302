/*
 * Builds the MAUI app and keeps its services for the pages that resolve them.
 */
namespace SOLDETRO;

public static class MauiProgram
{
    public static IServiceProvider Services { get; private set; }

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services.AddSingleton<IDeviceCalendarService, Platforms.Android.CalendarService>();
        var app = builder.Build();
        Services = app.Services;
        return app;
    }
}
