// Stand-in for the host platform's exception helpers (Sage.PL.Common.Tools).
using System;

namespace Sage.PL.Common.Tools
{
    public static class ExceptionExtensionsMethods
    {
        /// <summary>
        /// The messages of the exception and its inner exceptions, one a line, cut to the length.
        /// </summary>
        public static string GetMessage(this Exception exception, int maxLength = int.MaxValue)
        {
            string message = exception.Message;
            for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message += Environment.NewLine + inner.Message;
            }

            return message.Length > maxLength ? message.Substring(0, maxLength) : message;
        }
    }
}
