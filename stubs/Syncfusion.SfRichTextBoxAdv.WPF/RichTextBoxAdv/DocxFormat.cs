// Stands in for Syncfusion's rich text box (SfRichTextBoxAdv): .docx as paragraph text, through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    /// <summary>
    /// Writes one w:p per paragraph, list item and table cell (a list item starts with "• " or "n. ");
    /// its runs carry font, size, colour, shading, bold, italic and underline. Pictures are left out.
    /// </summary>
    internal static class DocxFormat
    {
        internal static void Save(FlowDocument doc, Stream stream)
        {
            var body = new W.Body();
            Blocks(doc.Blocks, body);
            using (var word = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                word.AddMainDocumentPart().Document = new W.Document(body);
                word.MainDocumentPart.Document.Save();
            }
        }

        private static void Blocks(IEnumerable<Block> blocks, W.Body body)
        {
            foreach (var block in blocks)
            {
                if (block is Paragraph) body.Append(Paragraph((Paragraph)block, null));
                else if (block is Section) Blocks(((Section)block).Blocks, body);
                else if (block is Table)
                {
                    foreach (var cell in ((Table)block).RowGroups.SelectMany(g => g.Rows).SelectMany(r => r.Cells))
                        Blocks(cell.Blocks, body);
                }
                else if (block is List)
                {
                    var list = (List)block;
                    int number = list.StartIndex;
                    foreach (var item in list.ListItems)
                    {
                        // Markers are written as literal text at the start of the first paragraph
                        // of an item, so Word sees plain paragraphs, not a numbered list. Letter
                        // and Roman styles also get decimal numbers here.
                        string marker = list.MarkerStyle == TextMarkerStyle.None ? null
                            : list.MarkerStyle <= TextMarkerStyle.Box ? "\u2022 " : number + ". ";
                        number++;
                        foreach (var inner in item.Blocks)
                        {
                            if (inner is Paragraph) body.Append(Paragraph((Paragraph)inner, marker));
                            else Blocks(new[] { inner }, body);
                            marker = null;
                        }
                    }
                }
            }
        }

        private static W.Paragraph Paragraph(Paragraph p, string marker)
        {
            var wp = new W.Paragraph();
            if (marker != null) wp.Append(Run(marker, RunFormat.Of(p)));
            foreach (var piece in FlowContent.Pieces(p.Inlines))
            {
                if (piece.Format != null) wp.Append(Run(piece.Text, piece.Format));
                else if (piece.Image == null) wp.Append(new W.Run(new W.Break()));
            }
            return wp;
        }

        private static W.Run Run(string text, RunFormat f)
        {
            var props = new W.RunProperties(new W.RunFonts { Ascii = f.Font, HighAnsi = f.Font, ComplexScript = f.Font });
            if (f.Bold) props.Append(new W.Bold());
            if (f.Italic) props.Append(new W.Italic());
            if (f.Foreground != Colors.Black) props.Append(new W.Color { Val = FlowContent.Hex(f.Foreground).ToUpperInvariant() });
            props.Append(new W.FontSize { Val = ((int)Math.Round(f.Size * 2)).ToString(CultureInfo.InvariantCulture) });
            if (f.Underline) props.Append(new W.Underline { Val = W.UnderlineValues.Single });
            if (f.Background.HasValue)
                props.Append(new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = FlowContent.Hex(f.Background.Value).ToUpperInvariant() });
            return new W.Run(props, new W.Text(text) { Space = SpaceProcessingModeValues.Preserve });
        }

        /// <summary>Reads each w:p (also in tables) as a paragraph of its text, tabs and breaks.</summary>
        internal static FlowDocument Load(Stream stream)
        {
            var doc = new FlowDocument();
            using (var word = WordprocessingDocument.Open(stream, false))
            {
                var body = word.MainDocumentPart?.Document?.Body;
                foreach (var wp in body == null ? Enumerable.Empty<W.Paragraph>() : body.Descendants<W.Paragraph>())
                {
                    var p = new Paragraph();
                    // Only text, tabs and breaks are kept. Run formatting, alignment, table
                    // structure and pictures are dropped, whereas SfRichTextBoxAdv keeps them when
                    // it opens a .docx.
                    foreach (var child in wp.Descendants<W.Run>().SelectMany(r => r.ChildElements))
                    {
                        if (child is W.Text) p.Inlines.Add(new Run(child.InnerText));
                        else if (child is W.TabChar) p.Inlines.Add(new Run("\t"));
                        else if (child is W.Break || child is W.CarriageReturn) p.Inlines.Add(new LineBreak());
                    }
                    doc.Blocks.Add(p);
                }
            }
            return doc;
        }
    }
}
