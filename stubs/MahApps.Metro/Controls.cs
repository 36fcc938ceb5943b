// Stand-in for MahApps.Metro: the window and tile controls.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>Root window of the program; a plain WPF window.</summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>A button that shows its Title as content.</summary>
    public class Tile : Button
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(Tile),
            new PropertyMetadata(null, (d, e) => ((Tile)d).Content = e.NewValue));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}

namespace MahApps.Metro.IconPacks
{
    /// <summary>Icon placeholder; draws nothing.</summary>
    public class PackIconFontAwesome : Control
    {
    }
}
