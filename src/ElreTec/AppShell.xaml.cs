/*
 * App shell whose constructor just loads its XAML-declared layout.
 */
namespace elretec;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
