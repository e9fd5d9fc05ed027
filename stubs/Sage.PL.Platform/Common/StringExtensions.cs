// Stand-in for the host platform's string helpers (Sage.PL.Common.Tools): they do that work for real.
namespace Sage.PL.Common.Tools
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text of the value; an empty text for <c>null</c>.
        /// </summary>
        public static string ToStringSafeNull(this object value) => value?.ToString() ?? string.Empty;
    }
}
