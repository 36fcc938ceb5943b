/*
 * Drives a WPF mail-merge window that sends one personalised HTML email per data row through
 * Outlook. Excel, CSV, Access or Outlook contacts are loaded into the shared DataTable Tabelle,
 * and each loader rebuilds the same [Column] placeholder menus and the recipient-column list. The
 * Syncfusion rich text editor holds the message; Btn_senden_Click fills its placeholders per row
 * and sends each mail, while ImageNodeVisitedEventHandler turns inline images into cid:
 * attachments during the HTML export. UpdateInfo enables sending only when data, recipient column,
 * subject, body and an Outlook account are present. Settings and registration data live in an XML
 * file in the local application data folder, and the last_* fields let a project be saved and
 * restored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Xml.Serialization;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Syncfusion.Windows.Controls.RichTextBoxAdv;
using Syncfusion.XlsIO;
using Microsoft.Office.Interop.Outlook;
using Syncfusion.DocToPDFConverter;
using Syncfusion.OfficeChart;
using Syncfusion.OfficeChartToImageConverter;
using Syncfusion.Pdf;
using Syncfusion.Windows.Tools.Controls;
using System.Data;
using System.Data.OleDb;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Data;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Exception = System.Exception;
using DropDownButton = Syncfusion.Windows.Tools.Controls.DropDownButton;
using SplitButton = Syncfusion.Windows.Tools.Controls.SplitButton;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    /// 

    public partial class MainWindow : MetroWindow
    {

        /// <summary>
        /// Full path of config.xml inside MyLocalAppData. MetroWindow_Closed writes it and
        /// LadeKonfiguration reads it back on the next start.
        /// </summary>
        private string Konfigurationsdatei;
        /// <summary>
        /// Per-user working folder under the local application data path. It holds config.xml,
        /// Exception.txt, report.htm, the PDF_Template.docx used for generated PDFs, and the PDFs
        /// built during a send run. The constructor creates it if it is absent.
        /// </summary>
        private string MyLocalAppData;
        private int last_table_index;  /// für Projektdatei
        /// <summary>
        /// Selects German or English for every message, label, dialog and file filter in the
        /// window. The constructor sets it to false when the current thread culture's two-letter
        /// language is anything other than "de".
        /// </summary>
        private Boolean LANG_DE = true;
        private int last_db_type;    /// 1 = Excel, 2 = CSV, 3 = ACCESS   ,  4 =   Outlook
        /// <summary>
        /// Used as the third group of the registration string that MetroWindow_Loaded and
        /// Btn_reg_Click compare against the entered numbers.
        /// </summary>
        private int PrgID = 4712;
        private string last_db = "";  /// Datenbank für Projektdatei
        private string last_table = "";  /// für Projektdatei
        private string last_doc = "";  /// für Projektdatei (bereits gespeichertes Dokument)
        /// <summary>
        /// Holds the settings in plain form while the window is open. The registration strings are
        /// encrypted only while MetroWindow_Closed writes them, and LadeKonfiguration decrypts them
        /// when it reads them back.
        /// </summary>
        private Config_Data Konfigurationsdaten;
        /// <summary>
        /// True until a registration check succeeds. While it is true, a send run stops after 20
        /// records and empties the loaded table.
        /// </summary>
        private Boolean SHARE = true;
        /// <summary>
        /// Switches the image rewriting in ImageNodeVisitedEventHandler on and off.
        /// Btn_senden_Click sets it before its HTML export and clears it at the end of the run, so
        /// other exports keep their image sources.
        /// </summary>
        private Boolean CID_ERSETZEN;
        /// <summary>
        /// Images found during the HTML export of one send run, each paired with the content ID
        /// written into the body. The list is cleared at the start of a run and then attached to
        /// every message of that run.
        /// </summary>
        private List<Bilddatei> Bildliste = new List<Bilddatei>();
        /// <summary>
        /// SMTP addresses of the Outlook session accounts. MetroWindow_Loaded fills it, and it
        /// serves as the item source of CB_Outlook.
        /// </summary>
        private List<string> Outlookkonten = new List<string>();
        private DataTable Tabelle;  //Tabelle, in der die CSV oder XLS Datei geladen wird.
        /// <summary>
        /// Cancel flag of the send loop. It is true while idle. Btn_senden_Click sets it to false
        /// at the start, and Btn_abbruch_Click, a missing attachment or a test send set it back to
        /// true, so the loop stops at its next check.
        /// </summary>
        private Boolean ABBRUCH;
        /// <summary>
        /// COM handle to Outlook. It stays null when the constructor cannot create it, and
        /// UpdateInfo reports that case.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application OutlookApp;
        private Boolean TEST;  // Wird auf true gesetzt, wenn als Test an sich selbst gesendet wird

        public MainWindow()
        {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
            // In this mode, closing the main window shuts down the whole application, whatever
            // other windows are still open.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
#pragma warning restore CS0618 // Typ oder Element ist veraltet

            // Registers the Syncfusion license. The call must come before InitializeComponent
            // creates any Syncfusion control.
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            Syncfusion.SfSkinManager.SfSkinManager.ApplyStylesOnApplication = true;
            // Routes unhandled exceptions from any thread of this domain to
            // GlobalExceptionHandler. That handler logs them and explains the shutdown when the
            // process is ending.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalExceptionHandler);

            // Starting state: no cid rewriting, no run in progress (the cancel flag reads true
            // while idle) and no test send.
            CID_ERSETZEN = false;
            ABBRUCH = true;
            TEST = false;

            // Creates the named controls. Every statement below that uses a control must stay
            // after this call.
            InitializeComponent();
            // The language is chosen once from the culture of the starting thread, and LANG_DE
            // drives all later text choices.
            if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName != "de")
            {
                LANG_DE = false;
            }
            if (!LANG_DE)
            {
                // Non-German cultures get the international homepage on the Homep link.
                Homep.NavigateUri = new Uri("https://www.mailer-vendor-intl.example/");
            }

            // A null type means no COM class is registered under this ProgID. The user is warned,
            // and the creation below is still attempted.
            if (Type.GetTypeFromProgID("Outlook.Application") == null)
            {
                if (LANG_DE)
                {
                    MessageBox.Show("Fehler: Personal Office Mailer konnte nicht auf Outlook zugreifen. Outlook ist möglicherweise nicht installiert. " +
                                "Bitte installieren Sie Outlook oder nutzen Sie alternativ Personal Mailer (http://www.mailer-vendor.example/) ");
                }
                else
                {
                    MessageBox.Show("Error: Personal Office Mailer could not access Outlook. Outlook may not be installed. " +
                                "Please install Outlook or alternatively use Personal Mailer (http://www.mailer-vendor.example/)");
                }
            }
            // Starting or attaching to Outlook through COM can throw. On failure OutlookApp stays
            // null, the exception text is shown, and the window still opens, with UpdateInfo later
            // listing Outlook as unavailable.
            try
            {
                if (OutlookApp == null)
                {
                    OutlookApp = new Microsoft.Office.Interop.Outlook.Application();
                }

            }
            catch (Exception e)
            {
                if (LANG_DE)
                {
                    MessageBox.Show("Fehler: Personal Office Mailer konnte nicht auf Outlook zugreifen. Outlook ist möglicherweise nicht installiert. " +
                                "Bitte installieren Sie Outlook oder nutzen Sie alternativ Personal Mailer (http://www.mailer-vendor.example/) " + e.Message);
                }
                else
                {
                    MessageBox.Show("Error: Personal Office Mailer could not access Outlook. Outlook may not be installed. " +
                                "Please install Outlook or alternatively use Personal Mailer (http://www.mailer-vendor.example/)" + e.Message);
                }

            }

            Hauptfenster.Title += ".d";

            // Starts with an empty table so that UpdateInfo can read Rows.Count before any data
            // source is loaded.
            Tabelle = new DataTable();
            Konfigurationsdaten = new Config_Data();
            btn_abbruch.IsEnabled = false;
            // The folder name is fixed under the user's local application data path. Config,
            // report, template and PDF paths all build on it.
            MyLocalAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\CyvaTec\\PersonalOfficeMailer";
            Konfigurationsdatei = MyLocalAppData + "\\config.xml";

            // A failure to create the folder is swallowed here. A later write into the folder,
            // such as the config file on close, then fails at its own call.
            if (!Directory.Exists(MyLocalAppData))
            {
                try
                {
                    Directory.CreateDirectory(MyLocalAppData);
                }
                catch { }
            }
        }


        /// <summary>
        /// Records an unhandled exception in the log panel, on the console and in Exception.txt,
        /// replacing any earlier file. When the runtime reports that the process is terminating,
        /// the full text is copied to the clipboard and a message box explains the shutdown in the
        /// current language.
        /// </summary>
        void GlobalExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            tbLog.Inlines.Add(new Bold(new Run("GlobalException (" + e.Message + ")\n")));
            Console.WriteLine("GlobalException : " + e.Message);
            System.IO.File.WriteAllText(MyLocalAppData + "\\Exception.txt", e.ToString());
            if (args.IsTerminating)
            {
                // Copies the complete exception text, including the stack trace, so the user can
                // paste it into a mail.
                Clipboard.SetText(e.ToString());
                if (LANG_DE)
                {
                    MessageBox.Show("Das Programm muss nach einem Fehler leider beendet werden. Wir würden uns " +
                    "sehr freuen, wenn Sie sich mit folgender Fehlermeldung an info@mailer-vendor.example wenden würden: \n\n\n" + e.Message + "\n\n\n" +
                    "Eine erweiterte Fehlermeldung wurde bereits in die Zwischenablage kopiert und kann über 'Einfügen' in Ihrem E-Mail-Programm eingefügt werden.", "Fehler :-(");
                }
                else
                {
                    MessageBox.Show("Sorry, the program must be terminated after an error. We would appreciate " +
                    "if you contact info@mailer-vendor.example with the following error message: \n\n\n" + e.Message + "\n\n\n" +
                    "An extended error message has already been copied to the clipboard and can be pasted via 'Paste' in your email program.", "Error :-(");
                }
            }
        }


        /// <summary>
        /// Builds one line per missing prerequisite. Senden, Testmail and SaveProject are enabled
        /// only when nothing is missing, and the info text then shows a ready message instead. It
        /// also refreshes the pause text from the configured delay. It runs from the recipient and
        /// subject change handlers, the delay slider, MetroWindow_Loaded, LoadProject_Click and the
        /// end of a send run.
        /// </summary>
        private void UpdateInfo()        /// Statuszeile aktualisieren
        {
            string info = "";

            if (LANG_DE)
            {
                if (Tabelle.Rows.Count < 1)
                {
                    info += "- Es wurde bisher keine Datenbank gewählt\n";
                }
                // Entry 0 of CB_Empfaenger is the prompt text, so an index below 1 means no data
                // column has been chosen.
                if (CB_Empfaenger.SelectedIndex < 1)
                {
                    info += "- Sie haben die Datenspalte mit Ihren Emailadressen nicht gewählt\n";
                }
                if (TB_Betreff.Text == "")
                {
                    info += "- Der Betreff Ihrer Email fehlt\n";
                }
                if (richTextBoxAdv.Document == null)
                {
                    info += "- Ihre Email hat keinen Inhalt\n";
                }

                if (OutlookApp == null)
                {
                    info += "- Outlook nicht verfügbar. Alternative Software ohne Outlook: Personal Mailer (https://mailer-vendor.example)\n";
                }
                // CB_Outlook lists only accounts that have an SMTP address, so an empty list means
                // there is no usable sender.
                if (CB_Outlook.Items.IsEmpty)
                {
                    info += "- Kein Outlook Konto verfügbar. Bitte richten Sie zunächst unter Outlook ein Konto ein. Alternative Software ohne Outlook: Personal Mailer (https://mailer-vendor.example)\n";
                }
            }
            else
            {
                if (Tabelle.Rows.Count < 1)
                {
                    info += "- No database has been selected so far\n";
                }
                if (CB_Empfaenger.SelectedIndex < 1)
                {
                    info += "- You did not select the data column with your email addresses\n";
                }
                if (TB_Betreff.Text == "")
                {
                    info += "- The subject of your email is missing\n";
                }
                if (richTextBoxAdv.Document == null)
                {
                    info += "- Your email has no content\n";
                }
                if (OutlookApp == null)
                {
                    info += "- Outlook not available. Alternative software without Outlook: Personal Mailer (https://mailer-vendor-intl.example)\n";
                }
                if (CB_Outlook.Items.IsEmpty)
                {
                    info += "- Please first set up an account for sending emails under Outlook. Alternative software without Outlook: Personal Mailer (https://mailer-vendor-intl.example)\n";
                }
            }

            // An empty string means every check passed.
            if (info == "")
            {
                if (LANG_DE)
                {
                    info = "Ihre Emails können erstellt werden. Klicken Sie zum Start auf Senden";
                }
                else
                {
                    info = "Your emails can be created. Click on Start to start";
                }
                btn_senden.IsEnabled = true;
                btn_Testmail.IsEnabled = true;
                SaveProject.IsEnabled = true;
            }
            else
            {
                btn_senden.IsEnabled = false;
                btn_Testmail.IsEnabled = false;
                SaveProject.IsEnabled = false;
            }
            tbInfo.Text = info;

            if (LANG_DE)
            {
                // Delay is in seconds. A value of 0 means the messages go out back to back.
                if (Konfigurationsdaten.Delay == 0)
                {
                    PauseInfo.Text = "Keine Versandunterbrechnung";
                }
                else
                {
                    PauseInfo.Text = "Versandpause von " + Konfigurationsdaten.Delay.ToString() + " Sekunden nach jeder E-Mail";
                }
            }
            else
            {
                if (Konfigurationsdaten.Delay == 0)
                {
                    PauseInfo.Text = "No Transmission interruption";
                }
                else
                {
                    PauseInfo.Text = "Transmission interruption about " + Konfigurationsdaten.Delay.ToString() + " seconds after every email";
                }
            }

        }

        /// <summary>
        /// During the HTML export started by Btn_senden_Click, replaces each image source that is
        /// neither empty nor a data: URI with a cid: reference and records the original path in
        /// Bildliste. The send loop then attaches that file under the same content ID. While
        /// CID_ERSETZEN is false, sources pass through unchanged.
        /// </summary>
        public void ImageNodeVisitedEventHandler(object sender, ImageNodeVisitedEventArgs args)   // Image-Tags anpassen (für den Versand)                                                                         
        {
            if (CID_ERSETZEN)
            {
                string h;
                h = args.Source.ToString();
                if ((!h.StartsWith("data:")) && (h != ""))
                {

                    Bilddatei b = new Bilddatei();
                    b.Dateiname = args.Source.ToString();
                    // Numbering starts at 1 and follows the order in which the export visits
                    // images. For example, a third image named logo.png gets ix 3 and the ID
                    // image003.png@00133, and the body then refers to cid:image003.png@00133.
                    int ix = Bildliste.Count + 1;

                    // The ID is built from the prefix, the running index, the original file
                    // extension, @0013 and the index again. The index keeps IDs distinct within
                    // one run.
                    string cid = "image00" + ix.ToString() + Path.GetExtension(args.Source.ToString()) + "@0013" + ix.ToString();
                    b.ContentID = cid;

                    Bildliste.Add(b);

                    args.Source = "cid:" + cid;

                }
            }

        }


        /// <summary>
        /// Walks the accounts of the current Outlook session and returns the first whose
        /// SmtpAddress equals smtpAddress under string ==, which compares ordinally and with case.
        /// If no account matches, a plain Exception naming the address is thrown. The send loop
        /// passes the address selected in CB_Outlook, which MetroWindow_Loaded filled from this
        /// same account collection.
        /// </summary>
        public static Account GetAccountForEmailAddress(Microsoft.Office.Interop.Outlook.Application application, string smtpAddress)  // gibt eine Empfängeradresse für Outlook zurück
        {
            // Loop over the Accounts collection of the current Outlook session.
            foreach (Account account in application.Session.Accounts)
            {
                // When the e-mail address matches, return the account.
                if (account.SmtpAddress == smtpAddress)
                {
                    return account;
                }
            }
            throw new Exception(string.Format("No Account with SmtpAddress: {0} exists!", smtpAddress));
        }

        private void Ribbon_Loaded(object sender, RoutedEventArgs e)
        {
            // The tab's content is loaded again on every visit of the tab; the handlers and
            // bindings below are joined on the first visit only.
            ribbon.Loaded -= Ribbon_Loaded;
            // The two-way binding keeps the palette and the selected text's colour in step, with
            // FontColorConverter translating between the two kinds of value. The binding names no
            // Source, so it resolves against the picker's inherited DataContext.
            fontColorPicker.SetBinding(Syncfusion.Windows.Tools.Controls.ColorPickerPalette.ColorProperty, new Binding
            {
                Path = new PropertyPath("Selection.CharacterFormat.FontColor"),
                Mode = BindingMode.TwoWay,
                Converter = new FontColorConverter()
            });
            // The shared handler attached to each highlight item only closes the dropdown that
            // contains it.
            noHighlightButton.Click += DropDownItem_Click;
            yellowHighlightButton.Click += DropDownItem_Click;
            brightGreenHighlightButton.Click += DropDownItem_Click;
            turquoiseHighlightButton.Click += DropDownItem_Click;
            pinkHighlightButton.Click += DropDownItem_Click;
            blueHighlightButton.Click += DropDownItem_Click;
            redHighlightButton.Click += DropDownItem_Click;
            darkBlueHighlightButton.Click += DropDownItem_Click;
            tealHighlightButton.Click += DropDownItem_Click;
            greenHighlightButton.Click += DropDownItem_Click;
            violetHighlightButton.Click += DropDownItem_Click;
            darkRedHighlightButton.Click += DropDownItem_Click;
            darkYellowHighlightButton.Click += DropDownItem_Click;
            darkGrayHighlightButton.Click += DropDownItem_Click;
            lightGrayHighlightButton.Click += DropDownItem_Click;
            blackHighlightButton.Click += DropDownItem_Click;

            if (fontFamilyComboBox != null)
            {
                fontFamilyComboBox.ItemsSource = this.GetFontFamilySource();
            }
            if (fontSizeComboBox != null)
            {
                // The grow and shrink buttons use the same sixteen sizes. Keeping all three lists
                // equal keeps the combo indexes and the size steps in line.
                fontSizeComboBox.ItemsSource = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 26, 28, 36, 48, 72, 96 };
            }

            if (richTextBoxAdv != null)
            {
                richTextBoxAdv.Focus();
            }
            // This runs once per window, because the handler has detached itself above. A second
            // run would attach every list button's Click handler again.
            InitListOptions();
        }

        /// <summary>
        /// Applies the colour most recently chosen in the palette to the current selection. If
        /// there is no recent colour, or it is not a solid brush, the selection turns opaque red
        /// (alpha 255, red 255).
        /// </summary>
        private void FontColorSplitButton_Click(object sender, RoutedEventArgs e)
        {
            if (fontColorPicker != null && richTextBoxAdv != null && fontColorPicker.RecentlyUsedCollection.Count > 0
                && fontColorPicker.RecentlyUsedCollection[0].Color is SolidColorBrush)
            {
                richTextBoxAdv.Selection.CharacterFormat.FontColor = (fontColorPicker.RecentlyUsedCollection[0].Color as SolidColorBrush).Color;

            }
            else
            {
                richTextBoxAdv.Selection.CharacterFormat.FontColor = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
            }
        }


        /// <summary>
        /// Toggles the highlight: text with no highlight becomes yellow, and any other highlight is
        /// removed.
        /// </summary>
        private void HighlightColorSplitButton_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBoxAdv != null)
            {
                if (richTextBoxAdv.Selection.CharacterFormat.HighlightColor == HighlightColor.NoColor)
                {
                    richTextBoxAdv.Selection.CharacterFormat.HighlightColor = HighlightColor.Yellow;
                }
                else
                {
                    richTextBoxAdv.Selection.CharacterFormat.HighlightColor = HighlightColor.NoColor;
                }
            }
        }


        /// <summary>
        /// Turns the 0-based cell picked in the table grid into a 1-based pair of rows and columns
        /// and stores it as the picker's command parameter. For example, cell indexes row 1 and
        /// column 2 yield {2, 3}. The dropdown holding the picker is then closed.
        /// </summary>
        private void TablePicker_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBoxAdv != null && sender is TablePickerUI)
            {
                var item = sender as TablePickerUI;
                int[] colRow = new[] { item.SelectedCell.Row + 1, item.SelectedCell.Column + 1 };
                item.CommandParameter = colRow;
                this.CloseDropDown(item.Parent);
            }
        }

        private void DropDownItem_Click(object sender, RoutedEventArgs e)
        {
            // The sender's Parent is the starting point for CloseDropDown's walk up the tree.
            this.CloseDropDown((sender as FrameworkElement).Parent);
        }

        /// <summary>
        /// Walks up the logical Parent chain from obj to the nearest DropDownButton or SplitButton.
        /// A DropDownButton is closed, while reaching a SplitButton ends the walk without changing
        /// it. The caller must pass an element that lies inside one of the two.
        /// </summary>
        private void CloseDropDown(object obj)
        {
            while (!(obj is DropDownButton) && !(obj is SplitButton))
                obj = (obj as FrameworkElement).Parent;
            if (obj is DropDownButton)
            {
                (obj as DropDownButton).IsDropDownOpen = false;
            }
        }

        private void IncreaseFontSizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBoxAdv != null)
            {
                var sizes = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 26, 28, 36, 48, 72, 96 };
                // Sizes at or above 96 grow in steps of 10. Below 8 they grow by 1. In between,
                // the next list size above is taken; 13 becomes 14.
                if (richTextBoxAdv.Selection.CharacterFormat.FontSize >= sizes[sizes.Length - 1])
                {
                    richTextBoxAdv.Selection.CharacterFormat.FontSize += 10;
                }
                else if (fontSizeComboBox.SelectedIndex < 0)
                {
                    // Sizes below 1 jump straight to 8, the smallest listed size.
                    if (richTextBoxAdv.Selection.CharacterFormat.FontSize < 1)
                    {
                        richTextBoxAdv.Selection.CharacterFormat.FontSize = 8;
                    }
                    else if (richTextBoxAdv.Selection.CharacterFormat.FontSize < 8)
                    {
                        richTextBoxAdv.Selection.CharacterFormat.FontSize += 1;
                    }
                    else
                    {
                        richTextBoxAdv.Selection.CharacterFormat.FontSize = sizes.First(d => d > richTextBoxAdv.Selection.CharacterFormat.FontSize);
                    }
                }
                else
                {
                    // With an entry selected, the combo moves to the following entry.
                    fontSizeComboBox.SelectedIndex += 1;
                }
            }
        }

        /// <summary>
        /// Zooms in by steps of 10 up to a ceiling of 600. From 595 the result is 600, not 605.
        /// </summary>
        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBoxAdv != null)
            {
                if (richTextBoxAdv.ZoomFactor + 10 > 600)
                    richTextBoxAdv.ZoomFactor = 600;
                else
                    richTextBoxAdv.ZoomFactor += 10;
            }
        }

        /// <summary>
        /// Zooms out by steps of 10 down to a floor of 10. From 15 the result is 10.
        /// </summary>
        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBoxAdv != null)
            {
                if (richTextBoxAdv.ZoomFactor - 10 < 10)
                    richTextBoxAdv.ZoomFactor = 10;
                else
                    richTextBoxAdv.ZoomFactor -= 10;

            }
        }
        /// <summary>
        /// Acts only when the current size is above 1. A combo entry other than the first moves one
        /// entry down. Otherwise, sizes of 8 or less drop by 1, sizes more than 10 above 96 drop by
        /// 10 (110 becomes 100), and all others take the next listed size below (100 becomes 96,
        /// because 90 is not above 96).
        /// </summary>
        private void DecreaseFontSizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBoxAdv != null && richTextBoxAdv.Selection.CharacterFormat.FontSize - 1 > 0)
            {
                var sizes = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 26, 28, 36, 48, 72, 96 };
                if (fontSizeComboBox.SelectedIndex > 0)
                {
                    fontSizeComboBox.SelectedIndex -= 1;
                }
                else if (richTextBoxAdv.Selection.CharacterFormat.FontSize <= 8)
                {
                    richTextBoxAdv.Selection.CharacterFormat.FontSize -= 1;
                }
                else if (richTextBoxAdv.Selection.CharacterFormat.FontSize - 10 > sizes[sizes.Length - 1])
                {
                    richTextBoxAdv.Selection.CharacterFormat.FontSize -= 10;
                }
                else
                {
                    // Takes the next list size below. For example, 13 becomes 12 and 23 becomes 20.
                    richTextBoxAdv.Selection.CharacterFormat.FontSize = sizes.Last(d => d < richTextBoxAdv.Selection.CharacterFormat.FontSize);
                }
            }
        }

        /// <summary>
        /// Bullet split button. If the current list is anything other than a _Bullet style (empty,
        /// NoList, Null or a numbering), the selection becomes a dot bullet list. If it is already
        /// a bullet list, the list is removed. The ListViewModel is the DataContext that
        /// InitListOptions gave the button.
        /// </summary>
        private void BulletedListSplitButton_Click(object sender, RoutedEventArgs e)
        {
            ListViewModel listViewModel = (sender as FrameworkElement).DataContext as ListViewModel;

            if (string.IsNullOrEmpty(listViewModel.ListName) || listViewModel.ListName == "NoList" || listViewModel.ListName == "Null" || !listViewModel.ListName.StartsWith("_Bullet"))
            {
                listViewModel.ListName = "_Bullet_Dot";
            }
            else
            {
                listViewModel.ListName = "NoList";
            }
        }


        /// <summary>
        /// Numbering split button, working like the bullet one. Anything other than a _Numbering
        /// style becomes a "1." style numbering, and an existing numbering is removed.
        /// </summary>
        private void NumberedListSplitButton_Click(object sender, RoutedEventArgs e)
        {
            ListViewModel listViewModel = (sender as FrameworkElement).DataContext as ListViewModel;
            if (string.IsNullOrEmpty(listViewModel.ListName) || listViewModel.ListName == "NoList" || listViewModel.ListName == "Null" || !listViewModel.ListName.StartsWith("_Numbering"))
            {
                listViewModel.ListName = "_Numbering_Number_Dot";
            }
            else
            {
                listViewModel.ListName = "NoList";

            }
        }

        /// <summary>
        /// Creates one ListViewModel for the editor and binds each list-style toggle's IsChecked to
        /// its ListName through ListToggleConverter, passing the style the toggle stands for as
        /// converter parameter. The bullet and numbering items name no Source and so resolve
        /// against their inherited DataContext. The split buttons receive listViewModel as
        /// DataContext at the end. The four list-type buttons name listViewModel directly as their
        /// Source. Each item's Click closes its dropdown.
        /// </summary>
        private void InitListOptions()
        {
            ListViewModel listViewModel = new ListViewModel(richTextBoxAdv);

            noBulletButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "NoList"
            });
            noBulletButton.Click += DropDownItem_Click;
            arrowBulletButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Bullet_Arrow"
            });
            arrowBulletButton.Click += DropDownItem_Click;
            dotBulletButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Bullet_Dot"
            });
            dotBulletButton.Click += DropDownItem_Click;
            flowerBulletButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Bullet_Flower"
            });
            flowerBulletButton.Click += DropDownItem_Click;
            circleBulletButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Bullet_Circle"
            });
            circleBulletButton.Click += DropDownItem_Click;
            squareBulletButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Bullet_Square"
            });
            squareBulletButton.Click += DropDownItem_Click;
            tickBulletButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Bullet_Tick"
            });
            tickBulletButton.Click += DropDownItem_Click;
            noNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "NoList"

            });
            noNumberingButton.Click += DropDownItem_Click;
            numberDotNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Numbering_Number_Dot"
            });
            numberDotNumberingButton.Click += DropDownItem_Click;
            numberBraceNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Numbering_Number_Brace"
            });
            numberBraceNumberingButton.Click += DropDownItem_Click;
            lowLetterDotNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Numbering_LowLetter_Dot"
            });
            lowLetterDotNumberingButton.Click += DropDownItem_Click;
            lowLetterBraceNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Numbering_LowLetter_Brace"
            });
            lowLetterBraceNumberingButton.Click += DropDownItem_Click;
            upLetterNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Numbering_UpLetter"
            });
            upLetterNumberingButton.Click += DropDownItem_Click;
            upRomanNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Numbering_UpRoman"
            });
            upRomanNumberingButton.Click += DropDownItem_Click;
            lowRomanNumberingButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_Numbering_LowRoman"
            });
            lowRomanNumberingButton.Click += DropDownItem_Click;
            noListButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Source = listViewModel,
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "NoList"
            });

            noListButton.Click += DropDownItem_Click;
            bulletedListButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Source = listViewModel,
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_List_Bullet"
            });
            bulletedListButton.Click += DropDownItem_Click;
            normalListButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Source = listViewModel,
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_List_Normal"
            });
            normalListButton.Click += DropDownItem_Click;
            multilevelListButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding
            {
                Source = listViewModel,
                Path = new PropertyPath("ListName"),
                Converter = new ListToggleConverter(),
                ConverterParameter = "_List_Multilevel"
            });
            multilevelListButton.Click += DropDownItem_Click;
            // The split buttons read their ListViewModel from DataContext in their click handlers,
            // so it must be set before a click arrives.
            bulletedListSplitButton.DataContext = listViewModel;
            bulletedListSplitButton.Click += BulletedListSplitButton_Click;
            numberedListSplitButton.DataContext = listViewModel;
            numberedListSplitButton.Click += NumberedListSplitButton_Click;
        }


        /// <summary>
        /// Returns the Source name of each installed system font family, in the order the system
        /// collection yields them, as the items of the font combo.
        /// </summary>
        private List<string> GetFontFamilySource()
        {
            List<string> sources = new List<string>();
            foreach (FontFamily ff in Fonts.SystemFontFamilies)
            {
                sources.Add(ff.Source);
            }

            return sources;


        }

        private void TabControlExt_SelectedItemChangedEvent(object sender, SelectedItemChangedEventArgs e)
        {
        }



        /// <summary>
        /// Marking the event handled stops the ribbon's context menu from opening.
        /// </summary>
        private void Ribbon_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }


        /// <summary>
        /// Sends one Outlook message per record shown in myDataGrid. The editor is exported once to
        /// HTML with images rewritten to cid: references. For each record, the [Column]
        /// placeholders in body, subject, recipient and attachment entries are replaced with the
        /// row's values, and the message is built in the Outbox and sent. Rows sent without error
        /// are deleted, so clicking again retries only the failures. A report goes to report.htm.
        /// In test mode only the first record is handled, and it is sent to the sender's own
        /// address.
        /// </summary>
        private async void Btn_senden_Click(object sender, RoutedEventArgs e)    // Senden
        {
            string Report = "";
            string AttachmentName = "";
            // Send and test are locked and cancel is unlocked for the whole run. UpdateInfo at the
            // end re-enables send and test according to its checks.
            this.btn_senden.IsEnabled = false;
            this.btn_Testmail.IsEnabled = false;
            this.btn_abbruch.IsEnabled = true;
            // Must be set before the export below, so the image events of that export rewrite the
            // sources.
            CID_ERSETZEN = true;
            ABBRUCH = false;
            int Fehler = 0;
            // This run's export rebuilds Bildliste, and every message of the run then uses the
            // same list.
            Bildliste.Clear();
            tbLog.Text = "";
            // Get the contents of the RichTextBoxAdv as a HTML string 
            Stream stream = new MemoryStream();
            // Awaiting the export keeps the window responsive while the document is written to
            // HTML in memory.
            await richTextBoxAdv.SaveAsync(stream, Syncfusion.Windows.Controls.RichTextBoxAdv.FormatType.Html);

            stream.Position = 0;
            // Reads the whole stream into one buffer and decodes it as UTF-8. htmlText_org is the
            // unfilled template that each record starts from.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            string htmlText_org = Encoding.UTF8.GetString(bytes);

            string htmlText = "";
            string betreff = "";
            string empfaenger = "";
            // Ges is fixed at the start and serves as the progress denominator. The loop rereads
            // Records.Count because deleting a sent row shrinks the view, which x-- below
            // compensates.
            int Ges = myDataGrid.View.Records.Count;
            int Aktuell = 0;

            // The report is built as HTML text: head with style and title, start time, subject,
            // and a table with one row per handled record.
            Report += "<html><head>";
            Report += "<style type=\"text/css\">< !-- body {font-size:16px; font-family: \"Helvetica Neue\", Helvetica, Arial, sans-serif; } .tabelle table th {border-bottom: 1px solid #a0a0a0; padding-right:30px } table th {font-size:16px; text-align: center;}.textleft {text-align:left;}.textcenter {text-align: center;}.textbold {font-weight:bold; color: #005a96; text-align:left;}--></style >\n";
            Report += "<title>Personal (Office) Mailer Report</title></head><body>\n";
            Report += "<p><b>Personal (Office) Mailer - Start: " + System.DateTime.Now.ToString() + "</b></p>\n";
            Report += "<p><b>Betreff:</b> " + TB_Betreff.Text + "</p>\n";
            Report += "<div class=\"tabelle\"><table>";
            Report += "<tr><th class=\"textleft\">LNR</th><th class=\"textcenter\">Email</th><th class=\"textcenter\">Status</th></tr>\n";



            for (int x = 0; x < myDataGrid.View.Records.Count; x++)
            {
                // Checked before anything is done for the record. Btn_abbruch_Click can set the
                // flag during DoEvents or during the awaited pause.
                if (ABBRUCH)
                {
                    break;   // Bei Abbruch nicht weitermachen
                }

                if (LANG_DE)
                {
                    tbStatus.Text = Aktuell.ToString() + " von " + Ges.ToString() + " Nachrichten gesendet. " + Fehler.ToString() + " Nachrichten mit Fehlern";
                }
                else
                {
                    tbStatus.Text = Aktuell.ToString() + " / " + Ges.ToString() + " Messages sent. " + Fehler.ToString() + " Errors";
                }
                // Integer percentage, rounded down. For example, 3 of 7 sent gives 3*100/7 = 42.
                pbStatus.Value = (Aktuell * 100) / Ges;

                Aktuell++;

                // Lets the dispatcher process queued input and rendering, so the status text
                // paints and a click on cancel can take effect.
                DoEvents();

                /// Erst den Text ersetzen, dann die Email senden

                if (!ABBRUCH)
                {
                    // A test send sets the cancel flag now, so this record is the last one
                    // handled.
                    if (TEST)
                    {
                        ABBRUCH = true;  // nur ein Testdatensatz
                    }
                    // Aktuell has already been increased, so the 21st record triggers this stop.
                    // At most 20 records are processed while SHARE is true, and the loaded table
                    // is then emptied.
                    if (SHARE && (Aktuell > 20))
                    {
                        tbLog.Inlines.Add(new Run("Die Verarbeitung wird abgebrochen, Tabelle geleert: Demomodus\n"));
                        Tabelle.Clear();
                        break;    // Nur 20 Datensätze senden
                    }


                    // Each record starts from the unfilled template, subject and recipient
                    // pattern. CB_Empfaenger.Text is the chosen "[Column]" entry, which turns into
                    // the address after replacement.
                    htmlText = htmlText_org;
                    betreff = TB_Betreff.Text;
                    empfaenger = CB_Empfaenger.Text;

                    // Records[x].Data is the DataRowView behind the grid row, and row[i] reads the
                    // value at the column's ordinal in Tabelle.
                    DataRowView row = myDataGrid.View.Records[x].Data as DataRowView;     // aktuellen Datensatz auswählen
                    // Datenfelder ersetzen

                    for (int i = 0; i < Tabelle.Columns.Count; i++)
                    {
                        DoEvents();
                        // For a column Vorname the placeholder is [Vorname]. With the row value
                        // Anna, "Hallo [Vorname]" becomes "Hallo Anna". A database null becomes an
                        // empty string through ToString.
                        string text = "[" + Tabelle.Columns[i].ColumnName.ToString() + "]";
                        // In the HTML export, umlauts and ß inside a placeholder appear as
                        // entities. The encoded form is replaced as well, so "[Straße]" is also
                        // matched as "[Stra&szlig;e]". Subject and recipient are plain text and
                        // only need the raw form.
                        string text2 = text.Replace("ß", "&szlig;");   /// für HTML body austausch von ß durch &szlig;
                        text2 = text2.Replace("ö", "&ouml;");
                        text2 = text2.Replace("ä", "&auml;");
                        text2 = text2.Replace("ü", "&uuml;");
                        text2 = text2.Replace("Ö", "&Ouml;");
                        text2 = text2.Replace("Ä", "&Auml;");
                        text2 = text2.Replace("Ü", "&Uuml;");

                        string w = row[i].ToString();

                        htmlText = htmlText.Replace(text, w);
                        htmlText = htmlText.Replace(text2, w);   // auch die Umlaute in der HTML ersetzen

                        // Subject and recipient go through every column in turn, so a recipient
                        // pattern may combine several fields.
                        betreff = betreff.Replace(text, w);
                        empfaenger = empfaenger.Replace(text, w);
                    }


                    /////////////////  HIER DIE MAIL SENDEN

                    if (Aktuell > 20)  //Test Demo
                    {
                        // Past the twentieth record, the log notes the stop, the loaded table is
                        // emptied and the loop ends before a message is created.
                        tbLog.Inlines.Add(new Run("Die Verarbeitung wird abgebrochen, Tabelle geleert: Demomodus\n"));
                        Tabelle.Clear();
                        break;    // Nur 20 Datensätze senden
                    }


                    // A recipient that is empty after trimming means the row has no address. Such
                    // records go to the else branch, count in Fehler, get a red report row and
                    // keep their table row.
                    empfaenger = empfaenger.Trim();
                    if (empfaenger != "")
                    {
                        MailItem mailitem;
                        // The message item is created in the default Outbox folder of the MAPI
                        // namespace.
                        MAPIFolder oOutbox = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                        mailitem = (MailItem)oOutbox.Items.Add(OlItemType.olMailItem);
                        // The sending account is looked up again for every message from
                        // CB_Outlook's selected address. GetAccountForEmailAddress throws if that
                        // address no longer matches an account.
                        Account account = GetAccountForEmailAddress(OutlookApp, CB_Outlook.SelectedValue.ToString());
                        mailitem.SendUsingAccount = account;
                        // In test mode the filled recipient is discarded and the message goes to
                        // the sending account's own SMTP address.
                        if (TEST)
                        {
                            empfaenger = account.SmtpAddress;
                        }
                        if (TEST)
                        {
                            tbLog.Inlines.Add(new Run("Testmail: Emailadresse wird durch Ihre eigene Adresse ersetzt\n"));
                        }

                        mailitem.To = empfaenger;
                        mailitem.Subject = betreff;
                        // The filled HTML goes into HTMLBody, and BodyFormat marks the body as
                        // HTML.
                        mailitem.HTMLBody = htmlText;   // Mailinhalt ist ein HTML Text
                        mailitem.BodyFormat = OlBodyFormat.olFormatHTML;
                        // IsChecked is a nullable bool, so comparing it with true treats the
                        // undecided state as no receipt request.
                        mailitem.ReadReceiptRequested = CB_Bestaetigung.IsChecked == true;
                        // CB_Wichtigkeit index 0 means high importance and index 1 normal. Any
                        // other index, including -1 for no choice, means low.
                        if (CB_Wichtigkeit.SelectedIndex == 0)
                        {
                            mailitem.Importance = OlImportance.olImportanceHigh;
                        }
                        else if (CB_Wichtigkeit.SelectedIndex == 1)
                        {
                            mailitem.Importance = OlImportance.olImportanceNormal;
                        }
                        else
                        {
                            mailitem.Importance = OlImportance.olImportanceLow;
                        }

                        // Attaches each image file collected during the export and writes its
                        // ContentID through the attachment's PropertyAccessor under the given
                        // property tag; that value is the one named by the cid: source in the
                        // body. An image file that no longer exists is logged and sets the cancel
                        // flag.
                        foreach (Bilddatei b in Bildliste)
                        {
                            /// Bildanhänge einfügen
                            string id = b.ContentID;
                            string name = b.Dateiname;
                            if (File.Exists(name))
                            {
                                mailitem.Attachments.Add(name, OlAttachmentType.olEmbeddeditem, null, "img").PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", id);
                            }
                            else
                            {
                                if (LANG_DE)
                                {
                                    tbLog.Inlines.Add(new Bold(new Run("FEHLER: Die Bilddatei zu einem eingefügten Bild existiert nicht (" + name + ")\n")));
                                    tbLog.Inlines.Add(new Run("Die Verarbeitung wird abgebrochen\n" + id));
                                }
                                else
                                {
                                    tbLog.Inlines.Add(new Bold(new Run("Error: Image not found (" + name + ")\n")));
                                    tbLog.Inlines.Add(new Run("Processing is aborted\n" + id));
                                }
                                this.MyScrollViewer.ScrollToBottom();
                                ABBRUCH = true;
                            }
                        }

                        // An attachment entry may contain placeholders, which are filled from the
                        // current row first. For example, C:\Rechnungen\[Nr].pdf with Nr 17
                        // becomes C:\Rechnungen\17.pdf.
                        foreach (string personal_dateianhang0 in CB_Dateianhang.Items)
                        {
                            /// Dateianhänge einfügen
                            string personal_dateianhang = personal_dateianhang0;
                            for (int i = 0; i < Tabelle.Columns.Count; i++)
                            {
                                DoEvents();
                                string text = "[" + Tabelle.Columns[i].ColumnName + "]";
                                string w = row[i].ToString();

                                personal_dateianhang = personal_dateianhang.Replace(text, w);
                            }

                            // An entry of the form "PDF:name" builds a PDF for this record. The
                            // Word template PDF_Template.docx in MyLocalAppData is filled with the
                            // row's values, converted, saved as name.pdf in the same folder and
                            // attached. "PDF:Rechnung_[Nr]" with Nr 17 gives Rechnung_17.pdf.
                            if (personal_dateianhang.StartsWith("PDF:"))
                            {
                                AttachmentName = personal_dateianhang.Substring(4);
                                WordDocument wdoc = new WordDocument(MyLocalAppData + "\\PDF_Template.docx");
                                wdoc.ChartToImageConverter = new ChartToImageConverter();
                                for (int i = 0; i < Tabelle.Columns.Count; i++)
                                {
                                    DoEvents();
                                    string text = "[" + Tabelle.Columns[i].ColumnName + "]";
                                    string w = row[i].ToString();

                                    // Both flags are false, so the replacement ignores letter case
                                    // and also matches inside longer words.
                                    wdoc.Replace(text, w, false, false);
                                }

                                // The PDF is written to disk and both documents are closed before
                                // Outlook adds the file by value.
                                PdfDocument pdfDoc = new DocToPDFConverter().ConvertToPDF(wdoc);
                                pdfDoc.Save(MyLocalAppData + "\\" + AttachmentName + ".pdf");
                                pdfDoc.Close(true);
                                wdoc.Close();
                                mailitem.Attachments.Add(MyLocalAppData + "\\" + AttachmentName + ".pdf",
                                   OlAttachmentType.olByValue, System.Type.Missing, System.Type.Missing);




                            }
                            else if (File.Exists(personal_dateianhang))
                                mailitem.Attachments.Add(personal_dateianhang,
                                    OlAttachmentType.olByValue, System.Type.Missing, System.Type.Missing);
                            else
                            {
                                // An entry that is empty after replacement is ignored. Any other
                                // path that does not exist is logged and sets the cancel flag.
                                if (personal_dateianhang != "")
                                {
                                    if (LANG_DE)
                                    {
                                        tbLog.Inlines.Add(new Bold(new Run("FEHLER: Der Dateianhang existiert nicht (" + personal_dateianhang + ")\n")));
                                        tbLog.Inlines.Add(new Run("Die Verarbeitung wird abgebrochen\n"));
                                    }
                                    else
                                    {
                                        tbLog.Inlines.Add(new Bold(new Run("Error: File attachment does not exist (" + personal_dateianhang + ")\n")));
                                        tbLog.Inlines.Add(new Run("Processing is aborted\n"));
                                    }
                                    this.MyScrollViewer.ScrollToBottom();
                                    ABBRUCH = true;
                                }
                            }
                        }

                        if (LANG_DE)
                        {
                            tbLog.Inlines.Add(new Run("Nachricht an \"" + empfaenger + "\" erstellt\n"));
                        }
                        else
                        {
                            tbLog.Inlines.Add(new Run("Message to \"" + empfaenger + "\" created\n"));
                        }
                        this.MyScrollViewer.ScrollToBottom();

                        // Decides below whether the row is removed from the table.
                        Boolean error = false;
                        try
                        {
                            // Send can throw. The catch logs the error, counts it in Fehler, adds
                            // a red report row, and the loop continues with the next record.
                            mailitem.Send();
                            Report += "<tr><td class=\"textbold\">" + Aktuell.ToString() + "</td><td class=\"textcenter\">" + empfaenger + "</td><td class=\"textcenter\">OK</td></tr>\n";
                        }
                        catch (Exception ex)
                        {
                            if (LANG_DE)
                            {
                                tbLog.Inlines.Add(new Bold(new Run("FEHLER beim Versand der Nachricht an \"" + empfaenger + "\". " + ex.Message + "\n")));
                            }
                            else
                            {
                                tbLog.Inlines.Add(new Bold(new Run("Error sending e-mail to " + empfaenger + "\n " + ex.Message)));
                            }

                            this.MyScrollViewer.ScrollToBottom();
                            Fehler++;
                            error = true;
                            Report += "<tr><td class=\"textbold\">" + Aktuell.ToString() + "</td><td class=\"textcenter\">" + empfaenger + "</td><td class=\"textcenter\" style=\"color:red\">" + ex.Message + "</td></tr>\n";
                        }

                        // AttachmentName keeps the most recent PDF name of the run. File.Delete
                        // raises no error for a file that is already gone, so later records
                        // without a PDF entry pass this step.
                        if (AttachmentName != "")
                        {
                            File.Delete(MyLocalAppData + "\\" + AttachmentName + ".pdf");
                        }



                        // A successful real send deletes the row, and x-- makes the next step land
                        // on the record that moved into the freed position. With records A, B and
                        // C and A sent at x = 0, x becomes -1, the loop raises it to 0, and B is
                        // handled next. Failed rows and test rows stay in the table.
                        if (!error && !TEST)
                        {
                            row.Delete();               // Im Erfolgsfall den Datensatz aus der Tabelle löschen.
                            x--;
                        }
                    }
                    else
                    {
                        if (LANG_DE)
                        {
                            tbLog.Inlines.Add(new Bold(new Run("Datensatz übersprungen, keine Emailadresse vorhanden\n")));
                        }
                        else
                        {
                            tbLog.Inlines.Add(new Bold(new Run("Record skipped, no email address available\n")));
                        }

                        this.MyScrollViewer.ScrollToBottom();
                        Fehler++;
                        Report += "<tr><td class=\"textbold\">" + Aktuell.ToString() + "</td><td class=\"textcenter\">" + empfaenger + "</td><td class=\"textcenter\" style=\"color:red\">Emailadresse fehlt</td></tr>\n";
                    }

                    if (Aktuell > 20)  //Test Demo
                    {
                        tbLog.Inlines.Add(new Run("Die Verarbeitung wird abgebrochen, Tabelle geleert: Demomodus\n"));
                        Tabelle.Clear();
                        break;    // Nur 20 Datensätze senden
                    }

                }
                else
                {
                    // Reached when cancel arrived during DoEvents. The status is then rewritten
                    // below with the counts so far.
                    tbStatus.Text = "";
                    pbStatus.Value = 0;
                }

                if (LANG_DE)
                {
                    tbStatus.Text = Aktuell.ToString() + " von " + Ges.ToString() + " Nachrichten gesendet. " + Fehler.ToString() + " Nachrichten mit Fehlern";
                }
                else
                {
                    tbStatus.Text = Aktuell.ToString() + " / " + Ges.ToString() + " Messages sent. " + Fehler.ToString() + " Errors";
                }
                pbStatus.Value = (Aktuell * 100) / Ges;

                // There is no pause after the last record or in test mode. Delay is in seconds, so
                // a value of 5 gives Task.Delay(5000). The await keeps the window responsive, so
                // cancel also works during the pause.
                if ((Aktuell < Ges) && !TEST)
                {
                    await Task.Delay(Konfigurationsdaten.Delay * 1000);  //// Verzögerung des Email Versands
                }

            }
            if (LANG_DE)
            {
                tbStatus.Text = Aktuell.ToString() + " von " + Ges.ToString() + " Nachrichten gesendet. " + Fehler.ToString() + " Nachrichten mit Fehlern";
            }
            else
            {
                tbStatus.Text = Aktuell.ToString() + " / " + Ges.ToString() + " Messages sent. " + Fehler.ToString() + " Errors";
            }
            pbStatus.Value = (Aktuell * 100) / Ges;


            // Closes the report table and adds the end time and the final counts.
            Report += "</table>\n";
            Report += LANG_DE ? "<p><b>Verarbeitung beendet: " : "<p>Processing finished: ";
            Report = Report + System.DateTime.Now.ToString() + "</b></p>\n";
            Report += LANG_DE ? "<p>Es wurden " + Aktuell.ToString() + " von " + Ges.ToString() + " Nachrichten gesendet. " + Fehler.ToString() + " Nachrichten mit Fehlern</p>\n" : "<p>Send " + Aktuell.ToString() + " / " + Ges.ToString() + " messages. " + Fehler.ToString() + " messages with error</p>\n";
            Report += "</body></html>";
            // Replaces the report of the previous run in MyLocalAppData.
            System.IO.File.WriteAllText(MyLocalAppData + "\\report.htm", Report);

            if (LANG_DE)
            {
                tbLog.Inlines.Add(new Bold(new Run("Verarbeitung abgeschlossen\n\n")));
                if (Fehler > 0)
                {
                    tbLog.Inlines.Add(new Bold(new Run("Bei der Verarbeitung gab es Fehler. Sie finden auf der Seite Datenbank alle fehlerhaften Datensätze.\n")));
                    tbLog.Inlines.Add(new Bold(new Run("Der Versand kann mit einem erneuten Klick auf senden für diese Nachrichten wiederholt werden.\n")));
                }
            }
            else
            {
                tbLog.Inlines.Add(new Bold(new Run("Processing completed\n\n")));
                if (Fehler > 0)
                {
                    tbLog.Inlines.Add(new Bold(new Run("There were errors during processing. You will find all incorrect data records on the Database page.\n")));
                    tbLog.Inlines.Add(new Bold(new Run("Shipping can be repeated by clicking on Send again for these messages.\n")));
                }
            }

            // A test run replaces the count status with a one-message summary and fills the
            // progress bar.
            if (TEST)
            {
                if (LANG_DE)
                {
                    tbStatus.Text = "Eine Test Nachricht gesendet. " + Fehler.ToString() + " Nachrichten mit Fehlern";
                }
                else
                {
                    tbStatus.Text = "Test message sent. " + Fehler.ToString() + " Errors";
                }

                pbStatus.Value = 100;
            }


            this.MyScrollViewer.ScrollToBottom();
            // The negative button is labelled to show the report, and choosing it opens
            // report.htm.
            var settings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK", NegativeButtonText = "Report anzeigen" };
            MessageDialogResult result = MessageDialogResult.Negative;
            if (LANG_DE)
            {
                result = await this.ShowMessageAsync("Fertig !", "Die Verarbeitung ist abgeschlossen", MessageDialogStyle.AffirmativeAndNegative, settings);
            }
            else
            {
                result = await this.ShowMessageAsync("Finished !", "Processing completed", MessageDialogStyle.AffirmativeAndNegative, settings);
            }
            if (result == MessageDialogResult.Negative)
            {
                Process.Start(MyLocalAppData + "\\report.htm");
            }
            // Turning the rewriting off means later exports keep their image sources.
            CID_ERSETZEN = false;
            btn_abbruch.IsEnabled = false;
            // Drops the rows the run deleted (a table from Access only marks them), so that
            // UpdateInfo counts only the records left to send.
            Tabelle.AcceptChanges();
            UpdateInfo();
            // Ends the test mode that Btn_Testmail_Click switched on.
            TEST = false;
        }


        /// <summary>
        /// Runs the normal send in test mode. Btn_senden_Click is async void and returns to this
        /// caller at its first await, so TEST must stay set until that method clears it at the end
        /// of the run.
        /// </summary>
        private void Btn_Testmail_Click(object sender, RoutedEventArgs e)   // Testmail
        {
            TEST = true;
            Btn_senden_Click(sender, e);
        }


        private void CB_Empfaenger_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateInfo();
        }

        private void TB_Betreff_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateInfo();
        }

        /// <summary>
        /// Writes a cancel note only while a run is active (flag false). The flag is set in every
        /// case, and the send loop stops at its next check.
        /// </summary>
        private void Btn_abbruch_Click(object sender, RoutedEventArgs e)
        {

            if (ABBRUCH == false)
            {

                if (LANG_DE)
                {
                    tbLog.Inlines.Add(new Bold(new Run("Abbruch durch Benutzer! ")));
                    tbLog.Inlines.Add(new Run("Die Verarbeitung wird abgebrochen\n"));
                }
                else
                {
                    tbLog.Inlines.Add(new Bold(new Run("Cancel by user! ")));
                    tbLog.Inlines.Add(new Run("Processing is aborted\n"));
                }
            }
            ABBRUCH = true;

        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's address through Process.Start. Marking the event handled keeps the
            // window from navigating itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is cut to whole seconds, so 2.7 becomes 2.
            Konfigurationsdaten.Delay = (int)Slider.Value;  // Wartezeit zwischen Emails
            UpdateInfo();
        }




        private void NewMail_Click(object sender, RoutedEventArgs e)
        {
            // Forgets the remembered document path, so a project saved afterwards does not point
            // to it. The editor content itself is not touched here.
            this.last_doc = "";
        }

        private void LoadMail_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (LANG_DE)
            {
                openFileDialog.Filter = "HTML Datei (*.htm;*.html)|*.htm;*.html|Word Dokument (*.docx)|*.docx|Word 97-2003 Dokument (*.doc)|*.doc|Rich Text Format Dokument (*.rtf)|*.rtf|Text Dokument (*.txt)|*.txt" +
                    "|Alle Dateien (*.*)|*.*";
            }
            else
            {
                openFileDialog.Filter = "HTML files (*.htm;*.html)|*.htm;*.html|Word files (*.docx)|*.docx|Word 97-2003 files (*.doc)|*.doc|Rich Text Format (*.rtf)|*.rtf|Text file (*.txt)|*.txt" +
                    "|all files (*.*)|*.*";
            }


            if ((bool)openFileDialog.ShowDialog())
            {
                if (openFileDialog.FileName != "")
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        // The full path becomes the document title, which SaveMail_Click and
                        // SaveProject_Click use for their default file names.
                        richTextBoxAdv.Load(openFileDialog.FileName);
                        this.richTextBoxAdv.DocumentTitle = openFileDialog.FileName;
                        this.last_doc = openFileDialog.FileName;   // Merken, damit die neue Dokumentenvorlage in das Projekt gesichert werden kann
                    }
                }
            }
        }

        /// <summary>
        /// Opens PdfComposerWindow with one context-menu item per table column, each handled by
        /// that window's own insert handler. If the dialog is confirmed with a name, any earlier
        /// "PDF:" entry is dropped and "PDF:" plus the name is added to the attachment list. The
        /// send loop then builds one PDF per record from that entry.
        /// </summary>
        private void AddPDF_Click(object sender, RoutedEventArgs e)           // PDF generieren
        {
            PdfComposerWindow f = new PdfComposerWindow();
            f.myContextMenu.Items.Clear();
            foreach (DataColumn c in Tabelle.Columns)
            {
                string tabcol = c.ColumnName;
                MenuItem mItem = new MenuItem();
                mItem.Header = "[" + tabcol + "]";
                mItem.Click += f.mItem3_Click;
                f.myContextMenu.Items.Add(mItem);
            }




            // Demo.docx is looked up relative to the current working directory and loaded as the
            // starting document when it is present.
            if (SHARE && File.Exists("Demo.docx"))
            {
                f.richTextBoxAdv.Load("Demo.docx");
            }
            if (File.Exists("Demo.docx"))
            {
                f.richTextBoxAdv.Load("Demo.docx");
            }

            if ((bool)f.ShowDialog())
            {
                if (f.PDFName != "")
                {
                    for (int i = 0; i < CB_Dateianhang.Items.Count; i++)
                    {
                        if (CB_Dateianhang.Items[i].ToString().StartsWith("PDF:"))
                        {
                            CB_Dateianhang.Items.RemoveAt(i);
                        }
                    }
                    CB_Dateianhang.Items.Add("PDF:" + f.PDFName);
                    CB_Dateianhang.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Suggests the file part of the current document title as the name, and OverwritePrompt
        /// asks before an existing file is replaced. The saved path becomes last_doc, so a project
        /// saved afterwards points to it.
        /// </summary>
        private void SaveMail_Click(object sender, RoutedEventArgs e)                       // Email Text Speichern
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            saveFileDialog.FileName = Path.GetFileName(richTextBoxAdv.DocumentTitle);
            saveFileDialog.OverwritePrompt = true;
            if (LANG_DE)
            {
                saveFileDialog.Filter = "HTML Datei (*.htm;*.html)|*.htm;*.html|Word Dokument (*.docx)|*.docx|Word 97-2003 Dokument (*.doc)|*.doc|Rich Text Format Dokument (*.rtf)|*.rtf|Text Dokument (*.txt)|*.txt" +
                    "|Alle Dateien (*.*)|*.*";
            }
            else
            {
                saveFileDialog.Filter = "HTML files (*.htm;*.html)|*.htm;*.html|Word files (*.docx)|*.docx|Word 97-2003 files (*.doc)|*.doc|Rich Text Format (*.rtf)|*.rtf|Text file (*.txt)|*.txt" +
                    "|all files (*.*)|*.*";
            }

            if ((bool)saveFileDialog.ShowDialog())
            {
                if (saveFileDialog.FileName != "")
                {
                    richTextBoxAdv.Save(saveFileDialog.FileName);
                    this.last_doc = saveFileDialog.FileName;   // Merken, damit die neue Dokumentenvorlage in das Projekt gesichert werden kann

                }
            }
        }


        private async void InsertURL_Click(object sender, RoutedEventArgs e)      // Bild aus URL einfügen
        {
            // Retrieve the Input Text from the MessageBox
            var settings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK", DefaultText = "https://" };

            if (LANG_DE)
            {
                var url = await this.ShowInputAsync("Bilddatei von URL einfügen", "URL (https:// http://)", settings);
                if ((url != null) && (url != ""))
                {
                    this.richTextBoxAdv.Selection.InsertPicture(url);
                }
            }
            else
            {
                var url = await this.ShowInputAsync("Insert image from URL", "URL (https:// http://)", settings);
                if ((url != null) && (url != ""))
                {
                    this.richTextBoxAdv.Selection.InsertPicture(url);
                }
            }

        }


        /// <summary>
        /// Adds the chosen path as a fixed attachment for every message and selects the first entry
        /// of the list.
        /// </summary>
        private void AddAttachment_Click(object sender, RoutedEventArgs e)     // Dateianhang wählen
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                CB_Dateianhang.Items.Add(openFileDialog.FileName);
                CB_Dateianhang.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Passes the table's column names to the Dateianhang dialog. Its entered text becomes an
        /// attachment entry, and any [Column] placeholders in it are filled per record during the
        /// send.
        /// </summary>
        private void AddAttachmentField_Click(object sender, RoutedEventArgs e)      // Dateianhang wählen aus Feld
        {
            List<string> cols = new List<string>();
            foreach (DataColumn c in Tabelle.Columns)
            {
                cols.Add(c.ColumnName);
            }
            Dateianhang d = new Dateianhang(cols);
            if ((bool)d.ShowDialog() && (d.Eingabe.Text != ""))
            {
                CB_Dateianhang.Items.Add(d.Eingabe.Text);
                CB_Dateianhang.SelectedIndex = 0;
            }
        }



        /// <summary>
        /// Removes the selected attachment entry and selects the first remaining one. With no
        /// selection nothing happens.
        /// </summary>
        private void RemoveAttachment_Click(object sender, RoutedEventArgs e)           // Dateianhang-Auswahl entfernen
        {
            if (CB_Dateianhang.SelectedIndex >= 0)
            {
                CB_Dateianhang.Items.RemoveAt(CB_Dateianhang.SelectedIndex);
                if (CB_Dateianhang.Items.Count > 0)
                {
                    CB_Dateianhang.SelectedIndex = 0;
                }
            }
        }



        /// <summary>
        /// Writes the settings to config.xml when the window closes. The five registration strings
        /// are encrypted in place with a fixed passphrase before serialisation, and
        /// LadeKonfiguration decrypts them on the next start. Empty values are stored unchanged.
        /// </summary>
        private void MetroWindow_Closed(object sender, EventArgs e)   /// Konfiguration speichern
        {

            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName))
                Konfigurationsdaten.RegName = Encryption.EncryptString(Konfigurationsdaten.RegName, "PersonalOfficeMailer");

            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR1))
                Konfigurationsdaten.RegNR1 = Encryption.EncryptString(Konfigurationsdaten.RegNR1, "PersonalOfficeMailer");

            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR2))
                Konfigurationsdaten.RegNR2 = Encryption.EncryptString(Konfigurationsdaten.RegNR2, "PersonalOfficeMailer");

            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR3))
                Konfigurationsdaten.RegNR3 = Encryption.EncryptString(Konfigurationsdaten.RegNR3, "PersonalOfficeMailer");

            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))
                Konfigurationsdaten.RegNR4 = Encryption.EncryptString(Konfigurationsdaten.RegNR4, "PersonalOfficeMailer");

            // CB_Outlook.SelectedValue is read only when the account list has items.
            if (!(CB_Outlook.Items.IsEmpty))
            {
                Konfigurationsdaten.LastSender = CB_Outlook.SelectedValue.ToString();
            }

            // XmlSerializer writes the public fields of Config_Data, and StreamWriter replaces any
            // earlier file.
            XmlSerializer ser = new XmlSerializer(typeof(Config_Data));
            using (StreamWriter wr = new StreamWriter(Konfigurationsdatei))
            {
                ser.Serialize(wr, Konfigurationsdaten);
                wr.Close();
            }
        }


        /// <summary>
        /// Startup sequence: the settings are read, the status is computed, and the delay slider
        /// and recipient prompt are set. The Outlook accounts are then listed with the last sender
        /// preselected, the demo data is loaded when present, and the stored registration is
        /// checked, which decides SHARE.
        /// </summary>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)   // Konfiguration laden
        {
            LadeKonfiguration();
            UpdateInfo();
            // When this changes the slider value, Slider_ValueChanged writes the same value back
            // to Delay and refreshes the status line.
            Slider.Value = Konfigurationsdaten.Delay;  // Wartezeit zwischen Emails
            richTextBoxAdv.DocumentTitle = "Personal Office Mailer";
            if (LANG_DE)
            {
                // Entry 0 is a prompt. Every loader replaces the whole list with a prompt at index
                // 0 followed by the [Column] entries.
                CB_Empfaenger.Items.Add("Bitte wählen Sie zunächst eine Datenbank");
            }
            else
            {
                CB_Empfaenger.Items.Add("Please select a database first");
            }
            CB_Empfaenger.SelectedIndex = 0;

            if (OutlookApp != null)
            {
                Outlookkonten.Clear();

                // index counts only accounts with an SMTP address, so it matches the account's
                // position in Outlookkonten. selindex stays 0 when LastSender matches no account.
                int selindex = 0;
                int index = 0;

                if (OutlookApp.Session.Accounts.Count > 0)
                {
                    foreach (Account act in OutlookApp.Session.Accounts)
                    {
                        if (act.SmtpAddress != null && act.SmtpAddress != "")
                        {
                            Outlookkonten.Add(act.SmtpAddress);
                            if (act.SmtpAddress == Konfigurationsdaten.LastSender)
                            {
                                selindex = index;
                            }

                            index++;
                        }
                    }

                    CB_Outlook.ItemsSource = Outlookkonten;
                    CB_Outlook.SelectedIndex = selindex;
                }
                else
                {
                    CB_Outlook.ItemsSource = Outlookkonten;
                    CB_Outlook.SelectedIndex = 0;
                }

            }
            else
            {
                CB_Outlook.ItemsSource = Outlookkonten;
                CB_Outlook.SelectedIndex = 0;
            }

            string pfad;
            pfad = Assembly.GetExecutingAssembly().Location;
            pfad = System.IO.Path.GetDirectoryName(pfad);
            // Demo mode: when both Demo.csv and Demo.htm sit beside the executable, the CSV is
            // read with a semicolon separator and the HTML becomes the message.
            if (File.Exists(pfad + "\\Demo.csv") && File.Exists(pfad + "\\Demo.htm"))
            {
                ExcelEngine excelEngine = new ExcelEngine();
                excelEngine.Excel.CSVSeparator = ";";
                IWorkbook workbook = excelEngine.Excel.Workbooks.Open(pfad + "\\Demo.csv", ExcelOpenType.Automatic);
                IWorksheet worksheet = workbook.Worksheets[0];

                // The ColumnNames option takes the first used row as the column names, and the
                // remaining rows become data.
                Tabelle = worksheet.ExportDataTable(worksheet.UsedRange, ExcelExportDataTableOptions.ColumnNames);  //In DataTabelle exportieren
                DataView MyDataView = new DataView(Tabelle);
                myDataGrid.ItemsSource = MyDataView;
                List<string> list = new List<string>();
                if (LANG_DE)
                {
                    list.Add("Wählen Sie hier die Datenspalte, in der sich die Emailadressen befinden");
                }
                else
                {
                    list.Add("Select here the data column in which the email addresses are located");
                }
                myContextMenu.Items.Clear();
                CM_Betreff.Items.Clear();

                MenuItem mItem2 = new MenuItem();
                mItem2.Header = "Unicode Zeichen einfügen";
                mItem2.Click += CM_Betreff_UnicodeClick;
                CM_Betreff.Items.Add(mItem2);
                Separator MSeparator = new Separator();
                CM_Betreff.Items.Add(MSeparator);

                foreach (DataColumn c in Tabelle.Columns)
                {
                    string tabcol = c.ColumnName;
                    MenuItem mItem = new MenuItem();
                    mItem.Header = "[" + tabcol + "]";
                    mItem.Click += mItem1_Click;
                    myContextMenu.Items.Add(mItem);
                    MenuItem mItemB = new MenuItem();
                    mItemB.Header = "[" + tabcol + "]";
                    mItemB.Click += mItem2_Click;
                    CM_Betreff.Items.Add(mItemB);
                    list.Add("[" + tabcol + "]");
                }
                CB_Empfaenger.ItemsSource = null;     /// DropDown-Font Bug: erst auf NULL, dann Inhalte festlegen
                CB_Empfaenger.Items.Clear();
                CB_Empfaenger.ItemsSource = list;
                CB_Empfaenger.SelectedIndex = 0;
                if (LANG_DE)
                {
                    // Rows.Count() - 1 leaves the header row out of the record count.
                    Label_Datenbank.Content = "Datenbank: Demo.csv" + "  -  Tabelle: " + workbook.ActiveSheet.Name + "  -  " + (workbook.ActiveSheet.Rows.Count() - 1).ToString() + " Datensätze";
                }
                else
                {
                    Label_Datenbank.Content = "Database: Demo.csv" + "  -  Table: " + workbook.ActiveSheet.Name + "  -  " + (workbook.ActiveSheet.Rows.Count() - 1).ToString() + " Records";
                }

                TB_Betreff.Text = "Demo an [Vorname][Name]";
                // The list is the prompt followed by the columns, so index 8 picks the eighth
                // table column.
                CB_Empfaenger.SelectedIndex = 8;
                richTextBoxAdv.Load(pfad + "\\Demo.htm");
                richTextBoxAdv.DocumentTitle = "Demo";
            }

            // Checks the stored registration. A number string is derived from RegNR3, RegNR4 and
            // the characters of RegName, and it must equal the four stored groups joined with
            // hyphens. On a match the inputs are locked, the name and 0000 placeholders are shown,
            // and SHARE is cleared. Otherwise the stored registration is emptied and SHARE stays
            // set.
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR1) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR2) &&
                !string.IsNullOrEmpty(Konfigurationsdaten.RegNR3) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))   /// Schon registriert ?
            {
                int nr1 = 0, nr2 = 0, xor = 0;

                // A group that is not an integer makes Convert.ToInt32 throw, and the empty catch
                // leaves the affected values at 0.
                try
                {
                    nr1 = Convert.ToInt32(Konfigurationsdaten.RegNR3) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR4) * 2;
                    nr2 = Convert.ToInt32(Konfigurationsdaten.RegNR4) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR3) * 2;
                    xor = Convert.ToInt32(Konfigurationsdaten.RegNR4);
                }
                catch { }

                // Each character adds its UTF-16 code with integer arithmetic, multiplying first
                // and truncating after. For 'A' (65), 65 * 10 / 3 gives 650 / 3 = 216.
                for (int i = 0; i < Konfigurationsdaten.RegName.Length; i++)
                {
                    int a = Konfigurationsdaten.RegName[i];
                    nr1 = nr1 + 4 + a * (int)10 / (int)3 + xor * 2;
                    nr2 = nr2 + 5 + a * (int)5 / (int)2 + xor * 3;
                }

                // Folds both numbers into the range 1000 to 9999. For example, 12345 drops to 2345
                // and 250 rises to 1250.
                while (nr1 > 9999)
                    nr1 -= 10000;
                while (nr2 > 9999)
                    nr2 -= 10000;

                while (nr1 < 1000)
                    nr1 += 1000;
                while (nr2 < 1000)
                    nr2 += 1000;

                // The expected string carries PrgID as its third group and xor as its fourth, so
                // the check is plain string equality over all four groups.
                string rn1 = nr1.ToString() + "-" + nr2.ToString() + "-" + PrgID.ToString() + "-" + xor.ToString();
                string rn2 = Konfigurationsdaten.RegNR1 + "-" + Konfigurationsdaten.RegNR2 + "-" + Konfigurationsdaten.RegNR3 + "-" + Konfigurationsdaten.RegNR4;
                if (rn1 == rn2)
                {
                    tb_RegName.IsEnabled = false;
                    tb_RegNr1.IsEnabled = false;
                    tb_RegNr2.IsEnabled = false;
                    tb_RegNr3.IsEnabled = false;
                    tb_RegNr4.IsEnabled = false;
                    Btn_reg.IsEnabled = false;
                    if (LANG_DE)
                    {
                        Btn_reg.Content = "Registrierung erfolgreich";
                    }
                    else
                    {
                        Btn_reg.Content = "Registration successful";
                    }
                    SHARE = false;
                    tb_RegName.Text = Konfigurationsdaten.RegName;
                    // Once the check passes, the stored numbers are not shown again.
                    tb_RegNr1.Text = "0000";
                    tb_RegNr2.Text = "0000";
                    tb_RegNr3.Text = "0000";
                    tb_RegNr4.Text = "0000";
                }
                else
                {
                    // Clearing the fields means MetroWindow_Closed stores an empty registration.
                    Konfigurationsdaten.RegName = "";
                    Konfigurationsdaten.RegNR1 = "";
                    Konfigurationsdaten.RegNR2 = "";
                    Konfigurationsdaten.RegNR3 = "";
                    Konfigurationsdaten.RegNR4 = "";
                    SHARE = true;
                }
            }
            else
            {
                Konfigurationsdaten.RegName = "";
                Konfigurationsdaten.RegNR1 = "";
                Konfigurationsdaten.RegNR2 = "";
                Konfigurationsdaten.RegNR3 = "";
                Konfigurationsdaten.RegNR4 = "";
                SHARE = true;
            }

        }

        /// <summary>
        /// Reads config.xml into a fresh Config_Data and copies its values into
        /// Konfigurationsdaten, decrypting the non-empty registration strings. Any failure, such as
        /// a missing file, unreadable XML or a decryption error, resets every setting to empty or
        /// zero. A first start therefore behaves like an unregistered one with no delay and no
        /// preselected sender.
        /// </summary>
        private void LadeKonfiguration()
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(Config_Data));
                Config_Data c = new Config_Data();
                using (StreamReader wr = new StreamReader(Konfigurationsdatei))
                {
                    c = ser.Deserialize(wr) as Config_Data;

                    if (!string.IsNullOrEmpty(c.RegName))
                        Konfigurationsdaten.RegName = Encryption.DecryptString(c.RegName, "PersonalOfficeMailer");
                    if (!string.IsNullOrEmpty(c.RegNR1))
                        Konfigurationsdaten.RegNR1 = Encryption.DecryptString(c.RegNR1, "PersonalOfficeMailer");
                    if (!string.IsNullOrEmpty(c.RegNR2))
                        Konfigurationsdaten.RegNR2 = Encryption.DecryptString(c.RegNR2, "PersonalOfficeMailer");
                    if (!string.IsNullOrEmpty(c.RegNR3))
                        Konfigurationsdaten.RegNR3 = Encryption.DecryptString(c.RegNR3, "PersonalOfficeMailer");
                    if (!string.IsNullOrEmpty(c.RegNR4))
                        Konfigurationsdaten.RegNR4 = Encryption.DecryptString(c.RegNR4, "PersonalOfficeMailer");

                    Konfigurationsdaten.Delay = c.Delay;
                    Konfigurationsdaten.LastSender = c.LastSender;

                    wr.Close();
                }
            }
            catch
            {
                Konfigurationsdaten.RegName = "";
                Konfigurationsdaten.RegNR1 = "";
                Konfigurationsdaten.RegNR2 = "";
                Konfigurationsdaten.RegNR3 = "";
                Konfigurationsdaten.RegNR4 = "";
                Konfigurationsdaten.Delay = 0;
                Konfigurationsdaten.LastSender = "";
            }

        }


        /// <summary>
        /// Runs a nested dispatcher loop until ExitFrame, queued at Background priority, ends it.
        /// Background ranks below input and render, so work already queued at those levels runs
        /// first: the UI repaints and clicks such as cancel are handled while the send loop
        /// occupies the UI thread. Because handlers run inside this call, they can change fields
        /// that the caller reads afterwards.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Setting Continue to false ends the frame that DoEvents pushed. The return value is not
        /// used.
        /// </summary>
        public object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }




        /// <summary>
        /// Copies the five text boxes into the settings and applies the same check as
        /// MetroWindow_Loaded. A match locks the inputs and clears SHARE, with a thank-you dialog
        /// shown only while the name box is still enabled. A mismatch clears the stored data, keeps
        /// SHARE set and shows an error. If any box is empty, nothing else happens and the copied
        /// values stay in the settings.
        /// </summary>
        private async void Btn_reg_Click(object sender, RoutedEventArgs e)   // registrieren
        {
            Konfigurationsdaten.RegName = tb_RegName.Text;
            Konfigurationsdaten.RegNR1 = tb_RegNr1.Text;
            Konfigurationsdaten.RegNR2 = tb_RegNr2.Text;
            Konfigurationsdaten.RegNR3 = tb_RegNr3.Text;
            Konfigurationsdaten.RegNR4 = tb_RegNr4.Text;

            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR1) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR2) &&
                                !string.IsNullOrEmpty(Konfigurationsdaten.RegNR3) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))   /// Registriert ?
            {
                int nr1 = 0, nr2 = 0, xor = 0;

                try
                {
                    nr1 = Convert.ToInt32(Konfigurationsdaten.RegNR3) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR4) * 2;
                    nr2 = Convert.ToInt32(Konfigurationsdaten.RegNR4) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR3) * 2;
                    xor = Convert.ToInt32(Konfigurationsdaten.RegNR4);
                }
                catch { }

                for (int i = 0; i < Konfigurationsdaten.RegName.Length; i++)
                {
                    int a = Konfigurationsdaten.RegName[i];
                    nr1 = nr1 + 4 + a * (int)10 / (int)3 + xor * 2;
                    nr2 = nr2 + 5 + a * (int)5 / (int)2 + xor * 3;
                }

                while (nr1 > 9999)
                    nr1 -= 10000;
                while (nr2 > 9999)
                    nr2 -= 10000;

                while (nr1 < 1000)
                    nr1 += 1000;
                while (nr2 < 1000)
                    nr2 += 1000;

                string rn1 = nr1.ToString() + "-" + nr2.ToString() + "-" + PrgID.ToString() + "-" + xor.ToString();
                string rn2 = Konfigurationsdaten.RegNR1 + "-" + Konfigurationsdaten.RegNR2 + "-" + Konfigurationsdaten.RegNR3 + "-" + Konfigurationsdaten.RegNR4;
                if (rn1 == rn2)
                {
                    if (tb_RegName.IsEnabled)
                    {
                        var settings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK" };
                        if (LANG_DE)
                        {
                            await this.ShowMessageAsync("Danke für Ihre Registrierung !", "Das Programm wurde für sie unter dem Namen " + Konfigurationsdaten.RegName + " registriert.", MessageDialogStyle.Affirmative, settings);
                        }
                        else
                        {
                            await this.ShowMessageAsync("Thank you for your registration !", "Your registration name: " + Konfigurationsdaten.RegName, MessageDialogStyle.Affirmative, settings);
                        }


                    }
                    tb_RegName.IsEnabled = false;
                    tb_RegNr1.IsEnabled = false;
                    tb_RegNr2.IsEnabled = false;
                    tb_RegNr3.IsEnabled = false;
                    tb_RegNr4.IsEnabled = false;
                    Btn_reg.IsEnabled = false;
                    if (LANG_DE)
                    {
                        Btn_reg.Content = "Registrierung erfolgreich";
                    }
                    else
                    {
                        Btn_reg.Content = "Registration successful";
                    }
                    SHARE = false;
                    tb_RegName.Text = Konfigurationsdaten.RegName;
                    tb_RegNr1.Text = "0000";
                    tb_RegNr2.Text = "0000";
                    tb_RegNr3.Text = "0000";
                    tb_RegNr4.Text = "0000";
                }
                else
                {
                    Konfigurationsdaten.RegName = "";
                    Konfigurationsdaten.RegNR1 = "";
                    Konfigurationsdaten.RegNR2 = "";
                    Konfigurationsdaten.RegNR3 = "";
                    Konfigurationsdaten.RegNR4 = "";
                    SHARE = true;
                    var settings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK" };
                    if (LANG_DE)
                    {
                        await this.ShowMessageAsync("Fehler !", "Die angegebenen Registrierungsdaten sind nicht korrekt.", MessageDialogStyle.Affirmative, settings);
                    }
                    else
                    {
                        await this.ShowMessageAsync("Error !", "The specified registration datas are incorrect", MessageDialogStyle.Affirmative, settings);
                    }

                }
            }
        }

        /// <summary>
        /// Inserts the clicked item's header, a [Column] placeholder, at the editor's current
        /// selection.
        /// </summary>
        private void mItem1_Click(object sender, RoutedEventArgs e)                 // An Cursorposition einfügen
        {
            MenuItem mitem = sender as MenuItem;
            richTextBoxAdv.Selection.InsertText(mitem.Header.ToString());
        }

        /// <summary>
        /// Replaces the subject's selected text with the character chosen in the Unicode dialog, or
        /// inserts it at the caret when nothing is selected.
        /// </summary>
        private void CM_Betreff_UnicodeClick(object sender, RoutedEventArgs e)    // Unicode einfügen
        {
            Unicode u = new Unicode();
            if ((bool)u.ShowDialog())
            {
                TB_Betreff.SelectedText = u.CB_Unicode.Text;
            }
        }

        /// <summary>
        /// Puts the clicked [Column] placeholder into the subject, in place of the selected text or
        /// at the caret.
        /// </summary>
        private void mItem2_Click(object sender, RoutedEventArgs e)                 // An Cursorposition in TB_Betreff einfügen
        {
            MenuItem mitem = sender as MenuItem;
            TB_Betreff.SelectedText = mitem.Header.ToString();
        }

        /// <summary>
        /// Restores a saved project: the subject, the data source, the recipient column and, when
        /// its file still exists, the message document. The source is reopened by type: 1 is an
        /// Excel sheet by name, 2 is CSV with the stored separator, 3 is an Access table, and 4 is
        /// Outlook contacts through the usual selection dialog. The placeholder menus and recipient
        /// list are rebuilt as in the other loaders. A source that fails is reported and the rest
        /// still applies, while an unreadable project file is reported by the outer catch.
        /// </summary>
        private void LoadProject_Click(object sender, RoutedEventArgs e)                // Projekt laden
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (LANG_DE)
            {
                openFileDialog.Filter = "Personal Mailer Projekt (*.pmxml)|*.pmxml";
            }
            else
            {
                openFileDialog.Filter = "Personal Mailer Project (*.pmxml)|*.pmxml";
            }
            if ((bool)openFileDialog.ShowDialog())
            {
                if (openFileDialog.FileName != "")
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        // The old data is cleared first, so a source that fails to load leaves no
                        // old rows behind in Tabelle.
                        Tabelle.Clear();
                        Tabelle.Columns.Clear();

                        try
                        {
                            XmlSerializer ser = new XmlSerializer(typeof(Projekt));
                            using (StreamReader wr = new StreamReader(openFileDialog.FileName))
                            {
                                Projekt p = ser.Deserialize(wr) as Projekt;
                                TB_Betreff.Text = p.Betreff;
                                last_db = p.Datenbank;
                                last_db_type = p.DatenbankTyp;
                                last_table = p.Tabelle;
                                last_table_index = p.TabelleIndex;
                                if (p.EmailText != "")
                                {
                                    if (File.Exists(p.EmailText))
                                    {
                                        richTextBoxAdv.Load(p.EmailText);
                                        last_doc = p.EmailText;
                                    }
                                }
                                if (p.DatenbankTyp == 1)
                                {
                                    try
                                    {
                                        ExcelEngine excelEngine = new ExcelEngine();
                                        IWorkbook workbook = excelEngine.Excel.Workbooks.Open(p.Datenbank, ExcelOpenType.Automatic);
                                        IWorksheet worksheet = workbook.Worksheets[p.Tabelle];
                                        Tabelle = worksheet.ExportDataTable(worksheet.UsedRange, ExcelExportDataTableOptions.ColumnNames);  //In DataTabelle exportieren
                                        myDataGrid.ItemsSource = new DataView(Tabelle);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (LANG_DE)
                                        {
                                            MessageBox.Show("Die Datenbank aus Ihrem Projekt konnte nicht geladen werden. :" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                        else
                                        {
                                            MessageBox.Show("The database from your project could not be loaded. :" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }

                                }
                                if (p.DatenbankTyp == 2)
                                {
                                    try
                                    {
                                        ExcelEngine excelEngine = new ExcelEngine();
                                        // For CSV projects the Tabelle field holds the separator
                                        // that DB_laden_Click stored.
                                        excelEngine.Excel.CSVSeparator = p.Tabelle;
                                        IWorkbook workbook = excelEngine.Excel.Workbooks.Open(p.Datenbank, ExcelOpenType.Automatic);
                                        IWorksheet worksheet = workbook.Worksheets[0];
                                        Tabelle = worksheet.ExportDataTable(worksheet.UsedRange, ExcelExportDataTableOptions.ColumnNames);  //In DataTabelle exportieren
                                        myDataGrid.ItemsSource = new DataView(Tabelle);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (LANG_DE)
                                        {
                                            MessageBox.Show("Die CSV Datei aus Ihrem Projekt konnte nicht geladen werden. :" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                        else
                                        {
                                            MessageBox.Show("The CSV file from your project could not be loaded. :" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }

                                }
                                if (p.DatenbankTyp == 3)
                                {
                                    try
                                    {
                                        OleDbConnection con = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + p.Datenbank);
                                        con.Open();
                                        OleDbCommand cmd = con.CreateCommand();
                                        // Any ] is removed from the stored name so it cannot end
                                        // the bracketed identifier early.
                                        cmd.CommandText = "SELECT * from [" + p.Tabelle.Replace("]", "") + "]";
                                        cmd.CommandType = CommandType.Text;
                                        OleDbDataAdapter sqlda = new OleDbDataAdapter(cmd);
                                        // Fill adds columns and rows to the cleared Tabelle object
                                        // itself, while the Excel and CSV branches replace Tabelle
                                        // with a new table.
                                        sqlda.Fill(Tabelle);
                                        myDataGrid.ItemsSource = new DataView(Tabelle);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (LANG_DE)
                                        {
                                            MessageBox.Show("Die Access Datenbank aus Ihrem Projekt konnte nicht geladen werden. :" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                        else
                                        {
                                            MessageBox.Show("The Access database from your project could not be loaded. :" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                                if (p.DatenbankTyp == 4)
                                {
                                    // Asks again for all contacts or a distribution list, and
                                    // reloads Tabelle from the choice made there.
                                    OutlookAdressen_laden_Click(sender, e);
                                }

                                wr.Close();

                                List<string> list = new List<string>();
                                if (LANG_DE)
                                {
                                    list.Add("Wählen Sie hier die Datenspalte, in der sich die Emailadressen befinden");
                                }
                                else
                                {
                                    list.Add("Select here the data column in which the email addresses are located");
                                }
                                myContextMenu.Items.Clear();
                                CM_Betreff.Items.Clear();

                                MenuItem mItem2 = new MenuItem();
                                mItem2.Header = "Unicode Zeichen einfügen";
                                mItem2.Click += CM_Betreff_UnicodeClick;
                                CM_Betreff.Items.Add(mItem2);
                                Separator MSeparator = new Separator();
                                CM_Betreff.Items.Add(MSeparator);

                                int index = 0;
                                int index2 = 0;
                                foreach (DataColumn c in Tabelle.Columns)
                                {
                                    string tabcol = c.ColumnName;
                                    MenuItem mItem = new MenuItem();
                                    mItem.Header = "[" + tabcol + "]";
                                    mItem.Click += mItem1_Click;
                                    myContextMenu.Items.Add(mItem);
                                    MenuItem mItemB = new MenuItem();
                                    mItemB.Header = "[" + tabcol + "]";
                                    mItemB.Click += mItem2_Click;
                                    CM_Betreff.Items.Add(mItemB);
                                    list.Add("[" + tabcol + "]");
                                    // Finds the stored recipient entry. index is its position in
                                    // the list, one past the column position because of the
                                    // prompt: with EmailFeld "[Email]" as the third column (index2
                                    // = 2), index becomes 3. If nothing matches, the prompt stays
                                    // selected.
                                    if ("[" + tabcol + "]" == p.EmailFeld)
                                    {
                                        index = index2 + 1;
                                    }
                                    index2++;
                                }
                                CB_Empfaenger.ItemsSource = null;     /// DropDown-Font Bug: erst auf NULL, dann Inhalte festlegen
                                CB_Empfaenger.Items.Clear();
                                CB_Empfaenger.ItemsSource = list;
                                CB_Empfaenger.SelectedIndex = index;  // Email Feld Index
                                if (LANG_DE)
                                {
                                    // The record count comes from the DataView bound to the grid.
                                    Label_Datenbank.Content = "Datenbank: " + p.Datenbank + "  -  Tabelle: " + p.Tabelle + "  -  " + ((DataView)myDataGrid.ItemsSource).Count.ToString() + " Datensätze";
                                }
                                else
                                {
                                    Label_Datenbank.Content = "Database: " + p.Datenbank + "  -  Table: " + p.Tabelle + "  -  " + ((DataView)myDataGrid.ItemsSource).Count.ToString() + " Records";
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Fehler Projektdatei :" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            UpdateInfo();
        }


        /// <summary>
        /// Saves the subject, the remembered data source (path, type, table or separator, sheet
        /// index), the recipient entry and the message document path to a .pmxml XML file. Only
        /// paths are stored. If the message was never loaded or saved, EmailText is empty and
        /// LoadProject_Click keeps whatever the editor holds.
        /// </summary>
        private void SaveProject_Click(object sender, RoutedEventArgs e)        // Projektdatei speichern
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(richTextBoxAdv.DocumentTitle);
            saveFileDialog.OverwritePrompt = true;

            if (LANG_DE)
            {
                saveFileDialog.Filter = "Personal Mailer Projekt (*.pmxml)|*.pmxml";
            }
            else
            {
                saveFileDialog.Filter = "Personal Mailer Project (*.pmxml)|*.pmxml";
            }

            if ((bool)saveFileDialog.ShowDialog())
            {
                if (saveFileDialog.FileName != "")
                {
                    Projekt p = new Projekt();
                    p.Betreff = TB_Betreff.Text;
                    p.Datenbank = last_db;
                    p.DatenbankTyp = last_db_type;
                    // The displayed entry, such as [Email], is stored. LoadProject_Click matches
                    // it against the rebuilt list.
                    p.EmailFeld = CB_Empfaenger.Text;
                    p.EmailText = last_doc;
                    p.Tabelle = last_table;
                    p.TabelleIndex = last_table_index;

                    using (StreamWriter wr = new StreamWriter(saveFileDialog.FileName))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(Projekt));
                        ser.Serialize(wr, p);
                        wr.Close();
                    }
                }
            }
        }


        /// <summary>
        /// Lets the user pick all contacts or one distribution list from the default Contacts
        /// folder and loads the people into Tabelle with sixteen fixed columns. The source is
        /// remembered as type 4 together with the group name. The menus and recipient list are
        /// rebuilt, with the recipient column left on the prompt.
        /// </summary>
        private void OutlookAdressen_laden_Click(object sender, RoutedEventArgs e)  // Adressen aus Outlook laden
        {
            Microsoft.Office.Interop.Outlook.NameSpace MAPI = OutlookApp.GetNamespace("MAPI");
            MAPIFolder contactsFolder = null;
            try
            {
                contactsFolder = MAPI.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            }
            catch (Exception ex)
            {
                if (LANG_DE)
                {
                    MessageBox.Show("Keinen Zugriff auf die Outlook Kontakte" + ex.Message);
                }
                else
                {
                    MessageBox.Show("No connection to outlook contacts" + ex.Message);
                }
                return;
            }

            // Entry 0 stands for all contacts, and each distribution list in the folder follows
            // under its name.
            List<string> distgroups = new List<string>();
            if (LANG_DE)
            {
                distgroups.Add("Kontakte");
            }
            else
            {
                distgroups.Add("Contacts");
            }
            foreach (object distlist in contactsFolder.Items)
            {
                if (distlist is Microsoft.Office.Interop.Outlook.DistListItem)
                {
                    distgroups.Add(((DistListItem)distlist).DLName);
                }
            }

            Auswahldialog a = new Auswahldialog(distgroups);
            if (LANG_DE)
            {
                a.lbl_Bezeichnung.Content = "Kontakte oder Empfängergruppe";
            }
            else
            {
                a.lbl_Bezeichnung.Content = "Contacts or recipent group";
            }

            if ((bool)a.ShowDialog())
            {
                Tabelle.Clear();
                Tabelle.Columns.Clear();

                // The column order matters, because the fill code below writes by position from 0
                // to 15.
                Tabelle.Columns.Add("Anrede");
                Tabelle.Columns.Add("Zusatz");
                Tabelle.Columns.Add("Firma");
                Tabelle.Columns.Add("Vorname");
                Tabelle.Columns.Add("Nachname");
                Tabelle.Columns.Add("Email1");
                Tabelle.Columns.Add("Email2");
                Tabelle.Columns.Add("Email3");
                Tabelle.Columns.Add("Privat-Strasse");
                Tabelle.Columns.Add("Privat-Plz");
                Tabelle.Columns.Add("Privat-Ort");
                Tabelle.Columns.Add("Privat-Adresse");
                Tabelle.Columns.Add("Gesch-Strasse");
                Tabelle.Columns.Add("Gesch-PLZ");
                Tabelle.Columns.Add("Gesch-Ort");
                Tabelle.Columns.Add("Gesch-Adresse");

                last_db = "Outlook";
                last_db_type = 4;
                last_table_index = 0;
                last_table = "";
                // For all contacts last_table stays empty.
                if (a.CB_Auswahl.SelectedIndex > 0)
                {
                    last_table = a.CB_Auswahl.SelectedValue.ToString();
                }
                myDataGrid.ItemsSource = new DataView(Tabelle);

                if (a.CB_Auswahl.SelectedIndex == 0)  /// nur die Kontakte
                {
                    // For an item that is not a contact, such as a distribution list, the as-cast
                    // gives null, the first property read throws, and the empty catch skips the
                    // item.
                    foreach (object item in contactsFolder.Items)
                    {
                        try
                        {
                            DataRow Adresse = Tabelle.NewRow();
                            Adresse[0] = (item as Microsoft.Office.Interop.Outlook.ContactItem).Title;
                            Adresse[1] = (item as Microsoft.Office.Interop.Outlook.ContactItem).Suffix;
                            Adresse[2] = (item as Microsoft.Office.Interop.Outlook.ContactItem).CompanyName;
                            Adresse[3] = (item as Microsoft.Office.Interop.Outlook.ContactItem).FirstName;
                            Adresse[4] = (item as Microsoft.Office.Interop.Outlook.ContactItem).LastName;
                            Adresse[5] = (item as Microsoft.Office.Interop.Outlook.ContactItem).Email1Address;
                            Adresse[6] = (item as Microsoft.Office.Interop.Outlook.ContactItem).Email2Address;
                            Adresse[7] = (item as Microsoft.Office.Interop.Outlook.ContactItem).Email3Address;
                            Adresse[8] = (item as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddressStreet;
                            Adresse[9] = (item as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddressPostalCode;
                            Adresse[10] = (item as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddressCity;
                            Adresse[11] = (item as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddress;
                            Adresse[12] = (item as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddressStreet;
                            Adresse[13] = (item as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddressPostalCode;
                            Adresse[14] = (item as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddressCity;
                            Adresse[15] = (item as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddress;
                            Tabelle.Rows.Add(Adresse);
                        }
                        catch { }
                    }
                }
                else
                {
                    foreach (object item in contactsFolder.Items)
                    {
                        if (item is Microsoft.Office.Interop.Outlook.DistListItem && (item as Microsoft.Office.Interop.Outlook.DistListItem).DLName == a.CB_Auswahl.SelectedValue.ToString())
                        {
                            // Members are numbered from 1. Each member's address is compared with
                            // Email1Address of every contact, so a member with no such contact is
                            // left out, and a contact is added once per matching member.
                            for (int i = 1; i <= (item as Microsoft.Office.Interop.Outlook.DistListItem).MemberCount; i++)
                            {
                                Microsoft.Office.Interop.Outlook.Recipient membermail = (item as Microsoft.Office.Interop.Outlook.DistListItem).GetMember(i);
                                foreach (object item2 in contactsFolder.Items)
                                {
                                    if (item2 is Microsoft.Office.Interop.Outlook.ContactItem && (item2 as Microsoft.Office.Interop.Outlook.ContactItem).Email1Address == membermail.Address)
                                    {
                                        DataRow Adresse = Tabelle.NewRow();
                                        Adresse[0] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).Title;
                                        Adresse[1] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).Suffix;
                                        Adresse[2] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).CompanyName;
                                        Adresse[3] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).FirstName;
                                        Adresse[4] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).LastName;
                                        Adresse[5] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).Email1Address;
                                        Adresse[6] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).Email2Address;
                                        Adresse[7] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).Email3Address;
                                        Adresse[8] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddressStreet;
                                        Adresse[9] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddressPostalCode;
                                        Adresse[10] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddressCity;
                                        Adresse[11] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).HomeAddress;
                                        Adresse[12] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddressStreet;
                                        Adresse[13] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddressPostalCode;
                                        Adresse[14] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddressCity;
                                        Adresse[15] = (item2 as Microsoft.Office.Interop.Outlook.ContactItem).BusinessAddress;
                                        Tabelle.Rows.Add(Adresse);
                                    }
                                }
                            }
                        }
                    }
                }

                List<string> list = new List<string>();
                if (LANG_DE)
                {
                    list.Add("Wählen Sie hier die Datenspalte, in der sich die Emailadressen befinden");
                }
                else
                {
                    list.Add("Select here the data column in which the email addresses are located");
                }
                myContextMenu.Items.Clear();
                CM_Betreff.Items.Clear();

                MenuItem mItem2 = new MenuItem();
                mItem2.Header = "Unicode Zeichen einfügen";
                mItem2.Click += CM_Betreff_UnicodeClick;
                CM_Betreff.Items.Add(mItem2);
                Separator MSeparator = new Separator();
                CM_Betreff.Items.Add(MSeparator);

                foreach (DataColumn c in Tabelle.Columns)
                {
                    string tabcol = c.ColumnName;
                    MenuItem mItem = new MenuItem();
                    mItem.Header = "[" + tabcol + "]";
                    mItem.Click += mItem1_Click;
                    myContextMenu.Items.Add(mItem);
                    MenuItem mItemB = new MenuItem();
                    mItemB.Header = "[" + tabcol + "]";
                    mItemB.Click += mItem2_Click;
                    CM_Betreff.Items.Add(mItemB);
                    list.Add("[" + tabcol + "]");
                }
                CB_Empfaenger.ItemsSource = null;     /// DropDown-Font Bug: erst auf NULL, dann Inhalte festlegen
                CB_Empfaenger.Items.Clear();
                CB_Empfaenger.ItemsSource = list;
                CB_Empfaenger.SelectedIndex = 0;
                if (LANG_DE)
                {
                    // The count is the number of rows just added to Tabelle.
                    Label_Datenbank.Content = "Datenbank: Outlook Kontakte" + " - " + Tabelle.Rows.Count.ToString() + " Kontakte";
                }
                else
                {
                    Label_Datenbank.Content = "Database: Outlook contacts" + " - " + Tabelle.Rows.Count.ToString() + " contacts";
                }

            }

        }

        /// <summary>
        /// Opens an Excel workbook or a CSV or TXT file and loads one sheet into Tabelle, with the
        /// first row as column names. CSV files ask for the separator, and workbooks with several
        /// sheets ask which sheet to use; the choice is remembered in the last_* fields for
        /// projects. The menus and recipient list are rebuilt, and a load error is shown in a
        /// MahApps dialog.
        /// </summary>
        private async void DB_laden_Click(object sender, RoutedEventArgs e)    // Excel Datenbank öffnen
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (LANG_DE)
            {
                openFileDialog.Filter = "Excel Dateien (*.xls;*.xlsx;*.xlsm;*.xlt;*.xltx)|*.xls;*.xlsx;*.xlsm;*.xlt;*.xltx|CSV Dateien (*.csv;*.txt)|*.csv;*.txt|" +
                    "Alle Dateien (*.*)|*.*";
            }
            else
            {
                openFileDialog.Filter = "Excel files (*.xls;*.xlsx;*.xlsm;*.xlt;*.xltx)|*.xls;*.xlsx;*.xlsm;*.xlt;*.xltx|CSV files (*.csv;*.txt)|*.csv;*.txt|" +
                    "all files (*.*)|*.*";
            }

            if ((bool)openFileDialog.ShowDialog())
            {
                if (openFileDialog.FileName != "")
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        ExcelEngine excelEngine = new ExcelEngine();
                        // Semicolon is the default separator, and it stays in effect when the
                        // separator dialog is cancelled.
                        excelEngine.Excel.CSVSeparator = ";";
                        List<string> endungen = new List<string>() { ".csv", ".txt" };
                        if (endungen.Contains(Path.GetExtension(openFileDialog.FileName)))
                        {
                            List<string> symbole = new List<string>() { ";", ",", "#" };
                            Auswahldialog a = new Auswahldialog(symbole);
                            if (LANG_DE)
                            {
                                a.lbl_Bezeichnung.Content = "Bitte wählen Sie das Trennzeichen der Tabelle";
                            }
                            else
                            {
                                a.lbl_Bezeichnung.Content = "Please select the delimiter of the table";
                            }
                            if ((bool)a.ShowDialog())
                            {
                                excelEngine.Excel.CSVSeparator = a.CB_Auswahl.SelectedValue.ToString();  // Trennzeichen in csv-Datei
                                last_db = openFileDialog.FileName;
                                last_db_type = 2;
                                last_table_index = 0;
                                // For CSV the separator is stored in last_table, and
                                // LoadProject_Click later sets it back as CSVSeparator.
                                last_table = a.CB_Auswahl.SelectedValue.ToString();
                            }
                        }
                        try
                        {
                            IWorkbook workbook = excelEngine.Excel.Workbooks.Open(openFileDialog.FileName, ExcelOpenType.Automatic);
                            // Sheet 0 is used unless another sheet is picked below. A CSV file
                            // opens as a workbook with a single sheet.
                            IWorksheet worksheet = workbook.Worksheets[0];
                            if (new List<string>() { ".xls", ".xlsx", ".xlsm", ".xlt", ".xltx" }.Contains(Path.GetExtension(openFileDialog.FileName)))
                            {
                                if (workbook.Worksheets.Count > 1)     /// mehrere Arbeitsmappen auswählen
                                {
                                    List<string> symbole = new List<string>();
                                    for (int i = 0; i < workbook.Worksheets.Count; i++)
                                    {
                                        symbole.Add(workbook.Worksheets[i].Name);
                                    }
                                    Auswahldialog a = new Auswahldialog(symbole);
                                    if (LANG_DE)
                                    {
                                        a.lbl_Bezeichnung.Content = "Bitte wählen Sie die gewünschte Tabelle";
                                    }
                                    else
                                    {
                                        a.lbl_Bezeichnung.Content = "Please select the desired table";
                                    }
                                    if ((bool)a.ShowDialog())
                                    {
                                        // Cancelling the sheet dialog keeps sheet 0 and leaves the
                                        // last_* fields unchanged.
                                        worksheet = workbook.Worksheets[a.CB_Auswahl.SelectedIndex];
                                        last_db = openFileDialog.FileName;
                                        last_db_type = 1;
                                        last_table_index = a.CB_Auswahl.SelectedIndex;
                                        last_table = worksheet.Name;
                                    }

                                }
                                else
                                {
                                    last_db = openFileDialog.FileName;
                                    last_db_type = 1;
                                    last_table_index = 0;
                                    last_table = worksheet.Name;
                                }
                            }

                            Tabelle = worksheet.ExportDataTable(worksheet.UsedRange, ExcelExportDataTableOptions.ColumnNames);  //In DataTabelle exportieren
                            DataView MyDataView = new DataView(Tabelle);
                            myDataGrid.ItemsSource = MyDataView;

                            List<string> list = new List<string>();
                            if (LANG_DE)
                            {
                                list.Add("Wählen Sie hier die Datenspalte, in der sich die Emailadressen befinden");
                            }
                            else
                            {
                                list.Add("Select here the data column in which the email addresses are located");
                            }
                            myContextMenu.Items.Clear();
                            CM_Betreff.Items.Clear();

                            MenuItem mItem2 = new MenuItem();
                            mItem2.Header = "Unicode Zeichen einfügen";
                            mItem2.Click += CM_Betreff_UnicodeClick;
                            CM_Betreff.Items.Add(mItem2);
                            Separator MSeparator = new Separator();
                            CM_Betreff.Items.Add(MSeparator);

                            foreach (DataColumn c in Tabelle.Columns)
                            {
                                string tabcol = c.ColumnName;
                                MenuItem mItem = new MenuItem();
                                mItem.Header = "[" + tabcol + "]";
                                mItem.Click += mItem1_Click;
                                myContextMenu.Items.Add(mItem);
                                MenuItem mItemB = new MenuItem();
                                mItemB.Header = "[" + tabcol + "]";
                                mItemB.Click += mItem2_Click;
                                CM_Betreff.Items.Add(mItemB);
                                list.Add("[" + tabcol + "]");
                            }
                            CB_Empfaenger.ItemsSource = null;     /// DropDown-Font Bug: erst auf NULL, dann Inhalte festlegen
                            CB_Empfaenger.Items.Clear();
                            CB_Empfaenger.ItemsSource = list;
                            CB_Empfaenger.SelectedIndex = 0;
                            if (LANG_DE)
                            {
                                // The record count leaves out the header row of the sheet.
                                Label_Datenbank.Content = "Datenbank: " + Path.GetFileName(openFileDialog.FileName) + "  -  Tabelle: " + worksheet.Name + "  -  " + (worksheet.Rows.Count() - 1).ToString() + " Datensätze";
                            }
                            else
                            {
                                Label_Datenbank.Content = "Database: " + Path.GetFileName(openFileDialog.FileName) + "  -  Table: " + worksheet.Name + "  -  " + (worksheet.Rows.Count() - 1).ToString() + " Records";
                            }

                        }
                        catch (Exception ex)
                        {
                            var settings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK" };
                            if (LANG_DE)
                            {
                                await this.ShowMessageAsync("Die Tabelle konnte nicht geladen werden !", ex.Message, MessageDialogStyle.Affirmative, settings);
                            }
                            else
                            {
                                await this.ShowMessageAsync("The table could not be loaded !", ex.Message, MessageDialogStyle.Affirmative, settings);
                            }

                        }
                    }
                }
            }
        }



        /// <summary>
        /// Opens an Access file through the ACE OLE DB provider, lists its tables and loads the
        /// chosen one into the existing Tabelle. Each stage (connection object, opening, schema,
        /// query) reports its own error and returns. The source is remembered as type 3 together
        /// with the table name.
        /// </summary>
        private void Access_laden_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            if (LANG_DE)
            {
                openFileDialog.Filter = "Access Dateien (*.mdb;*.accdb)|*.mdb;*.accdb";
            }
            else
            {
                openFileDialog.Filter = "Access Files (*.mdb;*.accdb)|*.mdb;*.accdb";
            }

            if ((bool)openFileDialog.ShowDialog())
            {
                if (openFileDialog.FileName != "")
                {
                    if (File.Exists(openFileDialog.FileName))
                    {
                        OleDbConnection con;
                        try
                        {
                            con = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + openFileDialog.FileName);
                        }
                        catch (Exception ex)
                        {
                            if (LANG_DE)
                            {
                                MessageBox.Show("Der Datenbank Provider Microsoft.ACE.OLEDB.12.0 fehlt. Fehlermeldung: " + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                MessageBox.Show("Missing database provider Microsoft.ACE.OLEDB.12.0. Errormessage: " + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            return;
                        }

                        try
                        {
                            con.Open();
                        }
                        catch (Exception ex)
                        {
                            if (LANG_DE)
                            {
                                MessageBox.Show("Keine Verbindung zur Datenbank. Möglicherweise ist Office nicht (vollständig) installiert oder Office und Personal Mailer sind in unterschiedlichen " +
                                    "Varianten 32/64 Bit installiert. Fehlermeldung: " + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                MessageBox.Show("No connection to the database. Office may not be (fully) installed, or Office and Personal Mailer are different " +
                                    "32/64 bit variants. Errormessage: " + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            return;
                        }
                        DataTable dt;
                        try
                        {
                            // GetSchema("Tables") returns one row per table-like object, with
                            // TABLE_NAME and TABLE_TYPE columns. Only rows whose type is exactly
                            // TABLE are offered for selection.
                            dt = con.GetSchema("Tables");  // Schema der Datenbank abfragen (Tabellen)
                        }
                        catch (Exception ex)
                        {
                            if (LANG_DE)
                            {
                                MessageBox.Show("Tabellen der Datenbank können nicht geladen werden. Fehlermeldung: " + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                MessageBox.Show("Tables of the database can not be loaded. Error message: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            return;
                        }

                        List<string> symbole = new List<string>();
                        foreach (DataRow row in dt.Rows)
                        {
                            if (row.Field<string>("TABLE_TYPE") == "TABLE")
                            {
                                symbole.Add(row.Field<string>("TABLE_NAME"));
                            }

                        }

                        Auswahldialog a = new Auswahldialog(symbole);
                        if (LANG_DE)
                        {
                            a.lbl_Bezeichnung.Content = "Bitte wählen Sie die gewünschte Tabelle";
                        }
                        else
                        {
                            a.lbl_Bezeichnung.Content = "Please select table";
                        }
                        if ((bool)a.ShowDialog())
                        {
                            OleDbCommand cmd = con.CreateCommand();
                            // ] is stripped from the name so it cannot end the bracketed
                            // identifier. The table, columns included, is cleared before Fill adds
                            // the new columns and rows.
                            cmd.CommandText = "SELECT * from [" + a.CB_Auswahl.SelectedValue.ToString().Replace("]", "") + "]";  // Tabelle auswählen und zu DataTable hinzu
                            cmd.CommandType = CommandType.Text;
                            Tabelle.Clear();
                            Tabelle.Columns.Clear();
                            try
                            {
                                OleDbDataAdapter sqlda = new OleDbDataAdapter(cmd);
                                sqlda.Fill(Tabelle);
                            }
                            catch (Exception ex)
                            {
                                if (LANG_DE)
                                {
                                    MessageBox.Show("Tabelle konnte nicht geladen werden: " + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                else
                                {
                                    MessageBox.Show("Could not load table: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                return;
                            }

                            last_db = openFileDialog.FileName;
                            last_db_type = 3;
                            last_table_index = 0;
                            last_table = a.CB_Auswahl.SelectedValue.ToString();

                            DataView MyDataView = new DataView(Tabelle);
                            myDataGrid.ItemsSource = MyDataView;
                            List<string> list = new List<string>();
                            if (LANG_DE)
                            {
                                list.Add("Wählen Sie hier die Datenspalte, in der sich die Emailadressen befinden");
                            }
                            else
                            {
                                list.Add("Select here the data column in which the email addresses are located");
                            }
                            myContextMenu.Items.Clear();
                            CM_Betreff.Items.Clear();
                            MenuItem mItem2 = new MenuItem();
                            if (LANG_DE)
                            {
                                mItem2.Header = "Unicode Zeichen einfügen";
                            }
                            else
                            {
                                mItem2.Header = "Insert unicode symbol";
                            }

                            mItem2.Click += CM_Betreff_UnicodeClick;
                            CM_Betreff.Items.Add(mItem2);
                            Separator MSeparator = new Separator();
                            CM_Betreff.Items.Add(MSeparator);

                            foreach (DataColumn c in Tabelle.Columns)
                            {
                                string tabcol = c.ColumnName;
                                MenuItem mItem = new MenuItem();
                                mItem.Header = "[" + tabcol + "]";
                                mItem.Click += mItem1_Click;
                                myContextMenu.Items.Add(mItem);
                                MenuItem mItemB = new MenuItem();
                                mItemB.Header = "[" + tabcol + "]";
                                mItemB.Click += mItem2_Click;
                                CM_Betreff.Items.Add(mItemB);
                                list.Add("[" + tabcol + "]");
                            }
                            CB_Empfaenger.ItemsSource = null;     /// DropDown-Font Bug: erst auf NULL, dann Inhalte festlegen
                            CB_Empfaenger.Items.Clear();
                            CB_Empfaenger.ItemsSource = list;
                            CB_Empfaenger.SelectedIndex = 0;
                            if (LANG_DE)
                            {
                                Label_Datenbank.Content = "Datenbank: " + con.DataSource + "  -  Tabelle: " + a.CB_Auswahl.SelectedValue.ToString() + "  -  " + ((DataView)myDataGrid.ItemsSource).Count.ToString() + " Datensätze";
                            }
                            else
                            {
                                Label_Datenbank.Content = "Database: " + con.DataSource + "  -  Table: " + a.CB_Auswahl.SelectedValue.ToString() + "  -  " + ((DataView)myDataGrid.ItemsSource).Count.ToString() + " Records";
                            }

                        }
                        // Fill has already copied the data into Tabelle, so the table does not
                        // depend on the closed connection.
                        con.Close();

                    }
                }
            }
        }


        private void FontColorPicker_SelectedBrushChanged(object sender, SelectedBrushChangedEventArgs e)
        {
            // Closes the split button that holds the colour picker once a colour has been chosen.
            SplitButton splitButton = (SplitButton)this.fontColorPicker.Parent;
            if (splitButton != null)
            {
                splitButton.IsDropDownOpen = false;
            }
        }

        private void ResetZoom_Click(object sender, RoutedEventArgs e)
        {
            if (this.richTextBoxAdv != null)
            {
                this.richTextBoxAdv.ResetZooming();
            }
        }
    }


    /// <summary>
    /// Settings that XmlSerializer stores in config.xml through their public fields. The Reg*
    /// strings hold the registration name and four number groups, encrypted in the file and plain
    /// in memory. Delay is the pause in seconds between messages, and LastSender is the SMTP
    /// address preselected in CB_Outlook.
    /// </summary>
    public class Config_Data
    {
        public string RegName;
        public string RegNR1;
        public string RegNR2;
        public string RegNR3;
        public string RegNR4;
        public int Delay;
        public string LastSender;
    }

    public class Projekt  // Projektdatei zur Datenbank und E-Mail
    {
        public string Betreff;
        public string Datenbank;
        public int DatenbankTyp;    // 1 = Excel, 2 = CSV, 3 = ACCESS, 4 = Outlook
        /// <summary>
        /// Depends on DatenbankTyp: the sheet name for Excel, the separator for CSV, the table name
        /// for Access, and the group name or an empty string for Outlook.
        /// </summary>
        public string Tabelle;
        /// <summary>
        /// The recipient entry as shown in CB_Empfaenger, such as [Email].
        /// </summary>
        public string EmailFeld;
        /// <summary>
        /// Path of the message document, or empty when none was loaded or saved.
        /// </summary>
        public string EmailText;
        /// <summary>
        /// Position of the chosen sheet in the workbook, and 0 for other sources.
        /// </summary>
        public int TabelleIndex;
    }
}
