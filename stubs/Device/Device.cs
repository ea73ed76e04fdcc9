// Stand-in for the Android tablet: does Android's part and no more. It creates the app's [Application] class and its
// MainLauncher activity on a main thread (a looper that runs posted work until the app's async void handlers are done),
// then shows the screen that the activity draws. Each line of standard input taps what is shown with that text or number.
using System.Collections.Concurrent;
using System.Reflection;
using Android.App;
using Android.Runtime;
using Microsoft.Maui;

namespace elretec.Device;

public class Device
{
    readonly Looper looper = new();

    public MauiAppCompatActivity Activity { get; private set; }

    public static int Main()
    {
        var device = new Device();
        try
        {
            Console.WriteLine(device.Start());
            while (Console.ReadLine() is { } line)
            {
                Console.WriteLine(Environment.NewLine + device.Tap(line.Trim()));
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine($"FATAL EXCEPTION: main{Environment.NewLine}{e}");
            return 1;
        }
    }

    public string Start()
    {
        var types = typeof(MauiProgram).Assembly.GetTypes();
        looper.Run(() =>
        {
            var application = types.Single(t => t.IsDefined(typeof(ApplicationAttribute)));
            ((MauiApplication)Activator.CreateInstance(application, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)).OnCreate();
            Activity = (MauiAppCompatActivity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            Activity.PerformCreate(null);
        });
        return Activity.Draw();
    }

    public string Tap(string shown)
    {
        var tapped = false;
        looper.Run(() => tapped = Activity.Tap(shown));
        return tapped ? Activity.Draw() : $"Nothing is shown as \"{shown}\".";
    }

    class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new();
        int pending;

        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

        public override void OperationStarted() => pending++;

        public override void OperationCompleted() => pending--;

        public void Run(Action action)
        {
            SetSynchronizationContext(this);
            action();
            while (pending > 0 || queue.Count > 0)
            {
                queue.Take()();
            }
        }
    }
}
