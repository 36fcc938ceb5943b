// Stands in for Syncfusion's rich text box (SfRichTextBoxAdv): its routed commands and small dialogs.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    public partial class SfRichTextBoxAdv
    {
        public static readonly RoutedUICommand NewDocumentCommand = new RoutedUICommand("New", "NewDocument", typeof(SfRichTextBoxAdv));
        public static readonly RoutedUICommand InsertPictureCommand = new RoutedUICommand("Picture", "InsertPicture", typeof(SfRichTextBoxAdv));
        /// <summary>Parameter: int[] { rows, columns }.</summary>
        public static readonly RoutedUICommand InsertTableCommand = new RoutedUICommand("Table", "InsertTable", typeof(SfRichTextBoxAdv));
        public static readonly RoutedUICommand ShowInsertTableDialogCommand = new RoutedUICommand("Insert table", "ShowInsertTableDialog", typeof(SfRichTextBoxAdv));
        public static readonly RoutedUICommand ShowTablePropertiesDialogCommand = new RoutedUICommand("Table properties", "ShowTablePropertiesDialog", typeof(SfRichTextBoxAdv));

        static SfRichTextBoxAdv()
        {
            Bind(NewDocumentCommand, (box, p) => box.NewDocument());
            Bind(InsertPictureCommand, (box, p) => box.ChoosePicture());
            Bind(InsertTableCommand, (box, p) =>
            {
                var size = p as int[];
                if (size != null && size.Length >= 2) box.InsertTable(size[0], size[1]);
            });
            Bind(ShowInsertTableDialogCommand, (box, p) => box.ShowInsertTableDialog());
            Bind(ShowTablePropertiesDialogCommand, (box, p) => box.ShowTablePropertiesDialog());
        }

        private static void Bind(RoutedUICommand command, Action<SfRichTextBoxAdv, object> execute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(SfRichTextBoxAdv), new CommandBinding(command,
                (s, e) => { execute((SfRichTextBoxAdv)s, e.Parameter); e.Handled = true; },
                (s, e) => { e.CanExecute = true; e.Handled = true; }));
        }

        /// <summary>
        /// Dialog texts here come only in German or English, chosen by CurrentCulture; Syncfusion's
        /// control takes its dialog texts from localization resources.
        /// </summary>
        private static string T(string german, string english)
        {
            return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de" ? german : english;
        }

        private void NewDocument()
        {
            SetDocument(new FlowDocument(new Paragraph()));
            DocumentTitle = "";
        }

        private void ChoosePicture()
        {
            var dialog = new OpenFileDialog { Filter = T("Bilder", "Pictures") + "|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff;*.ico" };
            if (dialog.ShowDialog() == true) Selection.InsertPicture(dialog.FileName);
        }

        /// <summary>Inserts a table of empty, bordered cells at the caret and puts the caret in its first cell.</summary>
        internal void InsertTable(int rows, int columns)
        {
            rows = Math.Max(1, Math.Min(rows, 100));
            columns = Math.Max(1, Math.Min(columns, 63));
            var table = new Table { CellSpacing = 0 };
            var group = new TableRowGroup();
            table.RowGroups.Add(group);
            for (int r = 0; r < rows; r++)
            {
                var row = new TableRow();
                for (int c = 0; c < columns; c++)
                    row.Cells.Add(new TableCell(new Paragraph()) { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), Padding = new Thickness(4) });
                group.Rows.Add(row);
            }

            BeginChange();
            try
            {
                // At the end of a paragraph the table follows it, at its start it precedes it,
                // and in the middle the paragraph is split around it.
                var pos = InsertionPoint();
                var p = pos.Paragraph;
                if (new TextRange(pos, p.ContentEnd).IsEmpty)
                    p.SiblingBlocks.InsertAfter(p, table);
                else if (new TextRange(p.ContentStart, pos).IsEmpty)
                    p.SiblingBlocks.InsertBefore(p, table);
                else
                {
                    var second = pos.InsertParagraphBreak().Paragraph;
                    second.SiblingBlocks.InsertBefore(second, table);
                }
                if (table.NextBlock == null) table.SiblingBlocks.InsertAfter(table, new Paragraph());
            }
            finally
            {
                EndChange();
            }
            CaretPosition = group.Rows[0].Cells[0].ContentStart.GetInsertionPosition(LogicalDirection.Forward);
        }

        private void ShowInsertTableDialog()
        {
            var values = new double[] { 2, 2 };
            if (AskNumbers(T("Tabelle einfügen", "Insert table"), new[] { T("Zeilen", "Rows"), T("Spalten", "Columns") }, values))
                InsertTable((int)values[0], (int)values[1]);
        }

        private void ShowTablePropertiesDialog()
        {
            Table table = null;
            for (DependencyObject o = CaretPosition.Parent; o != null && table == null; o = (o as TextElement)?.Parent)
                table = o as Table;
            if (table == null) return;

            TableCell first = null;
            foreach (var group in table.RowGroups)
                foreach (var row in group.Rows)
                    foreach (var cell in row.Cells)
                        first = first ?? cell;
            var values = first == null ? new double[] { 1, 4 } : new[] { first.BorderThickness.Left, first.Padding.Left };
            // This stub asks only for border width and cell padding, and applies both to every
            // cell of the table; Syncfusion's table properties dialog offers more settings than
            // these.
            if (!AskNumbers(T("Tabelleneigenschaften", "Table properties"), new[] { T("Rahmenbreite", "Border width"), T("Zellenabstand", "Cell padding") }, values))
                return;

            foreach (var group in table.RowGroups)
                foreach (var row in group.Rows)
                    foreach (var cell in row.Cells)
                    {
                        cell.BorderBrush = Brushes.Black;
                        cell.BorderThickness = new Thickness(Math.Max(0, values[0]));
                        cell.Padding = new Thickness(Math.Max(0, values[1]));
                    }
        }

        // A small modal dialog with a number box per label; true when confirmed with valid numbers.
        private bool AskNumbers(string title, string[] labels, double[] values)
        {
            var panel = new StackPanel { Margin = new Thickness(12) };
            var boxes = values.Select(v => new TextBox { Text = v.ToString(CultureInfo.CurrentCulture), Width = 80 }).ToArray();
            for (int i = 0; i < labels.Length; i++)
                panel.Children.Add(new DockPanel { Margin = new Thickness(0, 0, 0, 6), Children = { new TextBlock { Text = labels[i], Width = 110 }, boxes[i] } });
            var ok = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(0, 6, 6, 0) };
            var cancel = new Button { Content = T("Abbrechen", "Cancel"), IsCancel = true, Width = 75, Margin = new Thickness(0, 6, 0, 0) };
            panel.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { ok, cancel } });
            var window = new Window
            {
                Title = title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this)
            };
            ok.Click += (s, e) => window.DialogResult = true;
            window.Loaded += (s, e) => { boxes[0].Focus(); boxes[0].SelectAll(); };
            if (window.ShowDialog() != true) return false;
            for (int i = 0; i < boxes.Length; i++)
                if (!double.TryParse(boxes[i].Text, NumberStyles.Float, CultureInfo.CurrentCulture, out values[i])) return false;
            return true;
        }
    }
}
