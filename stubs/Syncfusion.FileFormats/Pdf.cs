// Stands in for Syncfusion's file-format libraries: the Pdf and DocToPDF parts (a Word document's text laid out as PDF).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Wordprocessing;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;
using Syncfusion.DocIO.DLS;
using SharpDocument = PdfSharpCore.Pdf.PdfDocument;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        readonly SharpDocument document;

        internal PdfDocument(SharpDocument document) { this.document = document; }

        /// <summary>Writes the PDF; the file is closed when this returns.</summary>
        public void Save(string path)
        {
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                document.Save(file, false);
        }

        /// <summary>
        /// completely is ignored and the document is always disposed, whereas Syncfusion disposes
        /// it fully only when completely is true.
        /// </summary>
        public void Close(bool completely) => document.Dispose();
    }
}

namespace Syncfusion.DocToPDFConverter
{
    public class DocToPDFConverter
    {
        /// <summary>Lays out the document's paragraphs on A4 pages, word-wrapped, one font family.</summary>
        public Syncfusion.Pdf.PdfDocument ConvertToPDF(WordDocument document)
        {
            var pdf = new SharpDocument();
            var layout = new Layout(pdf);
            // Text is drawn in black only, and pictures are not drawn; Syncfusion's converter
            // keeps text colours and renders pictures.
            foreach (var paragraph in document.Paragraphs) layout.Add(paragraph);
            layout.Finish();
            return new Syncfusion.Pdf.PdfDocument(pdf);
        }
    }

    internal sealed class Layout
    {
        const double Margin = 72 * 2.5 / 2.54; // 2.5 cm
        static readonly Lazy<string> Family = new Lazy<string>(FindFamily);

        readonly SharpDocument pdf;
        XGraphics gfx;
        double y, width, bottom;

        public Layout(SharpDocument pdf)
        {
            this.pdf = pdf;
            NewPage();
        }

        // The first of a few common sans-serif families that the font resolver finds on this system.
        static string FindFamily()
        {
            if (!(GlobalFontSettings.FontResolver is FontResolver)) return "Arial";
            var probe = new FontResolver { NullIfFontNotFound = true };
            return new[] { "Arial", "DejaVu Sans", "Liberation Sans", "Noto Sans", "FreeSans" }
                .FirstOrDefault(f => probe.ResolveTypeface(f, false, false) != null) ?? probe.DefaultFontName;
        }

        void NewPage()
        {
            gfx?.Dispose();
            var page = pdf.AddPage();
            page.Size = PdfSharpCore.PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            y = Margin;
            width = page.Width.Point - 2 * Margin;
            bottom = page.Height.Point - Margin;
        }

        public void Add(Paragraph paragraph)
        {
            // Size, bold and italic come from the first run that has text and apply to the whole
            // paragraph. Syncfusion formats each run by its own properties. The font family is the
            // same for every paragraph.
            var run = WordDocument.OwnDescendants<Run>(paragraph).FirstOrDefault(r => r.GetFirstChild<Text>() != null);
            var props = run?.RunProperties;
            double size = double.TryParse(props?.FontSize?.Val?.Value, out double half) ? half / 2 : 11;
            var style = (On(props?.Bold) ? XFontStyle.Bold : 0) | (On(props?.Italic) ? XFontStyle.Italic : 0);
            var font = new XFont(Family.Value, size, style, new XPdfFontOptions(PdfSharpCore.Pdf.PdfFontEncoding.Unicode));
            double lineHeight = font.GetHeight();
            var align = paragraph.ParagraphProperties?.Justification?.Val?.Value;

            foreach (string line in Wrap(Text(paragraph), font))
            {
                if (y + lineHeight > bottom) NewPage();
                double w = gfx.MeasureString(line, font).Width, x = Margin;
                if (align == JustificationValues.Center) x += (width - w) / 2;
                else if (align == JustificationValues.Right || align == JustificationValues.End) x += width - w;
                gfx.DrawString(line, font, XBrushes.Black, x, y, XStringFormats.TopLeft);
                y += lineHeight;
            }
            y += size / 2; // space after the paragraph
        }

        public void Finish() => gfx.Dispose();

        static bool On(OnOffType flag) => flag != null && (flag.Val == null || flag.Val.Value);

        // The paragraph's text, with breaks as "\n" and tabs as spaces.
        static string Text(Paragraph paragraph)
        {
            var text = new StringBuilder();
            foreach (var e in WordDocument.OwnDescendants<DocumentFormat.OpenXml.OpenXmlElement>(paragraph))
            {
                if (e is Text t) text.Append(t.Text);
                else if (e is Break || e is CarriageReturn) text.Append('\n');
                else if (e is TabChar) text.Append("    ");
            }
            return text.ToString();
        }

        // Greedy word wrap to the text width; a word wider than a line is split.
        IEnumerable<string> Wrap(string text, XFont font)
        {
            foreach (string segment in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                string line = "";
                foreach (string word in segment.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (Fits(candidate, font)) { line = candidate; continue; }
                    if (line.Length > 0) yield return line;
                    line = word;
                    while (!Fits(line, font))
                    {
                        int n = line.Length - 1;
                        while (n > 1 && !Fits(line.Substring(0, n), font)) n--;
                        yield return line.Substring(0, n);
                        line = line.Substring(n);
                    }
                }
                yield return line;
            }
        }

        bool Fits(string s, XFont font) => s.Length <= 1 || gfx.MeasureString(s, font).Width <= width;
    }
}
