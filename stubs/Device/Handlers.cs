/*
 * Handlers of the window and of its page: they give MAUI the MauiContext it needs (alerts look
 * their services up there) and have no platform view behind them. The service provider answers
 * the alert, action sheet and prompt keys with the device's own dialogs.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace SOLDETRO.Device;

class WindowHandler : ElementHandler<IWindow, object>
{
    public WindowHandler() : base(new PropertyMapper<IWindow, WindowHandler>()) { }
    protected override object CreatePlatformElement() => new object();
}

class PageHandler : ViewHandler<IView, object>
{
    // A navigation page's new stack is shown at once: its request is finished as it is made.
    public PageHandler() : base(new PropertyMapper<IView, PageHandler>(), new CommandMapper<IView, PageHandler>
    {
        ["RequestNavigation"] = (handler, view, request) => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request).NavigationStack)
    }) { }
    protected override object CreatePlatformView() => new object();
}

class DeviceServices : IServiceProvider, IKeyedServiceProvider
{
    readonly IServiceProvider app;
    readonly Dictionary<string, object> keyed;

    public DeviceServices(IServiceProvider app, DeviceHost host)
    {
        this.app = app;
        keyed = new Dictionary<string, object>
        {
            ["Microsoft.Maui.Controls.DisplayAlert"] = new Func<Page, AlertArguments, Task<bool>>(host.ShowAlert),
            ["Microsoft.Maui.Controls.DisplayActionSheet"] = new Func<Page, ActionSheetArguments, Task<string>>(host.ShowActionSheet),
            ["Microsoft.Maui.Controls.DisplayPrompt"] = new Func<Page, PromptArguments, Task<string>>(host.ShowPrompt),
        };
    }

    public object GetService(Type serviceType) => app.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) =>
        serviceKey is string key && keyed.TryGetValue(key, out var service) && serviceType.IsInstanceOfType(service)
            ? service
            : (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for {serviceKey}");
}

/// <summary>Named font sizes (Small, Large...) in the phone's points.</summary>
class FontSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Header => 14,
        NamedSize.Caption => 12,
        _ => 14
    };
}
