/*
 * A WPF window that hosts a rich-text editor and a ribbon for composing a document used as a PDF
 * template. Loading puts a chosen file into the editor. Saving asks for a PDF name, strips
 * characters from it, writes the editor content to a fixed PDF_Template.docx under the local
 * application data folder and closes the window with DialogResult true, leaving the cleaned name
 * in PDFName for the caller. The preview writes the same template, converts it to Vorschau.pdf and
 * opens that file. Ribbon_Loaded wires the ribbon controls, which share one ListViewModel and the
 * CloseDropDown helper; all user-facing text follows LANG_DE.
 */
namespace PersonalOfficeMailer
{
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using Syncfusion.Windows.Controls.RichTextBoxAdv;
    using Syncfusion.Windows.Tools.Controls;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;

    public partial class PdfComposerWindow : MetroWindow
    {
        /// <summary>
        /// Read by the caller after the window closes. It stays empty until SaveDOC_Click runs, and
        /// after cleaning it can still be empty.
        /// </summary>
        public string PDFName = "";
        /// <summary>
        /// Picks German or English for filters, dialogs and prompts; it is decided once, in the
        /// constructor.
        /// </summary>
        private bool LANG_DE = true;

        public PdfComposerWindow()
        {
            InitializeComponent();
            // This checks CurrentCulture, not CurrentUICulture, so a German number format with an
            // English interface still gives German text.
            if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName != "de")
            {
                LANG_DE = false;
            }
        }

        /// <summary>
        /// Turns the picker's zero-based cell into one-based row and column counts, so cell (0, 2)
        /// gives { 1, 3 }: one row, three columns. The result becomes the picker's command
        /// parameter, and then its drop-down closes.
        /// </summary>
        private void TablePicker_Click(object sender, RoutedEventArgs e)
        {
            if (this.richTextBoxAdv != null && sender is TablePickerUI)
            {
                TablePickerUI ui = sender as TablePickerUI;
                ui.CommandParameter = new int[] { ui.SelectedCell.Row + 1, ui.SelectedCell.Column + 1 };
                this.CloseDropDown(ui.Parent);
            }
        }

