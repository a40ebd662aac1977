/*
 * Main window whose layout InitializeComponent loads from its paired XAML.
 */
using System.Windows;

namespace NovusLauncher
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
