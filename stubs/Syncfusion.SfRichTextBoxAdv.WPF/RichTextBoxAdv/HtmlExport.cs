// Stands in for Syncfusion's rich text box (SfRichTextBoxAdv): a plain HTML export.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    /// <summary>
    /// Writes paragraphs, lists, tables, styled spans and pictures. Only &lt; &gt; &amp; " become entities,
    /// so texts such as "[Straße]" stay findable; runs of one format are joined so "[Field]" stays whole.
    /// </summary>
    internal sealed class HtmlExport
    {
        private readonly StringBuilder html = new StringBuilder();
        private readonly Func<string, string> visitImage;
        private readonly RunFormat defaults;

        private HtmlExport(FlowDocument doc, Func<string, string> visitImage)
        {
            this.visitImage = visitImage;
            defaults = RunFormat.Of(doc);
        }

        /// <summary>visitImage gets each picture's file path and returns the src to write.</summary>
        internal static string Export(FlowDocument doc, Func<string, string> visitImage)
        {
            var export = new HtmlExport(doc, visitImage);
            var h = export.html;
            h.Append("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head>\n");
            h.Append("<body style=\"").Append(Css(export.defaults, null)).Append("\">\n");
            export.Blocks(doc.Blocks);
            h.Append("</body></html>\n");
            return h.ToString();
        }

        private void Blocks(IEnumerable<Block> blocks)
        {
            foreach (var block in blocks)
            {
                if (block is Paragraph)
                {
                    var p = (Paragraph)block;
                    var style = new List<string>();
                    if (p.TextAlignment != TextAlignment.Left) style.Add("text-align:" + p.TextAlignment.ToString().ToLowerInvariant());
                    if (!double.IsNaN(p.Margin.Top)) style.Add(string.Format(CultureInfo.InvariantCulture, "margin-top:{0}px;margin-bottom:{1}px", p.Margin.Top, p.Margin.Bottom));
                    html.Append(style.Count == 0 ? "<p>" : "<p style=\"" + string.Join(";", style) + "\">");
                    Inlines(p.Inlines);
                    html.Append("</p>\n");
                }
                else if (block is List)
                {
                    var list = (List)block;
                    string tag = list.MarkerStyle <= TextMarkerStyle.Box ? "ul" : "ol";
                    string marker = FlowContent.MarkerNames[Array.IndexOf(FlowContent.MarkerStyles, list.MarkerStyle)];
                    html.Append('<').Append(tag).Append(" style=\"list-style-type:").Append(marker).Append("\">\n");
                    foreach (var item in list.ListItems)
                    {
                        html.Append("<li>");
                        Compact(item.Blocks);
                        html.Append("</li>\n");
                    }
                    html.Append("</").Append(tag).Append(">\n");
                }
                else if (block is Table)
                {
                    html.Append("<table style=\"border-collapse:collapse\">\n");
                    foreach (var group in ((Table)block).RowGroups)
                        foreach (var row in group.Rows)
                        {
                            html.Append("<tr>");
                            foreach (var cell in row.Cells)
                            {
                                html.AppendFormat(CultureInfo.InvariantCulture, "<td style=\"border:{0}px solid #{1};padding:{2}px\"",
                                    cell.BorderThickness.Left, FlowContent.Hex(FlowContent.ColorOf(cell.BorderBrush) ?? System.Windows.Media.Colors.Black), cell.Padding.Left);
                                if (cell.ColumnSpan > 1) html.Append(" colspan=\"").Append(cell.ColumnSpan).Append('"');
                                html.Append('>');
                                Compact(cell.Blocks);
                                html.Append("</td>");
                            }
                            html.Append("</tr>\n");
                        }
                    html.Append("</table>\n");
                }
                else if (block is Section)
                    Blocks(((Section)block).Blocks);
                else if (block is BlockUIContainer && ((BlockUIContainer)block).Child is Image)
                {
                    html.Append("<p>");
                    Picture((Image)((BlockUIContainer)block).Child);
                    html.Append("</p>\n");
                }
            }
        }

        // A list item or cell holding one paragraph gets its content without <p>.
        private void Compact(BlockCollection blocks)
        {
            if (blocks.Count == 1 && blocks.FirstBlock is Paragraph) Inlines(((Paragraph)blocks.FirstBlock).Inlines);
            else Blocks(blocks);
        }

        private void Inlines(InlineCollection inlines)
        {
            var pieces = FlowContent.Pieces(inlines);
            if (pieces.Count == 0) html.Append("&nbsp;");
            foreach (var piece in pieces)
            {
                if (piece.Image != null) Picture(piece.Image);
                else if (piece.Format == null) html.Append("<br>");
                else
                {
                    string css = Css(piece.Format, defaults);
                    if (css.Length > 0) html.Append("<span style=\"").Append(css).Append("\">");
                    html.Append(Escape(piece.Text));
                    if (css.Length > 0) html.Append("</span>");
                }
            }
        }

        private void Picture(Image image)
        {
            html.Append("<img src=\"").Append(Escape(visitImage(Pictures.PathOf(image)))).Append('"');
            if (!double.IsNaN(image.Width)) html.Append(" width=\"").Append(Math.Round(image.Width)).Append('"');
            if (!double.IsNaN(image.Height)) html.Append(" height=\"").Append(Math.Round(image.Height)).Append('"');
            html.Append('>');
        }

        // The CSS of the format where it differs from the defaults (all of it without defaults).
        private static string Css(RunFormat f, RunFormat d)
        {
            var css = new List<string>();
            if (d == null || f.Font != d.Font) css.Add("font-family:" + f.Font);
            if (d == null || f.Size != d.Size) css.Add("font-size:" + f.Size.ToString("0.#", CultureInfo.InvariantCulture) + "pt");
            if (d == null ? f.Foreground != System.Windows.Media.Colors.Black : f.Foreground != d.Foreground) css.Add("color:#" + FlowContent.Hex(f.Foreground));
            if (f.Background.HasValue) css.Add("background-color:#" + FlowContent.Hex(f.Background.Value));
            if (f.Bold != (d != null && d.Bold)) css.Add(f.Bold ? "font-weight:bold" : "font-weight:normal");
            if (f.Italic != (d != null && d.Italic)) css.Add(f.Italic ? "font-style:italic" : "font-style:normal");
            if (f.Underline) css.Add("text-decoration:underline");
            return string.Join(";", css);
        }

        private static string Escape(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
