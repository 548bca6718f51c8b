using System;
using System.Globalization;
using System.Windows.Data;

namespace ShewhartControlCards.HelperClasses
{
    /// <summary>
    /// Shows a date in the binding's culture.
    /// </summary>
    public class DateCultureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).ToString(culture);
        }

        // The date cells are for display only, so edits are not written back.
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
