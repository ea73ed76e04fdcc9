/*
 * Platform-neutral contract for launching apps, installing APK files with an optional completion
 * callback, and requesting install permission.
 */
namespace elretec.Interfaces;

    public interface IAPKInstaller
    {
        Task<bool> LaunchApp(string packageName);
        void InstallApk(string apkFilePath);
        void InstallApk(string apkFilePath, Action onInstallComplete);
        bool RequestPermissions();
        void Cleanup();
    }
