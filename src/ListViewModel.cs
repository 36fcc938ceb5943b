using Syncfusion.Windows.Controls.RichTextBoxAdv;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// The list of the paragraph at the caret, for the bullet, numbering and list buttons. Setting
    /// ListName applies that list to the selected paragraphs; "NoList" removes it.
    /// </summary>
    public class ListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The lists that InitListOptions offers and their markers. WPF has no flower, arrow or
        /// tick marker and no "1)" style, so those show as box, "1." and "a." markers.
        /// </summary>
        private static readonly Dictionary<string, TextMarkerStyle> Listen = new Dictionary<string, TextMarkerStyle>
        {
            { "_Bullet_Dot", TextMarkerStyle.Disc },
            { "_Bullet_Circle", TextMarkerStyle.Circle },
            { "_Bullet_Square", TextMarkerStyle.Square },
            { "_Bullet_Flower", TextMarkerStyle.Box },
            { "_Bullet_Arrow", TextMarkerStyle.Box },
            { "_Bullet_Tick", TextMarkerStyle.Box },
            { "_Numbering_Number_Dot", TextMarkerStyle.Decimal },
            { "_Numbering_Number_Brace", TextMarkerStyle.Decimal },
            { "_Numbering_UpRoman", TextMarkerStyle.UpperRoman },
            { "_Numbering_UpLetter", TextMarkerStyle.UpperLatin },
            { "_Numbering_LowLetter_Brace", TextMarkerStyle.LowerLatin },
            { "_Numbering_LowLetter_Dot", TextMarkerStyle.LowerLatin },
            { "_Numbering_LowRoman", TextMarkerStyle.LowerRoman },
            { "_List_Normal", TextMarkerStyle.Decimal },
            { "_List_Multilevel", TextMarkerStyle.Decimal },
            { "_List_Bullet", TextMarkerStyle.Disc }
        };

        private readonly SfRichTextBoxAdv richTextBoxAdv;
        private string listName = "NoList";

        public event PropertyChangedEventHandler PropertyChanged;

        public ListViewModel(SfRichTextBoxAdv richTextBoxAdv)
        {
            this.richTextBoxAdv = richTextBoxAdv;
            // The buttons follow the paragraph at the caret.
            richTextBoxAdv.SelectionChanged += (sender, e) => SetListName(richTextBoxAdv.Selection.ListName ?? "NoList");
        }

        public string ListName
        {
            get { return listName; }
            set
            {
                TextMarkerStyle markerStyle;
                if (Listen.TryGetValue(value ?? "", out markerStyle))
                {
                    richTextBoxAdv.Selection.ApplyList(value, markerStyle);
                    SetListName(value);
                }
                else
                {
                    richTextBoxAdv.Selection.ApplyList(null, TextMarkerStyle.None);
                    SetListName("NoList");
                }
            }
        }

        private void SetListName(string name)
        {
            listName = name;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListName"));
        }
    }
}
