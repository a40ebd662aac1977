// Stands in for the WPF-UI control library (Wpf.Ui), which NuGet does not serve here.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]

namespace Wpf.Ui.Common
{
    /// <summary>
    /// The symbols the launcher names.
    /// </summary>
    public enum SymbolRegular
    {
        Checkmark20,
        Delete24,
        ErrorCircle20,
        ErrorCircle48,
        ExclamationTriangle24,
        TextboxSettings24
    }

    public enum ControlAppearance
    {
        Success,
        Caution,
        Danger
    }
}
