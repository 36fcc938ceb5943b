// Stand-in for Syncfusion's WPF controls: a small colour palette that remembers the picked colours.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A grid of colour swatches. Picking one sets Color, puts the colour first in
    /// RecentlyUsedCollection and then raises SelectedBrushChanged.
    /// </summary>
    public class ColorPickerPalette : ContentControl
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(ColorPickerPalette),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private const int MaxRecent = 10;

        /// <summary>
        /// This stub offers only these twelve fixed colours, while Syncfusion's palette also shows
        /// theme and standard colour sets and a More Colours dialog.
        /// </summary>
        private static readonly Color[] Swatches =
        {
            Colors.Black, Colors.Gray, Colors.White, Colors.DarkRed, Colors.Red, Colors.Orange,
            Colors.Yellow, Colors.Green, Colors.Teal, Colors.Blue, Colors.Navy, Colors.Purple
        };

        public ColorPickerPalette()
        {
            var grid = new UniformGrid { Columns = 6 };
            foreach (Color color in Swatches)
            {
                var swatch = new Button
                {
                    Width = 18,
                    Height = 18,
                    Margin = new Thickness(1),
                    Background = new SolidColorBrush(color),
                    ToolTip = color.ToString()
                };
                swatch.Click += (sender, e) =>
                {
                    e.Handled = true;
                    Pick(color);
                };
                grid.Children.Add(swatch);
            }
            Content = grid;
        }

        public event EventHandler<SelectedBrushChangedEventArgs> SelectedBrushChanged;

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>Picked colours, the latest first.</summary>
        public ObservableCollection<ColorItem> RecentlyUsedCollection { get; } = new ObservableCollection<ColorItem>();

        private void Pick(Color color)
        {
            // SetCurrentValue keeps a binding on Color and updates a two-way binding's source.
            SetCurrentValue(ColorProperty, color);
            RecentlyUsedCollection.Insert(0, new ColorItem(new SolidColorBrush(color)));
            if (RecentlyUsedCollection.Count > MaxRecent)
            {
                RecentlyUsedCollection.RemoveAt(MaxRecent);
            }
            SelectedBrushChanged?.Invoke(this, new SelectedBrushChangedEventArgs());
        }
    }

    /// <summary>An entry of ColorPickerPalette.RecentlyUsedCollection.</summary>
    public class ColorItem
    {
        public ColorItem(Brush color)
        {
            Color = color;
        }

        public Brush Color { get; }
    }

    public class SelectedBrushChangedEventArgs : EventArgs
    {
    }
}
