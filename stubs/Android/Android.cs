// Stand-in for .NET Android and AndroidX: the device's side of what the app calls. The package name, versionName,
// permissions and FileProvider come from the app's own AndroidManifest.xml and resources, embedded with the app.
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; private set; }

        public Application()
        {
            Context = this;
        }

        public virtual void OnCreate()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;
        public string[] Categories { get; set; }
    }
}

namespace Android.Content
{
    public class Context
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        XElement manifest;

        internal XElement Manifest => manifest ??= Resource("AndroidManifest.xml");
        internal string ManifestValue(XElement element, string name) => (string)element.Attribute(AndroidNs + name);

        public string PackageName => (string)Manifest.Attribute("package");
        public PackageManager PackageManager => new(this);
        /// <summary>
        /// Here the files folder lies under the program's base directory, in
        /// data/&lt;package&gt;/files, not in the device's private app storage as on Android.
        /// </summary>
        public Java.IO.File FilesDir => new(Path.Combine(System.AppContext.BaseDirectory, "data", PackageName, "files"));

        // Reads a file of the app's Android folder, or a reference such as @xml/file_paths under its Resources.
        internal XElement Resource(string name)
        {
            var assembly = GetType().Assembly;
            var manifest = assembly.GetManifestResourceNames().Single(n => n.EndsWith("AndroidManifest.xml"));
            var path = name.StartsWith('@') ? "Resources/" + name[1..] + ".xml" : name;
            using var stream = assembly.GetManifestResourceStream(Path.Combine(Path.GetDirectoryName(manifest), path));
            return XElement.Load(stream ?? throw new FileNotFoundException("Resource not found", name));
        }

        /// <summary>
        /// Only logs the intent and starts nothing, unlike Android, which launches the matching
        /// activity or throws when none is found.
        /// </summary>
        public void StartActivity(Intent intent) => Console.WriteLine($"startActivity {intent}");

        /// <summary>
        /// Only logs and returns null: the receiver is never registered and OnReceive is never
        /// called, whereas Android delivers matching broadcasts.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Console.WriteLine($"registerReceiver {receiver.GetType().Name} {filter}");
            return null;
        }

        /// <summary>
        /// Only logs; Android throws when the receiver is not registered.
        /// </summary>
        public void UnregisterReceiver(BroadcastReceiver receiver) => Console.WriteLine($"unregisterReceiver {receiver.GetType().Name}");
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000
    }

    public class Intent(string action)
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        public string Action { get; } = action;
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        internal string Package { get; init; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>
        /// Keeps any type already set, unlike Android, where setData clears the type.
        /// </summary>
        public Intent SetData(Net.Uri data) => SetDataAndType(data, Type);

        public Intent SetDataAndType(Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public override string ToString() => "Intent { " + string.Concat(new[] { ("act", Action), ("dat", Data?.ToString()), ("typ", Type), ("pkg", Package) }
            .Where(field => field.Item2 != null).Select(field => $"{field.Item1}={field.Item2} ")) + $"flg=0x{(int)Flags:x} }}";
    }

    public class IntentFilter
    {
        readonly List<string> actions = new();
        readonly List<string> schemes = new();

        public void AddAction(string action) => actions.Add(action);

        public void AddDataScheme(string scheme) => schemes.Add(scheme);

        public override string ToString() => $"{{ {string.Join(" ", actions)} scheme={string.Join(" ", schemes)} }}";
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleTop = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1
    }

    public class PackageInfo
    {
        public string PackageName { get; set; }
    }

    public class PackageManager(Context context)
    {
        // The device knows no other installed app.
        public Intent GetLaunchIntentForPackage(string packageName) =>
            packageName == context.PackageName ? new Intent(Intent.ActionMain) { Package = packageName } : null;

        // The device parses no APK.
        public PackageInfo GetPackageArchiveInfo(string archiveFilePath, PackageInfoFlags flags) => null;

        /// <summary>
        /// True whenever the manifest declares the permission; on Android the user must also have
        /// allowed installs from this app.
        /// </summary>
        public bool CanRequestPackageInstalls() => context.Manifest.Elements("uses-permission")
            .Any(p => context.ManifestValue(p, "name") == "android.permission.REQUEST_INSTALL_PACKAGES");
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Everything after the first colon, as written; Android's version decodes it and leaves
        /// out any fragment.
        /// </summary>
        public string SchemeSpecificPart => text[(text.IndexOf(':') + 1)..];

        public static Uri Parse(string uriString) => new(uriString);

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageUnknownAppSources = "android.settings.MANAGE_UNKNOWN_APP_SOURCES";
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }
}

namespace Java.IO
{
    public class File(string path)
    {
        public string AbsolutePath { get; } = System.IO.Path.GetFullPath(path);

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
    }
}

namespace AndroidX.Core.Content
{
    using Android.Content;

    public static class FileProvider
    {
        // As on Android: the authority must be declared by a FileProvider in the manifest, and the file must lie under
        // one of the roots of its FILE_PROVIDER_PATHS resource; the device has only the files-path root (Context.FilesDir).
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var provider = context.Manifest.Descendants("provider").FirstOrDefault(p =>
                context.ManifestValue(p, "name") == "androidx.core.content.FileProvider" &&
                context.ManifestValue(p, "authorities").Replace("${applicationId}", context.PackageName) == authority)
                ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var paths = provider.Elements("meta-data").Single(m => context.ManifestValue(m, "name") == "android.support.FILE_PROVIDER_PATHS");
            foreach (var root in context.Resource(context.ManifestValue(paths, "resource")).Elements("files-path"))
            {
                var folder = Path.GetFullPath(Path.Combine(context.FilesDir.AbsolutePath, (string)root.Attribute("path") ?? "."));
                var relative = Path.GetRelativePath(folder, file.AbsolutePath);
                if (!relative.StartsWith("..") && !Path.IsPathRooted(relative))
                {
                    // The root name and relative path go in unencoded, while AndroidX
                    // percent-encodes them.
                    return Android.Net.Uri.Parse($"content://{authority}/{root.Attribute("name")?.Value}/{relative}");
                }
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant
    {
    }
}
