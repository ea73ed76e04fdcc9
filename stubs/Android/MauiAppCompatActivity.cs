// Stand-in for .NET MAUI's Android activity: shows App.MainPage (for a Shell, its ShellContent's page, taken from the
// app's services) and draws the page from its own XAML as text: label and button texts with their bindings evaluated,
// CollectionView items through their ItemTemplate, elements hidden by IsVisible, the spinner while IsRunning.
// Each tappable element is shown as "[n] text"; Tap executes its bound Command with its bound CommandParameter.
using System.Collections;
using System.Globalization;
using System.Windows.Input;
using System.Xml.Linq;
using Android.OS;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Microsoft.Maui
{
    public class MauiAppCompatActivity
    {
        readonly List<(string Text, ICommand Command, object Parameter)> taps = new();

        public Page Page { get; private set; }

        // What Android calls when it starts the activity.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            var app = MauiApplication.Current;
            Page = app.Application.MainPage is Shell shell
                ? (Page)ActivatorUtilities.GetServiceOrCreateInstance(app.Services, shell.ContentType())
                : app.Application.MainPage;
        }

        public string Draw()
        {
            taps.Clear();
            var lines = new List<string>();
            Draw(Page.Xaml, Page.BindingContext, lines);
            return string.Join(Environment.NewLine, lines);
        }

        // Taps the element shown with this text, or with this number; false when none is shown.
        public bool Tap(string shown)
        {
            var index = taps.FindIndex(t => t.Text == shown);
            if (index < 0 && int.TryParse(shown, out var number))
            {
                index = number - 1;
            }
            if (index < 0 || index >= taps.Count)
            {
                return false;
            }
            // Runs the command without asking CanExecute, whereas MAUI runs a Button's or tap
            // gesture's command only when CanExecute allows it.
            taps[index].Command?.Execute(taps[index].Parameter);
            return true;
        }

        void Draw(XElement element, object context, List<string> lines)
        {
            var name = element.Name.LocalName;
            if (name.Contains('.') || Eval(element, "IsVisible", context) is false)
            {
                return;
            }
            foreach (var attribute in element.Attributes())
            {
                Eval(attribute.Value, context);
            }
            var text = Eval(element, "Text", context)?.ToString();
            if (name == "ActivityIndicator" && Eval(element, "IsRunning", context) is true)
            {
                text = "(working...)";
            }
            var inner = new List<string>();
            if (name == "CollectionView")
            {
                var template = element.Descendants(element.Name.Namespace + "DataTemplate").Single().Elements();
                foreach (var item in Eval(element, "ItemsSource", context) as IEnumerable ?? Array.Empty<object>())
                {
                    foreach (var child in template)
                    {
                        Draw(child, item, inner);
                    }
                }
            }
            else
            {
                foreach (var child in element.Elements())
                {
                    Draw(child, context, inner);
                }
            }
            var tap = name == "Button" ? element : element.Element(element.Name.Namespace + (name + ".GestureRecognizers"))?.Elements().First();
            if (tap != null)
            {
                text ??= string.Join(" ", inner);
                taps.Add((text, Eval(tap, "Command", context) as ICommand, Eval(tap, "CommandParameter", context)));
                lines.Add($"[{taps.Count}] {text}");
                return;
            }
            if (text != null)
            {
                lines.Add(text);
            }
            lines.AddRange(inner);
        }

        object Eval(XElement element, string attribute, object context) => Eval((string)element.Attribute(attribute), context);

        // A literal, or a markup extension: {Binding Path, Source=..., Converter=..., ConverterParameter=...},
        // {x:Reference name} or {StaticResource key}; others ({x:Static ...}) give nothing to draw.
        object Eval(string value, object context)
        {
            if (value == null || !value.StartsWith('{'))
            {
                return value;
            }
            var (kind, parts) = Markup(value);
            switch (kind)
            {
                case "StaticResource":
                    // Looks only in the page's and the application's dictionaries; MAUI also
                    // searches the resources of enclosing elements.
                    return Page.Resources.GetValueOrDefault(parts[""]) ?? Application.Current.Resources.GetValueOrDefault(parts[""])
                        ?? throw new XamlParseException($"StaticResource not found for key {parts[""]}");
                case "x:Reference":
                    // Only the page's own x:Name resolves here; MAUI finds any named element in
                    // the page's namescope.
                    return (string)Page.Xaml.Attribute(Element.X + "Name") == parts[""] ? Page
                        : throw new XamlParseException($"Can not find the object referenced by `{parts[""]}`");
                case "Binding":
                    var source = parts.TryGetValue("Source", out var reference) ? Eval(reference, context) : context;
                    var path = parts.GetValueOrDefault("Path") ?? parts.GetValueOrDefault("") ?? ".";
                    // Follows plain property names only, giving null for a missing property or a
                    // null step; MAUI bindings also accept indexers such as Items[0].
                    var result = path.Split('.', StringSplitOptions.RemoveEmptyEntries)
                        .Aggregate(source, (item, property) => item?.GetType().GetProperty(property)?.GetValue(item));
                    return parts.TryGetValue("Converter", out var converter)
                        ? ((IValueConverter)Eval(converter, context)).Convert(result, typeof(object), parts.GetValueOrDefault("ConverterParameter"), CultureInfo.CurrentCulture)
                        : result;
                default:
                    return null;
            }
        }

        static (string Kind, Dictionary<string, string> Parts) Markup(string value)
        {
            var inner = value[1..^1].Trim();
            var kind = inner.Split(' ')[0];
            var parts = new Dictionary<string, string>();
            var depth = 0;
            var start = kind.Length;
            for (var i = start; i <= inner.Length; i++)
            {
                if (i == inner.Length || (inner[i] == ',' && depth == 0))
                {
                    var part = inner[start..i].Trim();
                    var equals = part.IndexOf('=');
                    if (part.Length > 0)
                    {
                        parts[equals < 0 ? "" : part[..equals].Trim()] = part[(equals + 1)..].Trim();
                    }
                    start = i + 1;
                }
                else
                {
                    depth += inner[i] == '{' ? 1 : inner[i] == '}' ? -1 : 0;
                }
            }
            return (kind, parts);
        }
    }
}
