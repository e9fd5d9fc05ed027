// Stand-in for the host's exception tool (Sage.PL.Common.Tools): the messages of an exception and
// its inner exceptions, cut to a length.
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Tools
{
    public static class ExceptionExtensionsMethods
    {
        public static string GetMessage(this Exception exception, int maxLength = int.MaxValue)
        {
            var messages = new List<string>();
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }

            string message = string.Join(Environment.NewLine, messages);
            return message.Length > maxLength ? message.Substring(0, maxLength) : message;
        }
    }
}
