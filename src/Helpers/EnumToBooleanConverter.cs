using System;
using System.Globalization;
using System.Windows.Data;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    /// <summary>
    /// Zaznaczenie przycisku opcji dla wartości wyliczenia podanej w parametrze; zaznaczony przycisk ustawia tę wartość
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public static readonly EnumToBooleanConverter Instance = new EnumToBooleanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? parameter : Binding.DoNothing;
        }
    }
}
