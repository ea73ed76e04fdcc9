/*
 * Starts the app in dark theme and exposes a configurable API host and shared localization
 * records.
 */
using elretec.Models;

namespace elretec;

public partial class App : Application
{
    public static string Host
    {
        get
        {
            // Read on each access; falls back only when the variable is unset.
            return Environment.GetEnvironmentVariable("ELRETEC_API_HOST") ?? "api.example";
        }
    }

    /// <summary>
    /// Null until assigned elsewhere.
    /// </summary>
    public static List<LocalizationRecordLanguage> LocalizationRecords { get; set; }

    public App()
    {
        InitializeComponent();
        Application.Current.UserAppTheme = AppTheme.Dark;
        MainPage = new AppShell();
    }
}
