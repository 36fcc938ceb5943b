using Syncfusion.Windows.Controls.RichTextBoxAdv;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Binds a highlight colour button to the selection's HighlightColor: the button is checked
    /// when the selection has the colour named in ConverterParameter, and clicking it applies that
    /// colour.
    /// </summary>
    public class HighlightColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (HighlightColor?)Enum.Parse(typeof(HighlightColor), (string)parameter);
        }
    }
}
