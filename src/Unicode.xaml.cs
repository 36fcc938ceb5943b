using MahApps.Metro.Controls;
using System.Windows;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Interaktionslogik für Unicode.xaml
    /// </summary>
    public partial class Unicode : MetroWindow
    {
        public Unicode()
        {
            InitializeComponent();
            // The first symbol is preselected, so OK always inserts one; the box is editable for
            // any other character.
            CB_Unicode.SelectedIndex = 0;
        }

        private void Btn_DialogOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
