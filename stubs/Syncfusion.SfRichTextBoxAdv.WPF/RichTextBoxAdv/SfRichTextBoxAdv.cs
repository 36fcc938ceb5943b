// Stands in for Syncfusion's rich text box (SfRichTextBoxAdv): a plain editor on WPF's RichTextBox.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.RichTextBoxAdv")]

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    public enum LayoutType { Continuous, Pages }

    public enum FormatType { Docx, Doc, Rtf, Txt, Html }

    /// <summary>Raised by the HTML export for each picture; the handler may replace Source.</summary>
    public class ImageNodeVisitedEventArgs : EventArgs
    {
        public ImageNodeVisitedEventArgs(string source) { Source = source; }

        public string Source { get; set; }
    }

    public class HtmlImportExportSettings
    {
        public event EventHandler<ImageNodeVisitedEventArgs> ImageNodeVisited;

        // Gives the handler the picture's source and returns the one it leaves.
        internal string Visit(object sender, string source)
        {
            var handler = ImageNodeVisited;
            if (handler == null) return source;
            var args = new ImageNodeVisitedEventArgs(source);
            handler(sender, args);
            return args.Source ?? "";
        }
    }

    public partial class SfRichTextBoxAdv : RichTextBox
    {
        private readonly SelectionAdv selection;
        private LayoutType layoutType;
        private double zoomFactor = 100;

        public SfRichTextBoxAdv()
        {
            selection = new SelectionAdv(this);
            HtmlImportExportSettings = new HtmlImportExportSettings();
            DocumentTitle = "";
            FontFamily = new FontFamily("Calibri");
            FontSize = 11 * 96.0 / 72;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            SelectionChanged += (s, e) => selection.CharacterFormat.Refresh();
        }

        public new SelectionAdv Selection { get { return selection; } }

        internal TextSelection BaseSelection { get { return base.Selection; } }

        public HtmlImportExportSettings HtmlImportExportSettings { get; set; }

        public string DocumentTitle { get; set; }

        /// <summary>Pages gives the document an A4-like width and margins.</summary>
        public LayoutType LayoutType
        {
            get { return layoutType; }
            set { layoutType = value; ApplyLayout(); }
        }

        /// <summary>Zoom in per cent; 100 is normal size.</summary>
        public double ZoomFactor
        {
            get { return zoomFactor; }
            set
            {
                if (value <= 0) return;
                zoomFactor = value;
                LayoutTransform = value == 100 ? Transform.Identity : new ScaleTransform(value / 100, value / 100);
            }
        }

        public void ResetZooming() { ZoomFactor = 100; }

        /// <summary>Loads a file by its extension: .htm/.html, .docx, .rtf/.doc; anything else as text.</summary>
        public void Load(string path)
        {
            FlowDocument doc;
            switch (FormatOf(path))
            {
                case FormatType.Html:
                    doc = HtmlImport.Import(ReadText(File.ReadAllBytes(path)), Path.GetDirectoryName(Path.GetFullPath(path)));
                    break;
                case FormatType.Docx:
                    using (var stream = File.OpenRead(path)) doc = DocxFormat.Load(stream);
                    break;
                // A .doc path (FormatType.Doc) also reaches this branch and is read as RTF, unlike
                // Syncfusion's control, which reads .doc as a Word 97-2003 binary document.
                default:
                    doc = new FlowDocument();
                    using (var stream = File.OpenRead(path))
                        new TextRange(doc.ContentStart, doc.ContentEnd).Load(stream, FormatOf(path) == FormatType.Txt ? DataFormats.Text : DataFormats.Rtf);
                    break;
            }
            SetDocument(doc);
        }

        /// <summary>Saves by extension, as Load reads it.</summary>
        public void Save(string path)
        {
            File.WriteAllBytes(path, Export(FormatOf(path)));
        }

        /// <summary>Writes the document to the stream (HTML as UTF-8 without BOM) and leaves it open.</summary>
        public async Task SaveAsync(Stream stream, FormatType formatType)
        {
            byte[] bytes = Export(formatType);
            await stream.WriteAsync(bytes, 0, bytes.Length);
        }

        private byte[] Export(FormatType format)
        {
            switch (format)
            {
                case FormatType.Html:
                    var settings = HtmlImportExportSettings;
                    string html = HtmlExport.Export(Document, src => settings == null ? src : settings.Visit(this, src));
                    return new UTF8Encoding(false).GetBytes(html);
                case FormatType.Docx:
                    using (var ms = new MemoryStream())
                    {
                        DocxFormat.Save(Document, ms);
                        return ms.ToArray();
                    }
                // FormatType.Doc is written as RTF here, whereas Syncfusion's control writes the
                // Word 97-2003 binary format for it.
                default:
                    using (var ms = new MemoryStream())
                    {
                        new TextRange(Document.ContentStart, Document.ContentEnd).Save(ms, format == FormatType.Txt ? DataFormats.Text : DataFormats.Rtf);
                        return ms.ToArray();
                    }
            }
        }

        private static FormatType FormatOf(string path)
        {
            switch ((Path.GetExtension(path) ?? "").ToLowerInvariant())
            {
                case ".htm":
                case ".html": return FormatType.Html;
                case ".docx": return FormatType.Docx;
                case ".doc": return FormatType.Doc;
                case ".rtf": return FormatType.Rtf;
                default: return FormatType.Txt;
            }
        }

        // UTF-8 or a BOM's encoding; other bytes are read in the system's ANSI code page.
        private static string ReadText(byte[] bytes)
        {
            try
            {
                using (var reader = new StreamReader(new MemoryStream(bytes), new UTF8Encoding(false, true), true))
                    return reader.ReadToEnd();
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default.GetString(bytes);
            }
        }

        private void SetDocument(FlowDocument doc)
        {
            if (doc.Blocks.Count == 0) doc.Blocks.Add(new Paragraph());
            // Document is a WPF FlowDocument in this stub, whereas Syncfusion's control holds its
            // content in a DocumentAdv.
            Document = doc;
            ApplyLayout();
            CaretPosition = doc.ContentStart.GetInsertionPosition(LogicalDirection.Forward);
            selection.CharacterFormat.Refresh();
        }

        private void ApplyLayout()
        {
            if (Document == null) return;
            if (layoutType == LayoutType.Pages)
            {
                Document.PageWidth = 794;
                Document.PagePadding = new Thickness(76);
            }
            else
            {
                Document.ClearValue(FlowDocument.PageWidthProperty);
                Document.ClearValue(FlowDocument.PagePaddingProperty);
            }
        }

        // A position inside a paragraph at the caret, after deleting the selection.
        internal TextPointer InsertionPoint()
        {
            var sel = base.Selection;
            if (!sel.IsEmpty) sel.Text = "";
            var pos = sel.Start.GetInsertionPosition(LogicalDirection.Forward);
            if (pos.Paragraph != null) return pos;
            var p = new Paragraph();
            Document.Blocks.Add(p);
            return p.ContentStart;
        }

        internal void InsertPicture(string path)
        {
            var picture = Pictures.Create(path, double.NaN, double.NaN);
            var container = new InlineUIContainer(picture, InsertionPoint());
            CaretPosition = container.ElementEnd;
        }
    }
}
