using System;
using System.Globalization;
using System.Windows.Data;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    /// <summary>
    /// Zaznacza przycisk opcji, gdy wartość wyliczenia równa się parametrowi; zaznaczenie przycisku ustawia tę wartość
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, true) ? parameter : Binding.DoNothing;
        }
    }
}
