using System;
using System.Globalization;
using System.Windows.Data;

namespace ShewhartControlCards.HelperClasses
{
    /// <summary>
    /// Rounds a double to the number of decimals given as the converter parameter (an int).
    /// </summary>
    public class DoubleRoundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Round((double)value, (int)parameter);
        }

        // The rounded cells are for display only, so edits are not written back.
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
