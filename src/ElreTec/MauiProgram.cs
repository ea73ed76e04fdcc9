/*
 * Builds the MAUI app, registering two fonts under their aliases and the installer and main page
 * as services.
 */
namespace elretec;

using elretec.Interfaces;
using elretec.Platforms.Android.Classes;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
			});

		// Transient, so each resolution gets a fresh APKInstaller whose receiver state is not
		// shared with others.
		builder.Services.AddTransient<IAPKInstaller, APKInstaller>();
		builder.Services.AddTransient<MainPage>();
		return builder.Build();
	}
}
