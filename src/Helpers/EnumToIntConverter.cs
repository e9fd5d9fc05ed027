using System;
using System.Globalization;
using System.Windows.Data;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    /// <summary>
    /// Pokazuje wartość wyliczenia jako liczbę (np. Id pozycji listy); wybrana liczba wraca jako wartość wyliczenia właściwości
    /// </summary>
    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : (object)System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : Enum.ToObject(Nullable.GetUnderlyingType(targetType) ?? targetType, value);
        }
    }
}
