// Stands in for Syncfusion's rich text box (SfRichTextBoxAdv): its selection, character format and lists.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Highlight = Syncfusion.Windows.Controls.RichTextBoxAdv.HighlightColor;

namespace Syncfusion.Windows.Controls.RichTextBoxAdv
{
    public enum HighlightColor { NoColor, Yellow, BrightGreen, Turquoise, Pink, Blue, Red, DarkBlue, Teal, Green, Violet, DarkRed, DarkYellow, DarkGray, LightGray, Black }

    public class SelectionAdv
    {
        private readonly SfRichTextBoxAdv box;

        internal SelectionAdv(SfRichTextBoxAdv box)
        {
            this.box = box;
            CharacterFormat = new SelectionCharacterFormat(box);
        }

        public SelectionCharacterFormat CharacterFormat { get; private set; }

        /// <summary>The name given to ApplyList for the list at the caret; null outside a named list.</summary>
        public string ListName
        {
            get
            {
                var item = box.BaseSelection.Start.Paragraph?.Parent as ListItem;
                return item?.List?.Tag as string;
            }
        }

        /// <summary>Inserts the text at the caret, replacing the selection, and leaves the caret after it.</summary>
        public void InsertText(string text)
        {
            var sel = box.BaseSelection;
            sel.Text = text ?? "";
            sel.Select(sel.End, sel.End);
        }

        /// <summary>Inserts a local picture or one downloaded from an http(s) URL; a picture that cannot be had is skipped.</summary>
        public void InsertPicture(string urlOrPath)
        {
            try
            {
                box.InsertPicture(Pictures.Resolve(urlOrPath, null));
            }
            catch (Exception e)
            {
                Debug.WriteLine("InsertPicture: " + e.Message);
            }
        }

        /// <summary>
        /// Puts the selected paragraphs into a list with that marker, remembered under listName;
        /// a null name or TextMarkerStyle.None takes them out of their lists again.
        /// </summary>
        public void ApplyList(string listName, TextMarkerStyle markerStyle)
        {
            var sel = box.BaseSelection;
            var paragraphs = FlowContent.Paragraphs(box.Document.Blocks)
                .Where(p => p.ContentEnd.CompareTo(sel.Start) >= 0 && p.ContentStart.CompareTo(sel.End) <= 0).ToList();
            if (paragraphs.Count == 0) return;

            // Moving blocks loses the selection, so it is kept as offsets in its paragraphs.
            Paragraph p0 = sel.Start.Paragraph, p1 = sel.End.Paragraph;
            int o0 = p0 == null ? 0 : p0.ContentStart.GetOffsetToPosition(sel.Start);
            int o1 = p1 == null ? 0 : p1.ContentStart.GetOffsetToPosition(sel.End);

            box.BeginChange();
            try
            {
                foreach (var p in paragraphs)
                {
                    if (listName == null || markerStyle == TextMarkerStyle.None) Unlist(p);
                    else Enlist(p, listName, markerStyle);
                }
            }
            finally
            {
                box.EndChange();
            }
            if (p0 != null && p1 != null)
                sel.Select(p0.ContentStart.GetPositionAtOffset(o0) ?? p0.ContentStart, p1.ContentStart.GetPositionAtOffset(o1) ?? p1.ContentEnd);
            CharacterFormat.Refresh();
        }

        private static void Enlist(Paragraph p, string name, TextMarkerStyle style)
        {
            var item = p.Parent as ListItem;
            if (item != null)
            {
                item.List.MarkerStyle = style;
                item.List.Tag = name;
                return;
            }
            // Joins the list just before the paragraph when it has the same name.
            var blocks = p.SiblingBlocks;
            var list = p.PreviousBlock as List;
            if (list == null || !Equals(list.Tag, name))
            {
                list = new List { MarkerStyle = style, Tag = name };
                blocks.InsertBefore(p, list);
            }
            blocks.Remove(p);
            list.ListItems.Add(new ListItem(p));

            var next = list.NextBlock as List;
            if (next != null && Equals(next.Tag, name))
            {
                foreach (var moved in next.ListItems.ToList())
                {
                    next.ListItems.Remove(moved);
                    list.ListItems.Add(moved);
                }
                blocks.Remove(next);
            }
        }

