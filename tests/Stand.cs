using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace elretec.Tests;

// The server stand-in on a data folder that the tests write, and the app's settings pointed at it.
static class Stand
{
    /// <summary>
    /// One temporary folder is shared by all tests, which is why test parallelization is disabled.
    /// </summary>
    static readonly string Data = Directory.CreateTempSubdirectory("elretec-").FullName;

    static Stand()
    {
        // These are set before the server starts, so the API host and the S3 endpoint point at the
        // local stand.
        Environment.SetEnvironmentVariable("ELRETEC_API_HOST", "localhost");
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:9000");
        Server.Server.Start(Data);
    }

    /// <summary>
    /// Uses the first word of the app name, so ("Time Study App", "2.0.0") gives Time-2.0.0.apk.
    /// </summary>
    public static string Package(string app, string version) => Path.Combine(Data, "s3", "bucket", $"{app.Split(' ')[0]}-{version}.apk");

    // Each app with its versions, their packages in one bucket, and the texts and settings that the page reads.
    public static void Write(params (string Name, bool Update, string[] Versions)[] apps)
    {
        Directory.CreateDirectory(Path.Combine(Data, "s3", "bucket"));
        // appId reads id lazily while each app is serialized, so it matches that app's id, which
        // counts up from 1.
        var id = 0;
        File.WriteAllText(Path.Combine(Data, "apps.json"), JsonConvert.SerializeObject(apps.Select(app => new
        {
            id = ++id,
            appName = app.Name,
            update = app.Update,
            appSettings = app.Versions.Select(version =>
            {
                File.WriteAllText(Package(app.Name, version), $"{app.Name} {version}");
                return new { appId = id, awsRegion = "USEast2", appBucket = "bucket", appPackage = Path.GetFileName(Package(app.Name, version)), version };
            })
        })));
        File.WriteAllText(Path.Combine(Data, "localization.json"), JsonConvert.SerializeObject(new[]
        {
            new { key = "ApplicationUpdateLabel", englishText = "Apps to update", spanishText = "Apps por actualizar" }
        }));
        File.WriteAllText(Path.Combine(Data, "settings.json"), """[{"Name": "AppVersion", "Value": "1.0"}]""");
    }

    public static void Clear()
    {
        // Deletes only top-level files and leaves the s3 folder, so API calls fail while the
        // packages stay.
        foreach (var file in Directory.GetFiles(Data))
        {
            File.Delete(file);
        }
    }

    // What the device printed (alerts, started intents) while it ran.
    public static string Printed(Action run, StringWriter printed = null)
    {
        var console = Console.Out;
        printed ??= new StringWriter();
        Console.SetOut(printed);
        try
        {
            run();
        }
        finally
        {
            // Restored in finally so that a failing run never leaves the console redirected.
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
