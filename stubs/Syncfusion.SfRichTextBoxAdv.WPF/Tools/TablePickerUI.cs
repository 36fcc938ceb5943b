// Stand-in for Syncfusion's WPF controls: a grid of cells for picking the size of a new table.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    /// <summary>
    /// A button drawn as a grid of cells. A click first stores the cell under the mouse in
    /// SelectedCell, then raises Click, then executes Command (as every button does), so a Click
    /// handler may still set CommandParameter. The cells are plain borders and raise no Click.
    /// </summary>
    public class TablePickerUI : Button
    {
        private const int RowCount = 6;
        private const int ColumnCount = 8;

        private readonly UniformGrid grid = new UniformGrid { Rows = RowCount, Columns = ColumnCount };

        public TablePickerUI()
        {
            for (int i = 0; i < RowCount * ColumnCount; i++)
            {
                grid.Children.Add(new Border
                {
                    Width = 14,
                    Height = 14,
                    Margin = new Thickness(1),
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Background = Brushes.White
                });
            }
            Content = grid;

            // No button chrome: a transparent, hit-testable border around the cells.
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            var root = new FrameworkElementFactory(typeof(Border));
            root.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            root.SetValue(Border.PaddingProperty, new Thickness(2));
            root.AppendChild(presenter);
            Template = new ControlTemplate(typeof(TablePickerUI)) { VisualTree = root };
        }

        /// <summary>The last picked cell, 0-based; (0, 0) until the first pick.</summary>
        public Cell SelectedCell { get; private set; } = new Cell(0, 0);

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Highlight(CellAt(e.GetPosition(grid)));
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Highlight(null);
        }

        protected override void OnClick()
        {
            Cell cell = CellAt(Mouse.GetPosition(grid));
            if (cell != null)
            {
                SelectedCell = cell;
            }
            Highlight(null);
            base.OnClick();
        }

        // The cell under a point of the grid, or null outside it.
        private Cell CellAt(Point point)
        {
            if (point.X < 0 || point.Y < 0 || point.X >= grid.ActualWidth || point.Y >= grid.ActualHeight)
            {
                return null;
            }
            return new Cell((int)(point.Y * RowCount / grid.ActualHeight), (int)(point.X * ColumnCount / grid.ActualWidth));
        }

        // Marks the cells from the top left up to the given cell.
        private void Highlight(Cell last)
        {
            for (int i = 0; i < grid.Children.Count; i++)
            {
                bool marked = last != null && i / ColumnCount <= last.Row && i % ColumnCount <= last.Column;
                ((Border)grid.Children[i]).Background = marked ? Brushes.LightSkyBlue : Brushes.White;
            }
        }

        /// <summary>A cell position in the picker.</summary>
        public class Cell
        {
            public Cell(int row, int column)
            {
                Row = row;
                Column = column;
            }

            public int Row { get; }

            public int Column { get; }
        }
    }
}
