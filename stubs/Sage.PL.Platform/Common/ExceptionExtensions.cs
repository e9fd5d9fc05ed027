// Stand-in for the host platform's exception tool (Sage.PL.Common.Tools): the text shown for an error.
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Tools
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The messages of the exception and of its inner exceptions, one a line, cut to <paramref name="maxLength"/> characters.
        /// </summary>
        public static string GetMessage(this Exception exception, int maxLength = int.MaxValue)
        {
            var messages = new List<string>();
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (!(e is AggregateException))
                    messages.Add(e.Message);
            }

            string message = string.Join(Environment.NewLine, messages);
            return message.Length > maxLength ? message.Substring(0, maxLength) : message;
        }
    }
}
