using System;
using System.Globalization;
using System.Windows.Data;

namespace ShewhartControlCards.HelperClasses
{
    /// <summary>
    /// Shows a double as text and reads typed text back in the binding's culture. Text that is not
    /// a number leaves the source unchanged.
    /// </summary>
    public class StringToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            if (double.TryParse(value as string, NumberStyles.Float, culture, out result))
            {
                return result;
            }
            return Binding.DoNothing;
        }
    }
}
