// Stand-in for the host's exception tool (Sage.PL.Common.Tools): the message of an exception for the user.
using System;

namespace Sage.PL.Common.Tools
{
    public static class ExceptionExtensionsMethods
    {
        /// <summary>
        /// The messages of the exception and its inner exceptions, at most <paramref name="maxLength"/> characters.
        /// </summary>
        public static string GetMessage(this Exception exception, int maxLength = int.MaxValue)
        {
            string message = exception.Message;
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message += Environment.NewLine + inner.Message;
            }

            return message.Length > maxLength ? message.Substring(0, maxLength) : message;
        }
    }
}
