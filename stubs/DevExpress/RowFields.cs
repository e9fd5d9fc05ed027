// Part of the DevExpress stand-in, standing in for no DevExpress type: the grid, tree list and
// report stand-ins read a data row's field by its name, and the field a plain "[Field]" expression names.
using System.Reflection;
using System.Text.RegularExpressions;

namespace DevExpress
{
    internal static class RowFields
    {
        /// <summary>
        /// The row's public property of that name; <c>null</c> when the row has none.
        /// </summary>
        internal static PropertyInfo Property(object row, string name) => row.GetType().GetProperty(name);

        /// <summary>
        /// The value of the row's field of that name; <c>null</c> without a name or when the row has no such field.
        /// </summary>
        internal static object Value(object row, string name) => name == null ? null : Property(row, name)?.GetValue(row);

        /// <summary>
        /// The field a plain field expression, "[Field]", names; <c>null</c> for any other expression or none.
        /// </summary>
        internal static string FieldOf(string expression)
        {
            Match field = Regex.Match(expression ?? string.Empty, @"^\[(\w+)\]$");
            return field.Success ? field.Groups[1].Value : null;
        }
    }
}
