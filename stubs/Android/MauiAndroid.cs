// Stand-in for MAUI's Android-only types (Microsoft.Maui.MauiApplication, MauiAppCompatActivity, the app's Resource ids).
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui
{
    /// <summary>
    /// The Android application that hosts a MAUI app: OnCreate builds the app through
    /// CreateMauiApp and keeps its services and its IApplication.
    /// </summary>
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
            Current = this;
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            MauiApp app = CreateMauiApp();
            Services = app.Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    /// <summary>The activity that shows the MAUI window; the host creates it and calls OnCreate.</summary>
    public class MauiAppCompatActivity : global::Android.App.Activity
    {
    }
}

/// <summary>The app's Android resource ids (generated from Platforms/Android/Resources in a real build).</summary>
public static class Resource
{
    public static class Drawable
    {
        public const int bellnew = 0x7f080001;
    }
}
