// Stand-in for DevExpress.Xpf.Editors.Helpers: turns an editor's value into a date.
using System;
using System.Globalization;

namespace DevExpress.Xpf.Editors.Helpers
{
    public static class ObjectToDateTimeConverter
    {
        /// <summary>
        /// The value as a date: a date stays, a text is parsed; anything else gives DateTime.MinValue.
        /// </summary>
        public static DateTime TryConvertToDateTime(object value)
        {
            switch (value)
            {
                case DateTime date:
                    return date;
                case string text when DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed)
                                      || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed):
                    return parsed;
                default:
                    return DateTime.MinValue;
            }
        }
    }
}
