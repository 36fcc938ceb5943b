using System;
using System.Globalization;
using System.Windows.Data;

namespace PersonalOfficeMailer
{
    /// <summary>
    /// Binds a list button to ListViewModel.ListName: the button is checked when ListName is the
    /// list named in ConverterParameter. Checking it sets that list, unchecking it removes the list.
    /// </summary>
    public class ListToggleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? parameter : "NoList";
        }
    }
}
