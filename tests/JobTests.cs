/*
 * Runs the app end to end and checks what it shows or prints. Each test writes the apps, texts and
 * settings with Stand.Write, starts a Device that launches the app's main activity, taps shown
 * texts, and compares the drawn screen or the printed alerts and started intents. The helper tests
 * call AppHelper, LocalizationHelper and AWSHelper directly against the same data. All tests share
 * one data folder, so Stand turns off parallel test runs.
 */
using System.ComponentModel;
using Amazon;
using elretec.Helpers;
using elretec.Platforms.Android.Classes;
using Microsoft.Maui.Storage;
using Xunit;

namespace elretec.Tests;

public class JobTests
{
    /// <summary>
    /// Each entry is a name, whether it has an update, and its versions. Payroll App has no update
    /// and is never listed. The two Inventory App entries show as one name, and tapping it shows
    /// the first entry's 3.0.0.
    /// </summary>
    static readonly (string, bool, string[])[] Apps =
    [
        ("Time Study App", true, ["1.9.0", "2.1.0", "1.10.2", "2.0.0", "1.2.0", "2.0.1"]),
        ("Inventory App", true, ["3.0.0"]),
        ("Inventory App", true, ["9.0.0"]),
        ("Payroll App", false, ["1.0.0"])
    ];

    /// <summary>
    /// Start returns only after the looper has finished pending async work, so the page is already
    /// loaded here.
    /// </summary>
    static Device.Device Started()
    {
        Stand.Write(Apps);
        var device = new Device.Device();
        device.Start();
        return device;
    }

    [Fact]
    public void StartShowsAppsWithUpdatesAndTheFiveNewestTimeStudyVersionsInSpanish()
    {
        Stand.Write(Apps);

        var screen = new Device.Device().Start();

        // Tappable items are numbered in screen order. The texts are Spanish by default, "1.0"
        // comes from the AppVersion setting, and ↻ is the refresh item. Time Study's six versions
        // are sorted numerically, which puts 1.10.2 above 1.9.0, and only the newest five are
        // kept, so 1.2.0 is dropped.
        Assert.Equal(string.Join(Environment.NewLine, "Version: 1.0", "[1] English", "[2] Espanol", "Apps por actualizar",
            "[3] Time Study App", "[4] Inventory App", "Versiones", "[5] 2.1.0", "[6] 2.0.1", "[7] 2.0.0", "[8] 1.10.2", "[9] 1.9.0", "[10] ↻"), screen);
    }

    [Fact]
    public void EnglishChangesTheLabelsAndTheTitle()
    {
        var device = Started();

        var screen = device.Tap("English");

        Assert.Contains("Apps to update", screen);
        Assert.Contains($"{Environment.NewLine}Versions{Environment.NewLine}", screen);
    }

    [Fact]
    public void TappingAnAppShowsItsVersions()
    {
        var device = Started();

        var screen = device.Tap("Inventory App");

        // Numbering goes on after the two languages and two apps, so Inventory App's single
        // version is item 5.
        Assert.EndsWith($"Versiones{Environment.NewLine}[5] 3.0.0{Environment.NewLine}[6] ↻", screen);
    }

    [Fact]
    public void RefreshLoadsTheAppsAgainAndKeepsTheChosenAppWithTheSpinnerMeanwhile()
    {
        var device = Started();
        device.Tap("Inventory App");
        var working = new List<bool>();
        var page = (MainPage)device.Activity.Page;
        // This records IsWorking at each change, so the order of the spinner being set and cleared
        // can be checked.
        page.PropertyChanged += (_, e) => working.AddRange(e.PropertyName == nameof(MainPage.IsWorking) ? [page.IsWorking] : []);
        // The data is rewritten before the refresh, and Inventory App now comes first with a newer
        // 3.1.0.
        Stand.Write(("Inventory App", true, ["3.0.0", "3.1.0"]), ("Time Study App", true, ["2.1.0"]));

        var screen = device.Tap("↻");

        // The chosen app stays selected even though its position in the data changed.
        Assert.EndsWith($"[5] 3.1.0{Environment.NewLine}[6] 3.0.0{Environment.NewLine}[7] ↻", screen);
        Assert.Equal([true, false], working);
    }

    // Reads the downloaded package when an activity is started, as Android's installer does.
    class Installer(string package) : StringWriter
    {
        /// <summary>
        /// This stays null until the first startActivity line is printed.
        /// </summary>
        public byte[] Read;

        public override void WriteLine(string value)
        {
            // The file is read at the moment the intent is printed, which proves it is complete by
            // then. The ??= keeps the first read.
            Read ??= value.StartsWith("startActivity") ? File.ReadAllBytes(package) : null;
            base.WriteLine(value);
        }
    }

