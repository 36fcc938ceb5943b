// Stands in for Syncfusion's rich text box (SfRichTextBoxAdv): a tolerant HTML import.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    /// <summary>Reads HTML with a tag tokenizer (no XML parser), closing what the HTML leaves open.</summary>
    internal sealed class HtmlImport
    {
        // Comments, <!...> / <?...> and tags; quoted attribute values may hold '>'.
        private static readonly Regex TagPattern = new Regex(@"<!--.*?(?:-->|$)|<[!?][^>]*>?|<(/?)([a-zA-Z][\w:-]*)((?:=\s*""[^""]*""|=\s*'[^']*'|[^>""'])*)>?", RegexOptions.Singleline);
        private static readonly Regex AttributePattern = new Regex(@"([^\s=/>""']+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]*)))?");
        private static readonly string[] BlockTags = { "p", "div", "center", "blockquote", "pre", "h1", "h2", "h3", "h4", "h5", "h6" };
        private static readonly string[] InlineTags = { "b", "strong", "i", "em", "u", "ins", "font", "span", "a", "small", "big", "sub", "sup", "code", "s", "strike", "label" };
        private static readonly double[] FontSizes = { 7.5, 10, 12, 13.5, 18, 24, 36 };
        private static readonly double[] HeadingSizes = { 24, 18, 14, 12, 10, 8 };

        private sealed class Tag
        {
            public string Name;
            public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
            public string this[string key] { get { string v; return Attributes.TryGetValue(key, out v) ? v : null; } }
        }

        // The formatting an open tag adds; null keeps the outer value.
        private sealed class Format
        {
            public string Tag;
            public bool? Bold, Italic, Underline;
            public FontFamily Font;
            public double? Size;
            public Brush Foreground, Background;
            public TextAlignment? Align;
        }

        private readonly FlowDocument doc = new FlowDocument();
        private readonly string folder;
        private readonly List<Format> formats = new List<Format>();
        private readonly List<TextElement> containers = new List<TextElement>();   // open lists, items, tables, rows, cells
        private readonly List<int> depths = new List<int>();                        // formats open outside each container
        private readonly Dictionary<Table, Tag> tableTags = new Dictionary<Table, Tag>();
        private Paragraph paragraph;
        private bool lastSpace;
        private string skipUntil;

        private HtmlImport(string folder) { this.folder = folder; }

        /// <summary>Relative picture sources are resolved against folder.</summary>
        internal static FlowDocument Import(string html, string folder)
        {
            var import = new HtmlImport(folder);
            int at = 0;
            foreach (Match m in TagPattern.Matches(html))
            {
                import.Token(html.Substring(at, m.Index - at), null, false);
                at = m.Index + m.Length;
                if (!m.Groups[2].Success) continue;
                var tag = new Tag { Name = m.Groups[2].Value.ToLowerInvariant() };
                foreach (Match a in AttributePattern.Matches(m.Groups[3].Value))
                    tag.Attributes[a.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value);
                import.Token(null, tag, m.Groups[1].Length > 0);
            }
            import.Token(html.Substring(at), null, false);
            import.Close(0);
            return import.doc;
        }

        private void Token(string text, Tag tag, bool end)
        {
            if (skipUntil != null) { if (end && tag.Name == skipUntil) skipUntil = null; }
            else if (tag == null) Text(text);
            else if (end) End(tag.Name);
            else Start(tag);
        }

        // Whitespace collapses as in a browser; entities are decoded.
        private void Text(string raw)
        {
            string text = Regex.Replace(raw, "[ \t\r\n\f]+", " ");
            if (paragraph == null || lastSpace) text = text.TrimStart(' ');
            if (text.Length == 0) return;
            var run = new Run(WebUtility.HtmlDecode(text));
            foreach (var f in formats)
            {
                if (f.Bold.HasValue) run.FontWeight = f.Bold.Value ? FontWeights.Bold : FontWeights.Normal;
                if (f.Italic.HasValue) run.FontStyle = f.Italic.Value ? FontStyles.Italic : FontStyles.Normal;
                if (f.Underline.HasValue) run.TextDecorations = f.Underline.Value ? TextDecorations.Underline : null;
                if (f.Font != null) run.FontFamily = f.Font;
                if (f.Size.HasValue) run.FontSize = f.Size.Value * 96 / 72;
                if (f.Foreground != null) run.Foreground = f.Foreground;
                if (f.Background != null) run.Background = f.Background;
            }
            Paragraph().Inlines.Add(run);
            lastSpace = text.EndsWith(" ", StringComparison.Ordinal);
        }

        private void Start(Tag tag)
        {
            string name = tag.Name;
            switch (name)
            {
                case "script": case "style": case "title":
                    skipUntil = name;
                    return;
                case "br":
                    Paragraph().Inlines.Add(new LineBreak());
                    lastSpace = true;
                    return;
                case "img":
                    Picture(tag);
                    return;
                case "body":
                    var body = ReadFormat(tag);
                    if (body.Font != null) doc.FontFamily = body.Font;
                    if (body.Size.HasValue) doc.FontSize = body.Size.Value * 96 / 72;
                    if (body.Foreground != null) doc.Foreground = body.Foreground;
                    return;
                case "ul": case "ol":
                    var list = new List { MarkerStyle = Marker(tag) };
                    Blocks().Add(list);
                    Open(list);
                    return;
                case "li":
                    int owner = Index<List>();
                    if (owner < 0) return;
                    Close(owner + 1);
                    var item = new ListItem();
                    ((List)containers[owner]).ListItems.Add(item);
                    Open(item);
                    break;
                case "table":
                    var table = new Table { CellSpacing = 0 };
                    table.RowGroups.Add(new TableRowGroup());
                    tableTags[table] = tag;
                    Blocks().Add(table);
                    Open(table);
                    return;
                case "tr":
                    if (Index<Table>() >= 0) AddRow();
                    return;
                case "td": case "th":
                    if (Index<Table>() < 0) return;
                    if (Index<TableRow>() < Index<Table>()) AddRow();
                    else Close(Index<TableRow>() + 1);
                    AddCell(tag);
                    name = "td";
                    break;
                default:
                    if (BlockTags.Contains(name)) paragraph = null;
                    else if (!InlineTags.Contains(name)) return;
                    break;
            }
            var format = ReadFormat(tag);
            format.Tag = name;
            formats.Add(format);
        }

        private void End(string name)
        {
            switch (name)
            {
                case "ul": case "ol": Close(Index<List>()); break;
                case "li": Close(Index<ListItem>()); break;
                case "table": Close(Index<Table>()); break;
                case "tr": Close(Index<TableRow>()); break;
                case "td": case "th": Close(Index<TableCell>()); break;
                default:
                    if (BlockTags.Contains(name)) paragraph = null;
                    int index = formats.FindLastIndex(f => f.Tag == name);
                    if (index >= 0) formats.RemoveRange(index, formats.Count - index);
                    break;
            }
        }

        private int Index<T>() where T : TextElement
        {
            return containers.FindLastIndex(c => c is T);
        }

        private void Open(TextElement container)
        {
            paragraph = null;
            containers.Add(container);
            depths.Add(formats.Count);
        }

        // Closes the containers from index on, with the formats opened inside them; an empty item or cell gets a paragraph for the caret.
        private void Close(int index)
        {
            paragraph = null;
            if (index < 0 || index >= containers.Count) return;
            foreach (var c in containers.Skip(index))
            {
                var blocks = c is ListItem ? ((ListItem)c).Blocks : c is TableCell ? ((TableCell)c).Blocks : null;
                if (blocks != null && blocks.Count == 0) blocks.Add(new Paragraph());
            }
            formats.RemoveRange(depths[index], formats.Count - depths[index]);
            containers.RemoveRange(index, containers.Count - index);
            depths.RemoveRange(index, depths.Count - index);
        }

        private void AddRow()
        {
            int index = Index<Table>();
            Close(index + 1);
            var row = new TableRow();
            ((Table)containers[index]).RowGroups[0].Rows.Add(row);
            Open(row);
        }

        // Border and padding come from the cell's style, else from the table's border and cellpadding.
        private TableCell AddCell(Tag tag)
        {
            var table = tableTags[(Table)containers[Index<Table>()]];
            var css = Css(tag["style"]);
            double border = Number(Get(css, "border-width") ?? Get(css, "border")) ?? Number(table["border"]) ?? 1;
            double padding = Number(Get(css, "padding")) ?? Number(table["cellpadding"]) ?? 4;
            var cell = new TableCell { BorderBrush = Brushes.Black, BorderThickness = new Thickness(border), Padding = new Thickness(padding) };
            int span;
            if (int.TryParse(tag["colspan"], out span) && span > 1) cell.ColumnSpan = span;
            ((TableRow)containers.Last()).Cells.Add(cell);
            Open(cell);
            return cell;
        }

        // Where new blocks go; a missing list item, row or cell is made up.
        private BlockCollection Blocks()
        {
            var top = containers.LastOrDefault();
            if (top == null) return doc.Blocks;
            if (top is ListItem) return ((ListItem)top).Blocks;
            if (top is TableCell) return ((TableCell)top).Blocks;
            if (top is List)
            {
                var item = new ListItem();
                ((List)top).ListItems.Add(item);
                Open(item);
                return item.Blocks;
            }
            if (top is Table) AddRow();
            return AddCell(new Tag()).Blocks;
        }

        private Paragraph Paragraph()
        {
            if (paragraph != null) return paragraph;
            var blocks = Blocks();
            paragraph = new Paragraph();
            foreach (var f in formats)
                if (f.Align.HasValue) paragraph.TextAlignment = f.Align.Value;
            blocks.Add(paragraph);
            lastSpace = true;
            return paragraph;
        }

        private void Picture(Tag tag)
        {
            string src = tag["src"];
            if (string.IsNullOrWhiteSpace(src)) return;
            try
            {
                var image = Pictures.Create(Pictures.Resolve(src, folder), Number(tag["width"]) ?? double.NaN, Number(tag["height"]) ?? double.NaN);
                Paragraph().Inlines.Add(new InlineUIContainer(image));
                lastSpace = false;
            }
            catch (Exception e)
            {
                Debug.WriteLine("HTML import skips picture " + src + ": " + e.Message);
            }
        }

        private static Format ReadFormat(Tag tag)
        {
            string n = tag.Name, size = tag["size"], v;
            bool heading = n.Length == 2 && n[0] == 'h' && n[1] >= '1' && n[1] <= '6';
            var f = new Format
            {
                Bold = n == "b" || n == "strong" || n == "th" || heading ? true : (bool?)null,
                Italic = n == "i" || n == "em" ? true : (bool?)null,
                Underline = n == "u" || n == "ins" ? true : (bool?)null,
                Align = n == "center" ? TextAlignment.Center : Align(tag["align"]),
                Font = Font(tag["face"]),
                Foreground = Brush(tag["color"])
            };
            int number;
            if (n == "font" && size != null && char.IsDigit(size[0]) && int.TryParse(size, out number))
                f.Size = FontSizes[Math.Max(1, Math.Min(7, number)) - 1];
            if (heading) f.Size = HeadingSizes[n[1] - '1'];

            var css = Css(tag["style"]);
            if ((v = Get(css, "font-family")) != null) f.Font = Font(v);
            if ((v = Get(css, "font-size")) != null) f.Size = FontSize(v) ?? f.Size;
            if ((v = Get(css, "color")) != null) f.Foreground = Brush(v);
            if ((v = Get(css, "background-color") ?? Get(css, "background")) != null) f.Background = Brush(v);
            if ((v = Get(css, "font-weight")) != null) f.Bold = v.StartsWith("bold") || Number(v) >= 600;
            if ((v = Get(css, "font-style")) != null) f.Italic = v == "italic" || v == "oblique";
            if ((v = Get(css, "text-decoration") ?? Get(css, "text-decoration-line")) != null) f.Underline = v.Contains("underline");
            if ((v = Get(css, "text-align")) != null) f.Align = Align(v);
            return f;
        }

        // From list-style-type, or the type attribute ("1", "a", "A", "i", "I").
        private static TextMarkerStyle Marker(Tag tag)
        {
            var css = Css(tag["style"]);
            string type = Get(css, "list-style-type") ?? Get(css, "list-style") ?? tag["type"] ?? "";
            int letter = type.Length == 1 ? "1aAiI".IndexOf(type, StringComparison.Ordinal) : -1;
            if (letter >= 0) type = new[] { "decimal", "lower-alpha", "upper-alpha", "lower-roman", "upper-roman" }[letter];
            int index = Array.IndexOf(FlowContent.MarkerNames, type.Split(' ')[0].Replace("latin", "alpha"));
            return index >= 0 ? FlowContent.MarkerStyles[index] : tag.Name == "ol" ? TextMarkerStyle.Decimal : TextMarkerStyle.Disc;
        }

        // "a:b; c:d" as lower-case names and trimmed values.
        private static Dictionary<string, string> Css(string style)
        {
            var css = new Dictionary<string, string>();
            foreach (var declaration in (style ?? "").Split(';'))
            {
                int colon = declaration.IndexOf(':');
                if (colon > 0) css[declaration.Substring(0, colon).Trim().ToLowerInvariant()] = declaration.Substring(colon + 1).Replace("!important", "").Trim();
            }
            return css;
        }

        private static string Get(Dictionary<string, string> css, string name)
        {
            string value;
            return css.TryGetValue(name, out value) ? value : null;
        }

        // The leading number of "12", "1px" or "1.5pt solid".
        private static double? Number(string text)
        {
            var match = Regex.Match(text ?? "", @"^\s*(\d+(\.\d+)?)");
            return match.Success ? double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : (double?)null;
        }

        // A CSS font size in points: pt, px or a bare number of pixels.
        private static double? FontSize(string value)
        {
            string unit = Regex.Replace(value, @"[\d.\s]", "").ToLowerInvariant();
            return unit == "pt" ? Number(value) : unit == "px" || unit == "" ? Number(value) * 0.75 : null;
        }

        private static FontFamily Font(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : new FontFamily(value.Split(',')[0].Trim(' ', '"', '\''));
        }

        // #rgb, #rrggbb, rgb(r,g,b) or a colour name; transparent and unknown values give null.
        private static Brush Brush(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            try
            {
                var rgb = Regex.Match(value, @"rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)");
                var color = rgb.Success
                    ? Color.FromRgb(byte.Parse(rgb.Groups[1].Value), byte.Parse(rgb.Groups[2].Value), byte.Parse(rgb.Groups[3].Value))
                    : (Color)ColorConverter.ConvertFromString(value.Trim().Split(' ')[0]);
                return color.A == 0 ? null : new SolidColorBrush(color);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static TextAlignment? Align(string value)
        {
            switch ((value ?? "").Trim().ToLowerInvariant())
            {
                case "left": return TextAlignment.Left;
                case "center": return TextAlignment.Center;
                case "right": return TextAlignment.Right;
                case "justify": return TextAlignment.Justify;
                default: return null;
            }
        }
    }
}
