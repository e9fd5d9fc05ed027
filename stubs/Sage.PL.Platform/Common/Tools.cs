// Stand-in for the host platform's session data and tools (Sage.PL.Common.Tools): no file dialog is
// shown; the path chosen is the one its caller (a test, the example host) set.
using System;
using Sage.PL.Common.Interfaces;

namespace Sage.PL.Common.Tools
{
    /// <summary>
    /// The host's working session.
    /// </summary>
    public class ServerSession
    {
        public Guid SessionId { get; set; } = Guid.NewGuid();
    }

    /// <summary>
    /// Export helpers of the host.
    /// </summary>
    public static class ExportDataHelper
    {
        /// <summary>
        /// The path the user chooses in the save dialog; <c>null</c>: the dialog is cancelled.
        /// </summary>
        public static string ChosenPath { get; set; }

        /// <summary>
        /// Asks for the path of a PDF file to save; <c>null</c> when cancelled.
        /// </summary>
        public static string GetSavePathPdf(IShowMessage showMessage, string initialFileName, string initialDirectory) => ChosenPath;
    }

    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the exception for the user.
        /// </summary>
        public static string GetMessage(this Exception exception) => exception.Message;
    }
}

namespace Sage.PL.Common.Tools.Extensions
{
    // The host's extension methods; the view layer calls none of them.
    internal static class ToolsExtensions
    {
    }
}

namespace Sage.PL.Common.Types.Globalization
{
    // The host's globalization types; the view layer names none of them.
    internal static class GlobalizationTypes
    {
    }
}
