/*
 * Android launcher activity that hosts the MAUI app and adds nothing beyond the base OnCreate.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace elretec;

/// <summary>
/// The listed configuration changes, such as rotation, resizing and theme, are handled in place
/// instead of recreating the activity, and SingleTop reuses an instance already on top.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[IntentFilter(new[] { "android.intent.action.MAIN" }, Categories = new[] { "android.intent.category.LAUNCHER" })]
public class MainActivity : MauiAppCompatActivity
{
	protected override void OnCreate(Bundle? savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
	}
}
