// Stand-in for .NET MAUI's hosting, application model, device and storage APIs on Android, with only what the app calls.
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application
    {
        /// <summary>
        /// The handle and ownership are ignored here; on Android they tie the object to its Java
        /// peer.
        /// </summary>
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
        {
        }

        public static MauiApplication Current { get; private set; }
        public IServiceProvider Services { get; private set; }
        public Controls.Application Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<Controls.Application>();
            base.OnCreate();
        }
    }
}

namespace Microsoft.Maui.Hosting
{
    public class MauiApp(IServiceProvider services)
    {
        public IServiceProvider Services { get; } = services;

        public static MauiAppBuilder CreateBuilder() => new();
    }

    public class MauiAppBuilder
    {
        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiApp Build() => new(Services.BuildServiceProvider());
    }

    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string alias);
    }

    public static class FontsMauiAppBuilderExtensions
    {
        // The device draws plain text: fonts are not loaded.
        public static MauiAppBuilder ConfigureFonts(this MauiAppBuilder builder, Action<IFontCollection> configureDelegate) => builder;
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : Application
        {
            builder.Services.AddSingleton<Application, TApp>();
            return builder;
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public enum AppTheme
    {
        Unspecified,
        Light,
        Dark
    }

    public static class Platform
    {
        public static Android.Content.Context AppContext => Android.App.Application.Context;
    }

    public class AppInfo
    {
        public static AppInfo Current { get; } = new();

        public string VersionString => Platform.AppContext.ManifestValue(Platform.AppContext.Manifest, "versionName");
    }
}

namespace Microsoft.Maui.Devices
{
    public class DeviceDisplay
    {
        public static DeviceDisplay Current { get; } = new();

        /// <summary>
        /// Only stores the value and nothing keeps the screen awake, whereas MAUI sets the window's
        /// keep-screen-on flag.
        /// </summary>
        public bool KeepScreenOn { get; set; }
    }
}

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string AppDataDirectory => ApplicationModel.Platform.AppContext.FilesDir.AbsolutePath;
    }
}

namespace Microsoft.Maui.Networking
{
    // The app imports this namespace (APKInstaller.cs) and calls nothing in it.
    internal static class Connectivity
    {
    }
}