    [Fact]
    public void TappingAVersionDownloadsItsPackageAndStartsTheInstallerOnTheWholeFile()
    {
        var device = Started();
        // The bytes include a zero and 0xff, so a text-decoded or truncated copy fails the
        // comparison.
        File.WriteAllBytes(Stand.Package("Time Study App", "2.0.0"), [0x50, 0x4b, 0, 0xff]);
        // The local name matches the bucket key, because Stand.Package uses the first word of the
        // app name.
        var installer = new Installer(Path.Combine(FileSystem.AppDataDirectory, "Time-2.0.0.apk"));

        var printed = Stand.Printed(() => device.Tap("2.0.0"), installer);

        Assert.Equal([0x50, 0x4b, 0, 0xff], installer.Read);
        Assert.Contains("startActivity Intent { act=android.intent.action.VIEW dat=content://com.bravario.elretec.fileprovider/files/Time-2.0.0.apk "
            + "typ=application/vnd.android.package-archive flg=0x10000001 }", printed);
    }

    [Fact]
    public void AVersionWhosePackageCantBeDownloadedShowsAnAlert()
    {
        var device = Started();
        // With the package gone, the local S3 GET fails inside the server's file read.
        File.Delete(Stand.Package("Time Study App", "2.0.0"));

        var printed = Stand.Printed(() => device.Tap("2.0.0"));

        Assert.Contains("alert Error - DownloadAPKFromAWS: ", printed);
        Assert.DoesNotContain("startActivity", printed);
    }

    [Fact]
    public void TheInstallReceiverRunsForAnAddedReplacedOrChangedPackageOfTheExpectedNameOnly()
    {
        var runs = 0;
        var receiver = new APKInstaller.PackageInstallReceiver(() => runs++, "com.example.time");
        // INSTALL is not among the accepted actions, so it must not count.
        foreach (var action in new[] { "ADDED", "REPLACED", "CHANGED", "INSTALL" })
        {
            receiver.OnReceive(null, new Android.Content.Intent("android.intent.action.PACKAGE_" + action).SetData(Android.Net.Uri.Parse("package:com.example.time")));
        }
        receiver.OnReceive(null, new Android.Content.Intent("android.intent.action.PACKAGE_ADDED").SetData(Android.Net.Uri.Parse("package:com.example.other")));

        // Three runs: ADDED, REPLACED and CHANGED for the expected package; the other package name
        // is ignored.
        Assert.Equal(3, runs);
    }

    [Fact]
    public void AFailingApiShowsTheHelpersAlertsAndTheAppGoesOn()
    {
        // Clear deletes only the top-level JSON files, so every API call fails while the s3 folder
        // remains.
        Stand.Clear();

        var printed = Stand.Printed(() => Assert.Contains("Versiones", new Device.Device().Start()));

        Assert.Contains("alert Error - GetLocalizations", printed);
        Assert.Contains("alert Error - GetApps", printed);
    }

    [Fact]
    public void AnAppOrRefreshTappedWhileTheApiFailsShowsTheAlertAndKeepsTheList()
    {
        var device = Started();
        // The screen is captured before the API fails, so later taps can be compared with it.
        var shown = device.Activity.Draw();
        Stand.Clear();

        var printed = Stand.Printed(() => Assert.Equal([shown, shown], new[] { device.Tap("Inventory App"), device.Tap("↻") }));

        // Splitting on the alert text and subtracting one counts its occurrences: one per tap.
        Assert.Equal(2, printed.Split("alert Error - GetApps").Length - 1);
    }

    [Fact]
    public async Task TheAppListHoldsAppsWithUpdatesTheirVersionsNewestFirstAndUnparsedLast()
    {
        // "beta" cannot be parsed as a version, and Payroll App has no update.
        Stand.Write(("Time Study App", true, ["1.9.0", "beta", "1.10.0"]), ("Payroll App", false, ["1.0.0"]));

        var apps = await new AppHelper().GetApps();

        Assert.Equal(["Time Study App"], apps.Select(a => a.appName));
        // 1.10.0 comes before 1.9.0 because the ordering is numeric, and the unparsed "beta" goes
        // last.
        Assert.Equal(["1.10.0", "1.9.0", "beta"], apps[0].appSettings.Select(v => v.version));
    }

    [Fact]
    public async Task TheTextsComeInEnglishAndEspanol()
    {
        Stand.Write(Apps);

        var texts = await new LocalizationHelper().GetLocalizations();

        // Each localization.json record carries both texts, and the helper gives one record per
        // language, English first.
        Assert.Equal(["English Apps to update", "Espanol Apps por actualizar"],
            texts.Where(t => t.ControlKey == "ApplicationUpdateLabel").Select(t => $"{t.LanguagePreference} {t.LanguageText}"));
    }

    [Fact]
    public async Task GetS3ObjectsListsTheBucket()
    {
        Stand.Write(("Time Study App", true, ["1.0.0", "2.0.0"]));

        // The S3 endpoint comes from AWS_ENDPOINT_URL_S3, which Stand sets, and the local server
        // does not check the key and secret.
        var objects = await new AWSHelper().GetS3Objects(RegionEndpoint.USEast1, "key", "secret", "bucket");

        Assert.Contains("Time-2.0.0.apk", objects.Select(o => o.Key));
    }
}