        private async void LoadDOC_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (LANG_DE)
            {
                dlg.Filter = "Word Dokument (*.docx)|*.docx|Word 97-2003 Dokument (*.doc)|*.doc|HTML Datei (*.htm;*.html)|*.htm;*.html|Rich Text Format Dokument (*.rtf)|*.rtf|Text Dokument (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            }
            else
            {
                dlg.Filter = "Word files (*.docx)|*.docx|Word 97-2003 files (*.doc)|*.doc|HTML files (*.htm;*.html)|*.htm;*.html|Rich Text Format (*.rtf)|*.rtf|Text file (*.txt)|*.txt|all files (*.*)|*.*";
            }

            if (dlg.ShowDialog() == true)
            {
                // The name is checked again because the file can vanish between the dialog and the
                // load.
                if (dlg.FileName != "" && File.Exists(dlg.FileName))
                {
                    try
                    {
                        // Load replaces the whole editor content. The title is set only after the
                        // load succeeds, so a failed load leaves the old title.
                        this.richTextBoxAdv.Load(dlg.FileName);
                        this.richTextBoxAdv.DocumentTitle = dlg.FileName;
                    }
                    catch (Exception ex)
                    {
                        MetroDialogSettings MDS = new MetroDialogSettings()
                        {
                            AnimateShow = true,
                            AnimateHide = true,
                            AffirmativeButtonText = "OK"
                        };

                        if (LANG_DE)
                        {
                            // The exception text is appended to the message as it comes, in
                            // whatever language the library reports it.
                            await DialogManager.ShowMessageAsync(this, "Fehler!", "Das Dokument konnte nicht geladen werden. " + ex.Message, MessageDialogStyle.Affirmative, MDS);
                        }
                        else
                        {
                            await DialogManager.ShowMessageAsync(this, "Error!", "The document could not be loaded. " + ex.Message, MessageDialogStyle.Affirmative, MDS);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the clicked item's header text at the selection as plain text. The sender must
        /// be a MenuItem with a non-null Header.
        /// </summary>
        public void mItem3_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            richTextBoxAdv.Selection.InsertText(item.Header.ToString());
        }

        private void Ribbon_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the ribbon's own context menu from opening.
            e.Handled = true;
        }

        private async void SaveDOC_Click(object sender, RoutedEventArgs e)
        {
            // ShowInputAsync returns null when the dialog is cancelled.
            string result = await DialogManager.ShowInputAsync(this, LANG_DE ? "Name der PDF Datei? Sie können auch [Textfelder] verwenden." : "Name of the PDF file? You can also use [text fields].", "Name:");

            if (result == null)
            {
                // A cancel leaves PDFName, the template file and DialogResult unchanged, so the
                // window stays open.
                return;
            }

            PDFName = result;

            // The name keeps only letters, digits, spaces, parentheses, square brackets,
            // underscores and hyphens, so [text fields] such as [Straße] stay for the send loop to
            // replace. For example "Rechnung [Name].pdf" becomes "Rechnung [Name]pdf". An input
            // made only of other characters leaves an empty name.
            Regex rgx = new Regex("(?:[^\\p{L}0-9 ()_\\[\\]-])", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            PDFName = rgx.Replace(PDFName, string.Empty);

            // The template is overwritten on each save at the same fixed path, which the preview
            // also uses.
            richTextBoxAdv.Save(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CyvaTec\\PersonalOfficeMailer\\PDF_Template.docx");

            // Setting DialogResult closes a window opened with ShowDialog and hands true back to
            // the caller.
            this.DialogResult = true;

            return;
        }

        private async void Vorschau_Click(object sender, RoutedEventArgs e)
        {
            // The editor is saved first so that the preview shows its current content and not an
            // older template.
            richTextBoxAdv.Save(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CyvaTec\\PersonalOfficeMailer\\PDF_Template.docx");
            Syncfusion.DocIO.DLS.WordDocument document = new Syncfusion.DocIO.DLS.WordDocument(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CyvaTec\\PersonalOfficeMailer\\PDF_Template.docx");
            // Charts in the document are turned into images so they appear in the converted PDF.
            document.ChartToImageConverter = new Syncfusion.OfficeChartToImageConverter.ChartToImageConverter();
            Syncfusion.Pdf.PdfDocument pdfDocument = new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document);
            try
            {
                pdfDocument.Save(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CyvaTec\\PersonalOfficeMailer\\Vorschau.pdf");
            }
            catch (IOException ex)
            {
                // The previous preview may still be open and locked in the viewer.
                await DialogManager.ShowMessageAsync(this, LANG_DE ? "Fehler!" : "Error!", (LANG_DE ? "Die Vorschau konnte nicht gespeichert werden. " : "The preview could not be saved. ") + ex.Message);
                return;
            }
            finally
            {
                // The finally block runs even after the early return in the catch, so both
                // documents are closed on every path once the conversion has succeeded.
                pdfDocument.Close(true);
                document.Close();
            }
            // The saved preview path is passed to Process.Start to open it in a viewer.
            Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CyvaTec\\PersonalOfficeMailer\\Vorschau.pdf");
        }

        private void IncreaseFontSizeButton_Click(object sender, RoutedEventArgs e)
        {
            double[] fontSizeSource = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 26, 28, 36, 48, 72, 96 };
            if (this.richTextBoxAdv != null)
            {
                // At or beyond the largest list size (96) the size grows by 10 with no upper
                // bound, so 96 becomes 106. Because of this early return, the step to the next combo
                // index below never runs past the last one.
                if (this.richTextBoxAdv.Selection.CharacterFormat.FontSize >= fontSizeSource[fontSizeSource.Length - 1])
                {
                    this.richTextBoxAdv.Selection.CharacterFormat.FontSize += 10;
                    return;
                }
                // A negative index means the combo box has no matching entry, as for a size of 13
                // that is not in the list.
                if (fontSizeComboBox.SelectedIndex < 0)
                {
                    // A size below 1 jumps straight to the smallest list size, 8.
                    if (this.richTextBoxAdv.Selection.CharacterFormat.FontSize < 1)
                    {
                        this.richTextBoxAdv.Selection.CharacterFormat.FontSize = 8;
                        return;
                    }
                    // Sizes from 1 up to below 8 grow by one point, so 5 becomes 6.
                    if (this.richTextBoxAdv.Selection.CharacterFormat.FontSize < 8)
                    {
                        this.richTextBoxAdv.Selection.CharacterFormat.FontSize += 1;
                        return;
                    }

                    // This takes the next list size above the current one, so 13 becomes 14 and 23
                    // becomes 24.
                    this.richTextBoxAdv.Selection.CharacterFormat.FontSize = fontSizeSource.First(d => d > this.richTextBoxAdv.Selection.CharacterFormat.FontSize);
                    return;
                }
                // With a list size selected, the index moves to the next entry, so index 4 (12)
                // becomes index 5 (14). This branch changes only the combo index, so the combo
                // list must stay in the same order as fontSizeSource.
                this.fontSizeComboBox.SelectedIndex += 1;
            }
        }

        private void DecreaseFontSizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.richTextBoxAdv != null)
            {
                // Sizes of 1 or less are left unchanged, so the size never drops to zero or below.
                if (this.richTextBoxAdv.Selection.CharacterFormat.FontSize - 1 <= 0)
                    return;

                double[] fontSizeSource = { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 26, 28, 36, 48, 72, 96 };
                // With a list size selected past the first one, the index steps back, so 14 (index
                // 5) becomes 12. At index 0 (8) the code falls through to the one-point step.
                if (fontSizeComboBox.SelectedIndex > 0)
                {
                    this.fontSizeComboBox.SelectedIndex -= 1;
                    return;
                }
                // At 8 or below the size shrinks by one point, so 8 becomes 7 and 3 becomes 2.
                if (this.richTextBoxAdv.Selection.CharacterFormat.FontSize <= 8)
                {
                    this.richTextBoxAdv.Selection.CharacterFormat.FontSize -= 1;
                    return;
                }
                // Only sizes above 106 shrink by 10, so 116 becomes 106. A size of 106 itself goes
                // to the list step below and becomes 96.
                if (this.richTextBoxAdv.Selection.CharacterFormat.FontSize - 10 > fontSizeSource[fontSizeSource.Length - 1])
                {
                    this.richTextBoxAdv.Selection.CharacterFormat.FontSize -= 10;
                    return;
                }
                // This takes the next list size below the current one, so 13 becomes 12, 23
                // becomes 20 and 100 becomes 96.
                this.richTextBoxAdv.Selection.CharacterFormat.FontSize = fontSizeSource.Last(d => d < this.richTextBoxAdv.Selection.CharacterFormat.FontSize);
            }
        }

        /// <summary>
        /// Toggles bullets for the caret's paragraph. Anything that is not already a bullet list,
        /// such as "_Numbering_LowRoman", becomes "_Bullet_Dot", while any bullet style, such as
        /// "_Bullet_Square", becomes "NoList". The empty-string check comes first so StartsWith
        /// never runs on null.
        /// </summary>
        private void BulletedListSplitButton_Click(object sender, RoutedEventArgs e)
        {
            ListViewModel listViewModel = (sender as FrameworkElement).DataContext as ListViewModel;
            if (string.IsNullOrEmpty(listViewModel.ListName) || listViewModel.ListName == "NoList" || listViewModel.ListName == "Null" || !listViewModel.ListName.StartsWith("_Bullet"))
                listViewModel.ListName = "_Bullet_Dot";
            else
                listViewModel.ListName = "NoList";
        }

        /// <summary>
        /// Works like the bullet toggle: any non-numbered state becomes "_Numbering_Number_Dot",
        /// and any "_Numbering" style is removed with "NoList".
        /// </summary>
        private void NumberedListSplitButton_Click(object sender, RoutedEventArgs e)
        {
            ListViewModel listViewModel = (sender as FrameworkElement).DataContext as ListViewModel;
            if (string.IsNullOrEmpty(listViewModel.ListName) || listViewModel.ListName == "NoList" || listViewModel.ListName == "Null" || !listViewModel.ListName.StartsWith("_Numbering"))
                listViewModel.ListName = "_Numbering_Number_Dot";
            else
                listViewModel.ListName = "NoList";
        }

        private void Ribbon_Loaded(object sender, RoutedEventArgs e)
        {
            // The path resolves against the picker's data context, so it needs a context that
            // exposes Selection. Being two-way, a picked color is written to the selection and a
            // caret move updates the picker.
            this.fontColorPicker.SetBinding(ColorPickerPalette.ColorProperty, new Binding()
            {
                Path = new PropertyPath("Selection.CharacterFormat.FontColor"),
                Mode = BindingMode.TwoWay,
                Converter = new FontColorConverter()
            });
            // Each highlight button shares a handler that only closes its drop-down.
            this.noHighlightButton.Click += this.DropDownItem_Click;
            this.yellowHighlightButton.Click += this.DropDownItem_Click;
            this.brightGreenHighlightButton.Click += this.DropDownItem_Click;
            this.turquoiseHighlightButton.Click += this.DropDownItem_Click;
            this.pinkHighlightButton.Click += this.DropDownItem_Click;
            this.blueHighlightButton.Click += this.DropDownItem_Click;
            this.redHighlightButton.Click += this.DropDownItem_Click;
            this.darkBlueHighlightButton.Click += this.DropDownItem_Click;
            this.tealHighlightButton.Click += this.DropDownItem_Click;
            this.greenHighlightButton.Click += this.DropDownItem_Click;
            this.violetHighlightButton.Click += this.DropDownItem_Click;
            this.darkRedHighlightButton.Click += this.DropDownItem_Click;
            this.darkYellowHighlightButton.Click += this.DropDownItem_Click;
            this.darkGrayHighlightButton.Click += this.DropDownItem_Click;
            this.lightGrayHighlightButton.Click += this.DropDownItem_Click;
            this.blackHighlightButton.Click += this.DropDownItem_Click;
            if (this.fontFamilyComboBox != null)
                this.fontFamilyComboBox.ItemsSource = this.GetFontFamilySource();
            // This list must match fontSizeSource in the two size buttons, because they step the
            // combo index and read sizes from their own copy.
            if (this.fontSizeComboBox != null)
                this.fontSizeComboBox.ItemsSource = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 26, 28, 36, 48, 72, 96 };
            if (this.richTextBoxAdv != null)
                this.richTextBoxAdv.Focus();
            // List options are set up here, after the editor and ribbon controls exist.
            this.InitListOptions();
        }

        private void InitListOptions()
        {
            // One model serves every list button and both split buttons, so a change made through
            // any of them updates all their checked states.
            ListViewModel listViewModel = new ListViewModel(this.richTextBoxAdv);
            // Each list button is checked while the caret's paragraph has its list; clicking it
            // applies the list and closes the drop-down.
            Dictionary<ToggleButton, string> listButtons = new Dictionary<ToggleButton, string>()
            {
                { this.noBulletButton, "NoList" },
                { this.dotBulletButton, "_Bullet_Dot" },
                { this.circleBulletButton, "_Bullet_Circle" },
                { this.squareBulletButton, "_Bullet_Square" },
                { this.flowerBulletButton, "_Bullet_Flower" },
                { this.arrowBulletButton, "_Bullet_Arrow" },
                { this.tickBulletButton, "_Bullet_Tick" },
                { this.noNumberingButton, "NoList" },
                { this.numberDotNumberingButton, "_Numbering_Number_Dot" },
                { this.numberBraceNumberingButton, "_Numbering_Number_Brace" },
                { this.upRomanNumberingButton, "_Numbering_UpRoman" },
                { this.upLetterNumberingButton, "_Numbering_UpLetter" },
                { this.lowLetterBraceNumberingButton, "_Numbering_LowLetter_Brace" },
                { this.lowLetterDotNumberingButton, "_Numbering_LowLetter_Dot" },
                { this.lowRomanNumberingButton, "_Numbering_LowRoman" },
                { this.noListButton, "NoList" },
                { this.normalListButton, "_List_Normal" },
                { this.multilevelListButton, "_List_Multilevel" },
                { this.bulletedListButton, "_List_Bullet" }
            };
            // Each binding passes its button's list name as the converter parameter. Three buttons
            // share "NoList", so they are checked together.
            foreach (KeyValuePair<ToggleButton, string> listButton in listButtons)
            {
                listButton.Key.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
                {
                    Source = listViewModel,
                    Path = new PropertyPath("ListName"),
                    Converter = new ListToggleConverter(),
                    ConverterParameter = listButton.Value
                });
                listButton.Key.Click += this.DropDownItem_Click;
            }
            // The split-button handlers read this model back from their DataContext, so it must be
            // set before a click.
            this.bulletedListSplitButton.DataContext = listViewModel;
            this.bulletedListSplitButton.Click += this.BulletedListSplitButton_Click;
            this.numberedListSplitButton.DataContext = listViewModel;
            this.numberedListSplitButton.Click += this.NumberedListSplitButton_Click;
        }

        /// <summary>
        /// Font names come in the order Fonts.SystemFontFamilies enumerates them, with no sorting
        /// and no removal of duplicates.
        /// </summary>
        private List<string> GetFontFamilySource()
        {
            List<string> stringList = new List<string>();
            foreach (System.Windows.Media.FontFamily systemFontFamily in Fonts.SystemFontFamilies)
                stringList.Add(systemFontFamily.Source);
            return stringList;
        }

        private void DropDownItem_Click(object sender, RoutedEventArgs e)
        {
            // The walk starts at the item's parent, not at the item itself.
            this.CloseDropDown((sender as FrameworkElement).Parent);
        }

        /// <summary>
        /// Climbs the logical Parent chain until it reaches a DropDownButton or a SplitButton. Only
        /// a DropDownButton gets closed, so stopping at a SplitButton that is not a DropDownButton
        /// closes nothing. The starting element must sit inside one of the two, since each step
        /// casts to FrameworkElement.
        /// </summary>
        private void CloseDropDown(object obj)
        {
            while (!(obj is DropDownButton) && !(obj is SplitButton))
                obj = (obj as FrameworkElement).Parent;
            if (!(obj is DropDownButton))
                return;
            (obj as DropDownButton).IsDropDownOpen = false;
        }

        private void FontColorSplitButton_Click(object sender, RoutedEventArgs e)
        {
            // The split part reapplies the color most recently used in the picker, but only when
            // that entry is a solid brush.
            if (this.fontColorPicker != null && this.richTextBoxAdv != null && (this.fontColorPicker.RecentlyUsedCollection.Count > 0 && this.fontColorPicker.RecentlyUsedCollection[0].Color is SolidColorBrush))
            {
                this.richTextBoxAdv.Selection.CharacterFormat.FontColor = ((SolidColorBrush)this.fontColorPicker.RecentlyUsedCollection[0].Color).Color;
            }
            else
            {
                // With no usable recent color, the text falls back to opaque red (alpha 255, red
                // 255).
                this.richTextBoxAdv.Selection.CharacterFormat.FontColor = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
            }
        }

        private void HighlightColorSplitButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.richTextBoxAdv != null)
            {
                // Acts as a toggle: any highlight on the selection is removed, and no highlight
                // becomes yellow.
                if (this.richTextBoxAdv.Selection.CharacterFormat.HighlightColor != HighlightColor.NoColor)
                {
                    this.richTextBoxAdv.Selection.CharacterFormat.HighlightColor = HighlightColor.NoColor;
                    return;
                }
            }
            this.richTextBoxAdv.Selection.CharacterFormat.HighlightColor = HighlightColor.Yellow;
        }

