// Stands in for Syncfusion's file-format libraries: the XlsIO part (workbooks from CSV and Excel files).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ExcelDataReader;

namespace Syncfusion.XlsIO
{
    public enum ExcelOpenType { Automatic }

    public enum ExcelExportDataTableOptions { None, ColumnNames }

    /// <summary>
    /// Syncfusion's ExcelEngine is IDisposable and is usually wrapped in using; this one holds
    /// nothing and has no Dispose.
    /// </summary>
    public class ExcelEngine
    {
        public IApplication Excel { get; } = new Application();
    }

    public interface IApplication
    {
        /// <summary>Field separator for .csv and .txt files.</summary>
        string CSVSeparator { get; set; }
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook Open(string filename, ExcelOpenType openType);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        IWorksheet ActiveSheet { get; }
    }

    public interface IWorksheets
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
        IWorksheet this[string name] { get; }
    }

    public interface IWorksheet
    {
        string Name { get; }
        IRange UsedRange { get; }
        /// <summary>One range per row of the used range, header row included.</summary>
        IRange[] Rows { get; }
        DataTable ExportDataTable(IRange range, ExcelExportDataTableOptions options);
    }

    /// <summary>A block of cells, 1-based and inclusive.</summary>
    public interface IRange
    {
        int Row { get; }
        int Column { get; }
        int LastRow { get; }
        int LastColumn { get; }
    }

    internal sealed class Range : IRange
    {
        public Range(int row, int column, int lastRow, int lastColumn)
        {
            Row = row; Column = column; LastRow = lastRow; LastColumn = lastColumn;
        }
        public int Row { get; }
        public int Column { get; }
        public int LastRow { get; }
        public int LastColumn { get; }
    }

    internal sealed class Application : IApplication, IWorkbooks
    {
        public string CSVSeparator { get; set; } = ",";
        public IWorkbooks Workbooks => this;

        public IWorkbook Open(string filename, ExcelOpenType openType)
        {
            string ext = Path.GetExtension(filename).ToLowerInvariant();
            if (ext == ".csv" || ext == ".txt")
            {
                var cells = Csv.Parse(ReadText(filename), string.IsNullOrEmpty(CSVSeparator) ? "," : CSVSeparator);
                return new Workbook(new[] { new Worksheet(Path.GetFileNameWithoutExtension(filename), cells) });
            }
            return new Workbook(ReadExcel(filename));
        }

        // UTF-8 or what a byte order mark says; text that is not valid UTF-8 is taken as Windows-1252.
        static string ReadText(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            try
            {
                using (var reader = new StreamReader(new MemoryStream(bytes), new UTF8Encoding(false, true), true))
                    return reader.ReadToEnd();
            }
            catch (DecoderFallbackException)
            {
                return Codepages.Windows1252.GetString(bytes);
            }
        }

        // Every sheet of an .xls or .xlsx file (the format is told from the content).
        static List<Worksheet> ReadExcel(string path)
        {
            Codepages.Register();
            var sheets = new List<Worksheet>();
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    var cells = new List<string[]>();
                    while (reader.Read())
                    {
                        var row = new string[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = CellText(reader.GetValue(i));
                        cells.Add(row);
                    }
                    sheets.Add(new Worksheet(reader.Name, cells));
                } while (reader.NextResult());
            }
            return sheets;
        }

        static string CellText(object value)
        {
            switch (value)
            {
                case null: return "";
                case DateTime d: return d.TimeOfDay == TimeSpan.Zero ? d.ToShortDateString() : d.ToString(CultureInfo.CurrentCulture);
                case double n: return n.ToString(CultureInfo.CurrentCulture);
                default: return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }
    }

    internal static class Codepages
    {
        static bool registered;

        public static void Register()
        {
            if (!registered) Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            registered = true;
        }

        public static Encoding Windows1252
        {
            get { Register(); return Encoding.GetEncoding(1252); }
        }
    }

    internal static class Csv
    {
        // Splits CSV text into rows of fields; quoted fields may hold separators, line breaks and "" for a quote.
        public static List<string[]> Parse(string text, string separator)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, fieldStart = true;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i += 2; }
                    else if (c == '"') { quoted = false; i++; }
                    else { field.Append(c); i++; }
                }
                else if (c == '"' && fieldStart) { quoted = true; fieldStart = false; i++; }
                else if (string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    row.Add(field.ToString()); field.Clear(); fieldStart = true;
                    i += separator.Length;
                }
                else if (c == '\r' || c == '\n')
                {
                    row.Add(field.ToString()); field.Clear(); fieldStart = true;
                    rows.Add(row.ToArray()); row.Clear();
                    i += c == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : 1;
                }
                else { field.Append(c); fieldStart = false; i++; }
            }
            if (!fieldStart || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }
            return rows;
        }
    }

    internal sealed class Workbook : IWorkbook, IWorksheets
    {
        readonly List<Worksheet> sheets;

        public Workbook(IEnumerable<Worksheet> sheets) { this.sheets = sheets.ToList(); }

        public IWorksheets Worksheets => this;
        /// <summary>
        /// ActiveSheet is always the first sheet, or null when there is none. Syncfusion returns
        /// the sheet that the file marks as active.
        /// </summary>
        public IWorksheet ActiveSheet => sheets.FirstOrDefault();
        public int Count => sheets.Count;
        public IWorksheet this[int index] => sheets[index];

        public IWorksheet this[string name] =>
            sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException("The workbook has no worksheet named '" + name + "'.");
    }

    internal sealed class Worksheet : IWorksheet
    {
        readonly List<string[]> cells;

        public Worksheet(string name, List<string[]> cells)
        {
            Name = name;
            this.cells = cells;
            // The used range is the box around all non-empty cells.
            int top = 0, left = int.MaxValue, bottom = 0, right = 0;
            for (int r = 0; r < cells.Count; r++)
                for (int c = 0; c < cells[r].Length; c++)
                {
                    if (string.IsNullOrEmpty(cells[r][c])) continue;
                    if (top == 0) top = r + 1;
                    bottom = r + 1;
                    left = Math.Min(left, c + 1);
                    right = Math.Max(right, c + 1);
                }
            UsedRange = top == 0 ? new Range(1, 1, 0, 0) : new Range(top, left, bottom, right);
        }

        public string Name { get; }
        public IRange UsedRange { get; }

        public IRange[] Rows => Enumerable.Range(UsedRange.Row, UsedRange.LastRow - UsedRange.Row + 1)
            .Select(r => (IRange)new Range(r, UsedRange.Column, r, UsedRange.LastColumn)).ToArray();

        string Cell(int row, int column) =>
            row <= cells.Count && column <= cells[row - 1].Length ? cells[row - 1][column - 1] ?? "" : "";

        public DataTable ExportDataTable(IRange range, ExcelExportDataTableOptions options)
        {
            var table = new DataTable(Name);
            bool header = options == ExcelExportDataTableOptions.ColumnNames;
            for (int c = range.Column; c <= range.LastColumn; c++)
            {
                string name = header ? Cell(range.Row, c).Trim() : "";
                if (name == "") name = "Column" + (c - range.Column + 1);
                string unique = name;
                for (int n = 2; table.Columns.Contains(unique); n++) unique = name + n;
                table.Columns.Add(unique, typeof(string));
            }
            for (int r = header ? range.Row + 1 : range.Row; r <= range.LastRow; r++)
            {
                var values = new object[table.Columns.Count];
                for (int c = 0; c < values.Length; c++) values[c] = Cell(r, range.Column + c);
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
