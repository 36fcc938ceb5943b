/*
 * Modal window that lists the given strings in a combo box, preselects the first one and closes
 * with a positive result on OK.
 */
using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.Windows;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Interaktionslogik für Auswahldialog.xaml
    /// </summary>
    public partial class Auswahldialog : MetroWindow
    {
        public Auswahldialog(List<string> Liste_Auswahl)
        {
            InitializeComponent();
            CB_Auswahl.ItemsSource = Liste_Auswahl;
            CB_Auswahl.SelectedIndex = 0;
        }

        private void Btn_DialogOk_Click(object sender, RoutedEventArgs e)
        { 
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            DialogResult = true;
        }
    }
}
