/*
 * Android installer that launches apps by package name, hands an APK to the system installer and
 * reports when that package arrives. InstallApk reads the package name from the APK, registers a
 * PackageInstallReceiver for package broadcasts, then starts the installer through a FileProvider
 * URI. The receiver runs the callback on a matching broadcast and unregisters itself, and Cleanup
 * unregisters whichever receiver is still referenced.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Content;
using elretec.Interfaces;
using Java.IO;
using Android.Net;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using System;
using Microsoft.Maui.ApplicationModel;
using System.Threading.Tasks;


namespace elretec.Platforms.Android.Classes
{

    public class APKInstaller : IAPKInstaller
    {
        private Action? _onInstallComplete;
        /// <summary>
        /// Receiver from the latest InstallApk call, kept so Cleanup can unregister it; null when
        /// none is held.
        /// </summary>
        private PackageInstallReceiver? _installReceiver;
        private string? _expectedPackageName;

        public Task<bool> LaunchApp(string packageName)
        {
            try
            {
                var context = Microsoft.Maui.ApplicationModel.Platform.AppContext;
                // Null when the package is not installed or has no launcher activity, which makes
                // the method return false.
                var intent = context.PackageManager?.GetLaunchIntentForPackage(packageName);
                if (intent != null)
                {
                    // NewTask is needed because the start comes from the application context, not
                    // from an activity.
                    intent.AddFlags(ActivityFlags.NewTask);
                    context.StartActivity(intent);
                    return Task.FromResult(true);
                }
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                return Task.FromResult(false);
            }
        }

        public void InstallApk(string apkFilePath)
        {
            InstallApk(apkFilePath, null);
        }

        public void InstallApk(string apkFilePath, Action? onInstallComplete = null)
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.AppContext;
            var file = new Java.IO.File(apkFilePath);

            // A missing file logs a message and returns before any receiver is registered or the
            // installer is started.
            if (!file.Exists())
            {
                System.Console.WriteLine("APK file not found.");
                return;
            }

            // If the archive can't be read the name is null, so no receiver is registered but the
            // installer still opens.
            var packageName = context.PackageManager?.GetPackageArchiveInfo(apkFilePath, PackageInfoFlags.Activities)?.PackageName;
            if (!string.IsNullOrEmpty(packageName))
            {
                // On completion, the app with the fixed package name is launched first and the
                // caller's callback runs after it.
                Action installComplete = () => {
                    LaunchApp("com.bravario.elretec"); // Your main app's package name
                    onInstallComplete?.Invoke();
                };

                _installReceiver = new PackageInstallReceiver(installComplete, packageName);
                var filter = new IntentFilter();
                filter.AddAction("android.intent.action.PACKAGE_ADDED");
                filter.AddAction("android.intent.action.PACKAGE_REPLACED");
                filter.AddAction("android.intent.action.PACKAGE_CHANGED");
                filter.AddAction("android.intent.action.PACKAGE_INSTALL");
                // Package broadcasts carry a package: data URI, so without this scheme the filter
                // would match none of them.
                filter.AddDataScheme("package");
                context.RegisterReceiver(_installReceiver, filter);
            }

            // The authority must match a FileProvider declared for this app, or GetUriForFile
            // throws.
            var apkUri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", file);

            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
            // Lets the installer read the content URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.NewTask);

            context.StartActivity(intent);
        }

        public bool RequestPermissions()
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.AppContext;
            // Returns true whatever the outcome, because the settings screen is only opened and
            // the user's choice is not awaited.
            if (context.PackageManager != null && !context.PackageManager.CanRequestPackageInstalls())
            {
                var intent = new Intent(global::Android.Provider.Settings.ActionManageUnknownAppSources)
                    .SetData(global::Android.Net.Uri.Parse("package:" + context.PackageName))
                    .AddFlags(ActivityFlags.NewTask);

                context.StartActivity(intent);
            }
            return true;
        }

        public class PackageInstallReceiver : BroadcastReceiver
        {
            private readonly Action? _onInstallComplete;
            private readonly string _expectedPackageName;

            public PackageInstallReceiver(Action? onInstallComplete, string expectedPackageName)
            {
                _onInstallComplete = onInstallComplete;
                _expectedPackageName = expectedPackageName;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var action = intent?.Action;
                // PACKAGE_INSTALL is in the filter but is ignored here.
                if (action == "android.intent.action.PACKAGE_ADDED" || 
                    action == "android.intent.action.PACKAGE_REPLACED" || 
                    action == "android.intent.action.PACKAGE_CHANGED")
                {
                    // For data package:com.example.app the scheme-specific part is
                    // com.example.app.
                    var packageName = intent?.Data?.SchemeSpecificPart;
                    if (packageName == _expectedPackageName)
                    {
                        _onInstallComplete?.Invoke();
                        try
                        {
                            // Unregistering after the first match keeps the callback to one run;
                            // any error here is ignored.
                            context?.UnregisterReceiver(this);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }

        public void Cleanup()
        {
            // Errors are ignored because the receiver may already have unregistered itself after a
            // match; clearing the field makes a second Cleanup do nothing.
            if (_installReceiver != null)
            {
                try
                {
                    Microsoft.Maui.ApplicationModel.Platform.AppContext.UnregisterReceiver(_installReceiver);
                }
                catch (Exception ex)
                {
                    // Ignore errors during cleanup
                }
                _installReceiver = null;
            }
        }
    }
}
