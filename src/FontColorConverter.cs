using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Binds the colour palette to the selection's font colour: a missing colour (mixed selection)
    /// shows as black.
    /// </summary>
    public class FontColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Color?) ?? Colors.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Color?)(Color)value;
        }
    }
}
