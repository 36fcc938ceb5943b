// Stands in for Syncfusion's rich text box (SfRichTextBoxAdv): document walking and pictures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    /// <summary>The effective character format of a run (or a document's defaults), sizes in points.</summary>
    internal sealed class RunFormat
    {
        public string Font;
        public double Size;
        public Color Foreground;
        public Color? Background;
        public bool Bold, Italic, Underline;

        internal static RunFormat Of(FrameworkContentElement e)
        {
            var f = new RunFormat
            {
                Font = ((FontFamily)e.GetValue(TextElement.FontFamilyProperty)).Source.Split(',')[0].Trim(),
                Size = Math.Round((double)e.GetValue(TextElement.FontSizeProperty) * 72 / 96, 1),
                Foreground = FlowContent.ColorOf((Brush)e.GetValue(TextElement.ForegroundProperty)) ?? Colors.Black,
                Bold = ((FontWeight)e.GetValue(TextElement.FontWeightProperty)).ToOpenTypeWeight() >= 600,
                Italic = (FontStyle)e.GetValue(TextElement.FontStyleProperty) != FontStyles.Normal
            };
            // Background and underline are not inherited, so the enclosing spans are asked too.
            for (var inline = e as Inline; inline != null; inline = inline.Parent as Inline)
            {
                f.Background = f.Background ?? FlowContent.ColorOf(inline.Background);
                if (inline.TextDecorations != null && inline.TextDecorations.Any(d => d.Location == TextDecorationLocation.Underline))
                    f.Underline = true;
            }
            return f;
        }

        internal bool Same(RunFormat o)
        {
            return Font == o.Font && Size == o.Size && Foreground == o.Foreground && Background == o.Background
                && Bold == o.Bold && Italic == o.Italic && Underline == o.Underline;
        }
    }

    /// <summary>A piece of a paragraph: text of one format, a line break or a picture.</summary>
    internal sealed class Piece
    {
        public string Text;
        public RunFormat Format;
        public Image Image;
    }

    internal static class FlowContent
    {
        // CSS list-style-type names of the marker styles (the first name of a style is written).
        internal static readonly string[] MarkerNames = { "disc", "circle", "square", "square", "none", "decimal", "lower-alpha", "upper-alpha", "lower-roman", "upper-roman" };
        internal static readonly TextMarkerStyle[] MarkerStyles =
        {
            TextMarkerStyle.Disc, TextMarkerStyle.Circle, TextMarkerStyle.Square, TextMarkerStyle.Box, TextMarkerStyle.None,
            TextMarkerStyle.Decimal, TextMarkerStyle.LowerLatin, TextMarkerStyle.UpperLatin, TextMarkerStyle.LowerRoman, TextMarkerStyle.UpperRoman
        };

        internal static Color? ColorOf(Brush brush)
        {
            var solid = brush as SolidColorBrush;
            return solid != null && solid.Color.A > 0 ? solid.Color : (Color?)null;
        }

        internal static string Hex(Color c)
        {
            return string.Format("{0:x2}{1:x2}{2:x2}", c.R, c.G, c.B);
        }

        /// <summary>All paragraphs in document order, also those in lists and table cells.</summary>
        internal static IEnumerable<Paragraph> Paragraphs(IEnumerable<Block> blocks)
        {
            foreach (var block in blocks)
            {
                IEnumerable<Paragraph> inner = Enumerable.Empty<Paragraph>();
                if (block is Paragraph) inner = new[] { (Paragraph)block };
                else if (block is List) inner = ((List)block).ListItems.SelectMany(i => Paragraphs(i.Blocks));
                else if (block is Section) inner = Paragraphs(((Section)block).Blocks);
                else if (block is Table)
                    inner = ((Table)block).RowGroups.SelectMany(g => g.Rows).SelectMany(r => r.Cells).SelectMany(c => Paragraphs(c.Blocks));
                foreach (var p in inner) yield return p;
            }
        }

        /// <summary>The paragraph's content with neighbouring runs of the same format joined, so "[Field]" texts stay whole.</summary>
        internal static List<Piece> Pieces(InlineCollection inlines)
        {
            var pieces = new List<Piece>();
            Collect(inlines, pieces);
            return pieces;
        }

        private static void Collect(InlineCollection inlines, List<Piece> pieces)
        {
            foreach (var inline in inlines)
            {
                var run = inline as Run;
                var container = inline as InlineUIContainer;
                if (run != null && !string.IsNullOrEmpty(run.Text))
                {
                    var format = RunFormat.Of(run);
                    var last = pieces.LastOrDefault();
                    if (last != null && last.Format != null && last.Format.Same(format)) last.Text += run.Text;
                    else pieces.Add(new Piece { Text = run.Text, Format = format });
                }
                else if (inline is Span) Collect(((Span)inline).Inlines, pieces);
                else if (inline is LineBreak) pieces.Add(new Piece());
                else if (container != null && container.Child is Image) pieces.Add(new Piece { Image = (Image)container.Child });
            }
        }
    }

    /// <summary>Pictures live in the document as Images whose Tag is their absolute local file path.</summary>
    internal static class Pictures
    {
        private static readonly string[] Extensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".ico" };

        private static string Folder { get { return Path.Combine(Path.GetTempPath(), "SfRichTextBoxAdv"); } }

        internal static Image Create(string path, double width, double height)
        {
            var bitmap = new BitmapImage();
            using (var stream = File.OpenRead(path))
            {
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            return new Image
            {
                Source = bitmap,
                Tag = path,
                Width = width,
                Height = height,
                Stretch = Stretch.Uniform,
                StretchDirection = StretchDirection.DownOnly
            };
        }

        /// <summary>The picture's file; one without (e.g. pasted) is written to a temporary PNG first.</summary>
        internal static string PathOf(Image image)
        {
            var path = image.Tag as string;
            var bitmap = image.Source as BitmapSource;
            if (path != null || bitmap == null) return path ?? "";
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            path = NewFile(".png");
            using (var stream = File.Create(path)) encoder.Save(stream);
            image.Tag = path;
            return path;
        }

        /// <summary>Turns a path, file: URI, http(s) URL or data: URI into an absolute local file path.</summary>
        internal static string Resolve(string source, string baseFolder)
        {
            source = source.Trim();
            if (source.StartsWith("data:", StringComparison.OrdinalIgnoreCase)) return FromDataUri(source);
            if (source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return Download(source);
            if (source.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return new Uri(source).LocalPath;
            if (Path.IsPathRooted(source)) return Path.GetFullPath(source);
            var relative = Uri.UnescapeDataString(source).Replace('/', Path.DirectorySeparatorChar);
            return Path.GetFullPath(Path.Combine(baseFolder ?? Environment.CurrentDirectory, relative));
        }

        private static string Download(string url)
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            using (var client = new WebClient())
            {
                byte[] data = client.DownloadData(url);
                string extension = Path.GetExtension(new Uri(url).AbsolutePath).ToLowerInvariant();
                return Write(data, Extensions.Contains(extension) ? extension : ExtensionOf(client.ResponseHeaders?[HttpResponseHeader.ContentType]));
            }
        }

        // data:[mime][;base64],payload
        private static string FromDataUri(string uri)
        {
            int comma = uri.IndexOf(',');
            string header = uri.Substring(5, Math.Max(0, comma - 5)), payload = Uri.UnescapeDataString(uri.Substring(comma + 1));
            byte[] data = header.EndsWith(";base64", StringComparison.OrdinalIgnoreCase) ? Convert.FromBase64String(payload) : Encoding.UTF8.GetBytes(payload);
            return Write(data, ExtensionOf(header));
        }

        // "image/jpeg; ..." gives ".jpg"; unknown types give ".png".
        private static string ExtensionOf(string mime)
        {
            string extension = "." + (mime ?? "").Split(';')[0].Trim().ToLowerInvariant().Replace("image/", "").Replace("jpeg", "jpg");
            return Extensions.Contains(extension) ? extension : ".png";
        }

        private static string Write(byte[] data, string extension)
        {
            string path = NewFile(extension);
            File.WriteAllBytes(path, data);
            return path;
        }

        private static string NewFile(string extension)
        {
            Directory.CreateDirectory(Folder);
            return Path.Combine(Folder, Guid.NewGuid().ToString("N") + extension);
        }
    }
}
