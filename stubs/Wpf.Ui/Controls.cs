// Stands in for the WPF-UI control library (Wpf.Ui), which NuGet does not serve here.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Wpf.Ui.Common;

namespace Wpf.Ui.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    public class Button : System.Windows.Controls.Button
    {
    }

    /// <summary>
    /// Shows its symbol as a Unicode glyph.
    /// </summary>
    public class SymbolIcon : ContentControl
    {
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(nameof(Symbol), typeof(SymbolRegular), typeof(SymbolIcon),
            new PropertyMetadata(SymbolRegular.Checkmark20, (d, e) => ((SymbolIcon)d).Content = Glyph((SymbolRegular)e.NewValue)));

        public SymbolIcon()
        {
            Content = Glyph(Symbol);
        }

        public SymbolRegular Symbol
        {
            get => (SymbolRegular)GetValue(SymbolProperty);
            set => SetValue(SymbolProperty, value);
        }

        /// <summary>
        /// Symbols without a case, ErrorCircle20 and ErrorCircle48 among them, fall to the default
        /// glyph; Wpf.Ui draws each symbol from its own icon font instead.
        /// </summary>
        private static string Glyph(SymbolRegular symbol)
        {
            return symbol switch
            {
                SymbolRegular.Checkmark20 => "\u2714",
                SymbolRegular.Delete24 => "\u2716",
                SymbolRegular.ExclamationTriangle24 => "\u26A0",
                SymbolRegular.TextboxSettings24 => "\u2699",
                _ => "\u26D4"
            };
        }
    }

    /// <summary>
    /// A bar that shows a title and a message, then hides itself after Timeout milliseconds.
    /// </summary>
    public class Snackbar : Border
    {
        private readonly SymbolIcon _icon = new SymbolIcon { Margin = new Thickness(0, 0, 12, 0), FontSize = 20 };
        private readonly TextBlock _title = new TextBlock { FontWeight = FontWeights.SemiBold };
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        public int Timeout { get; set; } = 2000;

        public Snackbar()
        {
            Visibility = Visibility.Collapsed;
            Padding = new Thickness(12);
            CornerRadius = new CornerRadius(4);
            DockPanel.SetDock(_icon, Dock.Left);
            Child = new DockPanel { Children = { _icon, new StackPanel { Children = { _title, _message } } } };
            _timer.Tick += (sender, e) =>
            {
                _timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void Show(string title, string message, SymbolRegular symbol, ControlAppearance appearance)
        {
            _title.Text = title;
            _message.Text = message;
            _icon.Symbol = symbol;
            Background = appearance switch
            {
                ControlAppearance.Success => Brushes.PaleGreen,
                ControlAppearance.Caution => Brushes.Khaki,
                _ => Brushes.LightPink
            };
            Visibility = Visibility.Visible;
            _timer.Stop();
            _timer.Interval = TimeSpan.FromMilliseconds(Timeout);
            _timer.Start();
        }
    }

    /// <summary>
    /// An overlay with a title, a message and two buttons; each button raises its own click event.
    /// </summary>
    public class Dialog : Border
    {
        public static readonly DependencyProperty ButtonLeftNameProperty = DependencyProperty.Register(nameof(ButtonLeftName), typeof(string), typeof(Dialog),
            new PropertyMetadata("", (d, e) => ((Dialog)d)._left.Content = e.NewValue));
        public static readonly DependencyProperty ButtonRightNameProperty = DependencyProperty.Register(nameof(ButtonRightName), typeof(string), typeof(Dialog),
            new PropertyMetadata("", (d, e) => ((Dialog)d)._right.Content = e.NewValue));

        private readonly TextBlock _title = new TextBlock { FontSize = 18, FontWeight = FontWeights.SemiBold };
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 12) };
        private readonly Button _left = new Button { MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
        private readonly Button _right = new Button { MinWidth = 80 };

        public Dialog()
        {
            Visibility = Visibility.Collapsed;
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            Child = new Border
            {
                Background = Brushes.White,
                Padding = new Thickness(16),
                MaxWidth = 420,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = new StackPanel
                {
                    Children =
                    {
                        _title,
                        _message,
                        new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { _left, _right } }
                    }
                }
            };
        }

        public string ButtonLeftName
        {
            get => (string)GetValue(ButtonLeftNameProperty);
            set => SetValue(ButtonLeftNameProperty, value);
        }

        public string ButtonRightName
        {
            get => (string)GetValue(ButtonRightNameProperty);
            set => SetValue(ButtonRightNameProperty, value);
        }

        public event RoutedEventHandler ButtonLeftClick
        {
            add => _left.Click += value;
            remove => _left.Click -= value;
        }

        public event RoutedEventHandler ButtonRightClick
        {
            add => _right.Click += value;
            remove => _right.Click -= value;
        }

        public void Show(string title, string message)
        {
            _title.Text = title;
            _message.Text = message;
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
