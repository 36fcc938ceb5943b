// Stands in for Syncfusion's file-format libraries: the DocIO part (a .docx in memory, text replacement).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.OfficeChart
{
    /// <summary>Renders charts to images; charts are not rendered here.</summary>
    public interface IOfficeChartToImageConverter { }
}

namespace Syncfusion.OfficeChartToImageConverter
{
    public class ChartToImageConverter : Syncfusion.OfficeChart.IOfficeChartToImageConverter { }
}

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument
    {
        readonly MemoryStream stream;
        readonly WordprocessingDocument document;

        /// <summary>Reads a .docx into memory; the file itself is neither changed nor kept open.</summary>
        public WordDocument(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            stream = new MemoryStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
            document = WordprocessingDocument.Open(stream, true);
        }

        public Syncfusion.OfficeChart.IOfficeChartToImageConverter ChartToImageConverter { get; set; }

        /// <summary>All paragraphs of the body, those in table cells included, in reading order.</summary>
        internal IEnumerable<Paragraph> Paragraphs =>
            document.MainDocumentPart?.Document?.Body?.Descendants<Paragraph>() ?? Enumerable.Empty<Paragraph>();

        /// <summary>Replaces every occurrence in every paragraph, also across runs; returns the count.</summary>
        public int Replace(string given, string replace, bool matchCase, bool wholeWord)
        {
            if (string.IsNullOrEmpty(given)) return 0;
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int count = 0;
            foreach (var paragraph in Paragraphs.ToList())
            {
                var texts = OwnDescendants<Text>(paragraph).ToList();
                var starts = new int[texts.Count];
                var all = new StringBuilder();
                for (int i = 0; i < texts.Count; i++) { starts[i] = all.Length; all.Append(texts[i].Text); }
                string full = all.ToString();

                var matches = new List<int>();
                for (int at = full.IndexOf(given, comparison); at >= 0; at = full.IndexOf(given, at, comparison))
                {
                    if (wholeWord && (IsWordChar(full, at - 1) || IsWordChar(full, at + given.Length))) { at++; continue; }
                    matches.Add(at);
                    at += given.Length;
                }
                // From the last match back, so the offsets of earlier ones stay valid.
                for (int m = matches.Count - 1; m >= 0; m--)
                    ReplaceSpan(texts, starts, matches[m], matches[m] + given.Length, replace ?? "");
                count += matches.Count;
            }
            return count;
        }

        static void ReplaceSpan(List<Text> texts, int[] starts, int from, int to, string replacement)
        {
            int first = Array.FindLastIndex(starts, s => s <= from);
            int last = Array.FindLastIndex(starts, s => s < to);
            for (int i = first; i <= last; i++)
            {
                string t = texts[i].Text;
                string head = i == first ? t.Substring(0, from - starts[i]) + replacement : "";
                string tail = i == last ? t.Substring(to - starts[i]) : "";
                texts[i].Text = head + tail;
                texts[i].Space = SpaceProcessingModeValues.Preserve;
            }
        }

        static bool IsWordChar(string s, int i) => i >= 0 && i < s.Length && char.IsLetterOrDigit(s[i]);

        /// <summary>Elements of a paragraph, leaving out those of paragraphs nested in it (text boxes).</summary>
        internal static IEnumerable<T> OwnDescendants<T>(Paragraph paragraph) where T : OpenXmlElement =>
            paragraph.Descendants<T>().Where(e => e.Ancestors<Paragraph>().First() == paragraph);

        public void Close()
        {
            document.Dispose();
            stream.Dispose();
        }
    }
}
