/*
 * Modal window with a single text field: each caller entry becomes a context menu item that
 * inserts its bracketed name into the field, a button fills the field with a path picked in a file
 * dialog, and OK closes with a positive result.
 */
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Interaktionslogik für Dateianhang.xaml
    /// </summary>
    public partial class Dateianhang : MetroWindow
    {
        public Dateianhang(List<string> Liste_Auswahl)
        {
            InitializeComponent();
            foreach (string Eintrag in Liste_Auswahl)
            {
                MenuItem Bezeichner = new MenuItem();
                Bezeichner.Header = "[" + Eintrag + "]";
                Bezeichner.Click += mItem1_Click;
                CM_Textfeld.Items.Add(Bezeichner);
            }
        }

        private void mItem1_Click(object sender, RoutedEventArgs e)
        {
            MenuItem Inhalt = sender as MenuItem;
            // Assigning SelectedText replaces the highlighted text, or inserts at the caret if
            // nothing is selected; for example, an entry Name inserts [Name].
            Eingabe.SelectedText = Inhalt.Header.ToString();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                // Replaces the whole field; a cancelled dialog leaves it unchanged.
                Eingabe.Text = openFileDialog.FileName;
            }
            
        }

        private void Btn_DialogOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