        private void FontColorPicker_SelectedBrushChanged(object sender, SelectedBrushChangedEventArgs e)
        {
            // The picker's direct parent must be a SplitButton. A null parent only skips the
            // closing step.
            SplitButton splitButton = (SplitButton)this.fontColorPicker.Parent;
            if (splitButton == null)
                return;
            splitButton.IsDropDownOpen = false;
        }

        private async void InsertURL_Click(object sender, RoutedEventArgs e)
        {
            MetroDialogSettings MDS = new MetroDialogSettings()
            {
                AnimateShow = true,
                AnimateHide = true,
                AffirmativeButtonText = "OK",
                DefaultText = "https://"
            };

            // The two branches differ only in the dialog title.
            if (LANG_DE)
            {
                string url = await DialogManager.ShowInputAsync(this, "Bilddatei von URL einfügen", "URL (https:// http://)", MDS);

                if (url == null || url == "")
                {
                    return;
                }

                // The entered string goes to InsertPicture exactly as typed, with no further
                // check.
                this.richTextBoxAdv.Selection.InsertPicture(url);
            }
            else
            {
                string url = await DialogManager.ShowInputAsync(this, "Insert image from URL", "URL (https:// http://)", MDS);

                if (url == null || url == "")
                {
                    return;
                }

                this.richTextBoxAdv.Selection.InsertPicture(url);
            }
        }
    }
}
