using System;
using System.Globalization;
using System.Windows.Data;

namespace ShewhartControlCards.HelperClasses
{
    /// <summary>
    /// Joins a radio button to one value of a property: the parameter is that value as text, an
    /// enum member name or a number. The button is checked while the property has the value, and
    /// checking it sets the value; unchecking leaves the property to the button checked instead.
    /// </summary>
    public class RadioButtonValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString().Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(bool)value)
            {
                return Binding.DoNothing;
            }
            return targetType.IsEnum
                ? Enum.Parse(targetType, (string)parameter)
                : System.Convert.ChangeType(parameter, targetType, CultureInfo.InvariantCulture);
        }
    }
}