        // Takes the paragraph's list item out of its list; the items after it form a second list.
        private static void Unlist(Paragraph p)
        {
            var item = p.Parent as ListItem;
            if (item == null) return;
            var list = item.List;
            var blocks = list.SiblingBlocks;
            var after = new List<ListItem>();
            for (var x = item.NextListItem; x != null; x = x.NextListItem) after.Add(x);

            list.ListItems.Remove(item);
            Block anchor = list;
            foreach (var block in item.Blocks.ToList())
            {
                item.Blocks.Remove(block);
                blocks.InsertAfter(anchor, block);
                anchor = block;
            }
            if (after.Count > 0)
            {
                var rest = new List { MarkerStyle = list.MarkerStyle, Tag = list.Tag };
                foreach (var x in after)
                {
                    list.ListItems.Remove(x);
                    rest.ListItems.Add(x);
                }
                blocks.InsertAfter(anchor, rest);
            }
            if (list.ListItems.Count == 0) blocks.Remove(list);
        }
    }

    /// <summary>The character format at the selection; values are null (FontSize 0) where it is mixed.</summary>
    public class SelectionCharacterFormat : INotifyPropertyChanged
    {
        // The colours of HighlightColor's values (NoColor has none).
        private static readonly Color[] HighlightColors =
        {
            Colors.Transparent, Colors.Yellow, Colors.Lime, Colors.Cyan, Colors.Magenta, Colors.Blue, Colors.Red, Colors.Navy,
            Colors.Teal, Colors.Green, Colors.Purple, Colors.Maroon, Colors.Olive, Colors.Gray, Colors.Silver, Colors.Black
        };

        private readonly SfRichTextBoxAdv box;

        internal SelectionCharacterFormat(SfRichTextBoxAdv box) { this.box = box; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Font size in points.</summary>
        public double FontSize
        {
            get
            {
                var value = Get(TextElement.FontSizeProperty);
                return value is double ? Math.Round((double)value * 72 / 96, 1) : 0;
            }
            set { if (value > 0 && value <= 1600) Set(TextElement.FontSizeProperty, value * 96 / 72); }
        }

        public Color? FontColor
        {
            get
            {
                var brush = Get(TextElement.ForegroundProperty) as SolidColorBrush;
                return brush == null ? (Color?)null : brush.Color;
            }
            set { if (value.HasValue) Set(TextElement.ForegroundProperty, new SolidColorBrush(value.Value)); }
        }

        /// <summary>The run background as the nearest highlight colour; NoColor where there is none.</summary>
        public HighlightColor? HighlightColor
        {
            get
            {
                var value = Get(TextElement.BackgroundProperty);
                if (value == DependencyProperty.UnsetValue) return null;
                return Nearest(FlowContent.ColorOf(value as Brush));
            }
            set
            {
                if (!value.HasValue) return;
                var h = value.Value;
                Set(TextElement.BackgroundProperty, h == Highlight.NoColor ? null : new SolidColorBrush(HighlightColors[(int)h]));
            }
        }

        public FontFamily FontFamily
        {
            get { return Get(TextElement.FontFamilyProperty) as FontFamily; }
            set { if (value != null) Set(TextElement.FontFamilyProperty, value); }
        }

        /// <summary>Tells bindings that every value may have changed.</summary>
        internal void Refresh()
        {
            var handler = PropertyChanged;
            if (handler == null) return;
            foreach (var name in new[] { "FontSize", "FontColor", "HighlightColor", "FontFamily" })
                handler(this, new PropertyChangedEventArgs(name));
        }

        private object Get(DependencyProperty property)
        {
            return box.BaseSelection.GetPropertyValue(property);
        }

        // On a bare caret WPF keeps the value for the next typed text.
        private void Set(DependencyProperty property, object value)
        {
            box.BaseSelection.ApplyPropertyValue(property, value);
            Refresh();
        }

        private static Highlight Nearest(Color? color)
        {
            if (!color.HasValue) return Highlight.NoColor;
            var c = color.Value;
            int best = 1, bestDistance = int.MaxValue;
            for (int i = 1; i < HighlightColors.Length; i++)
            {
                var h = HighlightColors[i];
                int distance = (c.R - h.R) * (c.R - h.R) + (c.G - h.G) * (c.G - h.G) + (c.B - h.B) * (c.B - h.B);
                if (distance < bestDistance) { best = i; bestDistance = distance; }
            }
            return (Highlight)best;
        }
    }
}
