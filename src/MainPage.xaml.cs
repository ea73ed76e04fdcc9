/*
 * Lists apps fetched through AppHelper, lets the user pick one, and downloads and installs a
 * chosen version's APK from S3 through the injected installer. The constructor wires the commands,
 * then GetSettings loads localization records, sets the language strings, fetches apps and
 * preselects "Time Study App". The tap handlers share the bound properties, with IsWorking showing
 * busy state and _isUpdating letting only one download run at a time. The page is its own
 * BindingContext, so each setter raises OnPropertyChanged to refresh the view.
 */
using elretec.Helpers;
using elretec.Interfaces;

namespace elretec;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// The default "Espanol" drives the localization lookups and the Spanish/English title choice.
    /// </summary>
    private string selectedLanguage = "Espanol";
    public string SelectedLanguage
    {
        get => selectedLanguage;
        set
        {
            selectedLanguage = value;
            OnPropertyChanged(nameof(SelectedLanguage));
        }
    }

    private IAPKInstaller _installer;
    private string appsLabel;
    private string screenTitle;
    private bool isWorking;
    private string downloading;
    /// <summary>
    /// Set and cleared only inside DownloadAPKFromAWS.
    /// </summary>
    private bool _isUpdating = false;

    private List<Models.App> apps;
    private List<Models.App.AppVersion> appSettings;
    private Models.App selectedApp;
    private Models.App selectedVersion;

    private static SettingsHelper SettingsHelper = new SettingsHelper();
    private static LocalizationHelper LocalizationHelper = new LocalizationHelper();
    private static AWSHelper AWSHelper = new AWSHelper();
    private static AppHelper AppHelper = new AppHelper();

    public Command UpdateCommand { get; set; }
    public Command LanguageCommand { get; set; } // Command for language change
    public Command AppButtonCommand { get; set; } // Command for button clicks
    public Command VersionButtonCommand { get; set; } // Command for button clicks
    public Command RefreshCommand { get; set; }

    public string AppsLabel
    {
        get => appsLabel;
        set
        {
            appsLabel = value;
            OnPropertyChanged(nameof(AppsLabel));
        }
    }

    public string ScreenTitle
    {
        get => screenTitle;
        set
        {
            screenTitle = value;
            OnPropertyChanged(nameof(ScreenTitle));
        }
    }

    public bool IsWorking
    {
        get => isWorking;
        set
        {
            isWorking = value;
            OnPropertyChanged(nameof(IsWorking));
        }
    }
    public string Downloading
    {
        get => downloading;
        set
        {
            downloading = value;
            OnPropertyChanged(nameof(Downloading));
        }
    }
    public List<Models.App> Apps
    {
        get => apps;
        set
        {
            apps = value;
            OnPropertyChanged(nameof(Apps));
        }
    }

    public List<Models.App.AppVersion> AppSettings
    {
        get => appSettings;
        set
        {
            appSettings = value;
            OnPropertyChanged(nameof(AppSettings));
        }
    }

    public Models.App SelectedApp
    {
        get => selectedApp;
        set
        {
            selectedApp = value;
            OnPropertyChanged(nameof(SelectedApp));
        }
    }
    
    public Models.App SelectedVersion
    {
        get => selectedVersion;
        set
        {
            selectedVersion = value;
            OnPropertyChanged(nameof(SelectedVersion));
        }
    }

    public string AppVersion { get; set; }

    public MainPage(IAPKInstaller apkInstaller)
    {
        // Set the LanguageCommand to handle language selection
        LanguageCommand = new Command(LanguageTapped);

        // Set the initial command
        AppButtonCommand = new Command(AppButtonTapped);
        
        VersionButtonCommand = new Command(VersionButtonTapped);
        
        RefreshCommand = new Command(RefreshTapped);

        AppVersion = "Version: " + AppInfo.Current.VersionString;
        
        InitializeComponent();
        
        DeviceDisplay.Current.KeepScreenOn = true;
        _installer = apkInstaller;

        // GetSettings is async void and not awaited, so the constructor goes on and sets
        // BindingContext before any data arrives; later property changes update the view.
        GetSettings();
        
        BindingContext = this;
    }

    private async void GetSettings()
    { 
        // Records are loaded first so the label lookups in SetLanguageStrings run after them.
        App.LocalizationRecords = await LocalizationHelper.GetLocalizations();
        
        await SetLanguageStrings();
        
        var apps = await AppHelper.GetApps();
        // A null list leaves Apps and the selection as they were.
        if (apps is null)
            return;
        // Grouping by appName keeps the first entry per name: entries A, A, B yield two items, the
        // first A and B.
        Apps = apps
            .GroupBy(a => a.appName).Select(g => g.First()).ToList();
        
        // AppButtonTapped fetches the app list again and selects by name.
        AppButtonTapped("Time Study App");
    }

    private async Task SetLanguageStrings()
    {
        await SettingsHelper.GetAppSetting("AppVersion");
        
        Downloading = LocalizationHelper.LocalizationText("UpdatingLabel", SelectedLanguage);
        AppsLabel = LocalizationHelper.LocalizationText("ApplicationUpdateLabel", SelectedLanguage);
        // Any value other than "Espanol" gets the English title.
        ScreenTitle = SelectedLanguage == "Espanol" ?  "Versiones" : "Versions";
    }

    private async void VersionButtonTapped(object parms)
    {
        // The "as" cast turns a parameter of any other type into null, so the tap is ignored.
        var version = parms as Models.App.AppVersion;
        
        if (version is not null)
        {
            // The download starts only when RequestPermissions returns true.
            if (_installer.RequestPermissions())
            {
                await DownloadAPKFromAWS(version);
            }
        }
    }
    
    private async Task DownloadAPKFromAWS(Models.App.AppVersion version)
    {
        // Prevent multiple simultaneous updates.
        if (_isUpdating)
            return;

        // No await lies between the check and this assignment, so a second tap arriving while a
        // download runs sees the flag and returns.
        _isUpdating = true;
        IsWorking = true;
        
        try
        {
            // Save the APK to the app's data directory.
            string rootFolder = FileSystem.AppDataDirectory; 
            Directory.CreateDirectory(rootFolder);
            // The file is named after appPackage; File.Create replaces an existing file of that
            // name.
            string localFilePath = Path.Combine(rootFolder, version.appPackage);

            Console.WriteLine($"Saving APK to: {localFilePath}");

            // Get the object from S3.
            var response = await AWSHelper.GetS3Object(GetRegion(version.awsRegion), version.awsAccessKey, version.awsSecretKey, version.appBucket, version.appPackage);

            // Both streams are disposed when this block ends, so the file is fully written and
            // closed before InstallApk runs.
            await using (var responseStream = response.ResponseStream)
            await using (var fileStream = File.Create(localFilePath))
            {
                await responseStream.CopyToAsync(fileStream);
            }
        
            // Install the APK.
            _installer.InstallApk(localFilePath);
        }
        catch (Exception ex)
        {
            // Failures in path setup, download, copy or install are shown in an alert and not
            // rethrown.
            await DisplayAlert("Error - DownloadAPKFromAWS", ex.Message, "Ok");
        }
        finally
        {
            // Runs on success and failure alike, so later taps can start a new download.
            IsWorking = false;
            _isUpdating = false;
        }
    }

    
    private async void LanguageTapped(object parms)
    {
        // The direct cast expects a string command parameter.
        SelectedLanguage = (string)parms;
        await SetLanguageStrings();
    }
    
    private async void AppButtonTapped(object parms)
    {
        var appName = (string)parms;
        
        // The list is fetched again on every tap rather than reusing Apps.
        var apps = await AppHelper.GetApps();
        if (apps is null)
            return;
        Apps = apps
            .GroupBy(a => a.appName).Select(g => g.First()).ToList();
        
        // No match sets SelectedApp to null, which makes RefreshTapped return early.
        SelectedApp = Apps.FirstOrDefault(a => a.appName == appName);

        ScreenTitle = SelectedLanguage == "Espanol" ?  "Versiones" : "Versions";
    }

    private async void RefreshTapped(object parms)
    {
        // Nothing is refreshed until an app is selected.
        if (SelectedApp is null)
            return;

        IsWorking = true;
        
        try
        {
            var apps = await AppHelper.GetApps();
            // Returning here still runs the finally block, which clears IsWorking.
            if (apps is null)
                return;
            Apps = apps.GroupBy(a => a.appName)
                .Select(g => g.First()).ToList();

            // SelectedApp.appName is read from the old selection before the assignment; if that
            // app is gone, SelectedApp becomes null.
            SelectedApp = Apps.FirstOrDefault(a => a.appName == SelectedApp.appName);
        }
        finally
        {
            IsWorking = false;
        }
    }
    
    private Amazon.RegionEndpoint GetRegion(string region)
    {
        // Only "USEast2" and "USEast1" are mapped; any other string, null included, falls through
        // to return null.
        switch (region)
        {
            case "USEast2":
                return Amazon.RegionEndpoint.USEast2;
            case "USEast1":
                return Amazon.RegionEndpoint.USEast1;
        }
        
        return null;
    }
}
