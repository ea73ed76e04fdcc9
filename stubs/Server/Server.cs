// Stand-in for the company's API and for Amazon S3, on this machine. It serves the data folder named on its command
// line, read on each request: apps.json, localization.json and settings.json for the API on https://localhost:443
// (ASP.NET Core's development certificate), and one folder per bucket under s3/ for S3, path-style, on http://127.0.0.1:9000.
using System.Security;
using System.Text.Json.Nodes;

namespace elretec.Server;

public static class Server
{
    public static void Main(string[] args) => Start(args[0]).WaitForShutdown();

    public static WebApplication Start(string data)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls("https://localhost:443", "http://127.0.0.1:9000");
        var app = builder.Build();
        IResult Json(string file) => Results.Text(File.ReadAllText(Path.Combine(data, file)), "application/json");

        app.MapGet("/api/App/app-new", () => Json("apps.json"));
        app.MapGet("/api/Billing/localization", () => Json("localization.json"));
        app.MapPost("/api/account/setting", (JsonObject request) =>
        {
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "settings.json"))).AsArray();
            var setting = settings.FirstOrDefault(s => (string)s["Name"] == (string)request["Name"]);
            return setting is null ? Results.NotFound() : Results.Text(setting.ToJsonString(), "application/json");
        });

        var s3 = app.MapGroup("/").RequireHost("*:9000");
        s3.MapGet("/{bucket}", (string bucket) =>
        {
            var folder = Path.Combine(data, "s3", bucket);
            var contents = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Order().Select(file =>
                $"<Contents><Key>{SecurityElement.Escape(Path.GetRelativePath(folder, file))}</Key><Size>{new FileInfo(file).Length}</Size></Contents>");
            return Results.Text($"<ListBucketResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Name>{bucket}</Name><IsTruncated>false</IsTruncated>"
                + string.Concat(contents) + "</ListBucketResult>", "application/xml");
        });
        s3.MapGet("/{bucket}/{**key}", (string bucket, string key) =>
            Results.File(File.ReadAllBytes(Path.Combine(data, "s3", bucket, key)), "application/octet-stream"));

        app.Start();
        return app;
    }
}
