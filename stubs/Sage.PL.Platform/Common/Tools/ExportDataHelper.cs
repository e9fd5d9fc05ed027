// Stand-in for the host's save file dialogs of exports (Sage.PL.Common.Tools): no dialog is shown;
// the path its caller (a test, the example host) set is the answer, none means cancelled.
using Sage.PL.Common.Interfaces;

namespace Sage.PL.Common.Tools
{
    public static class ExportDataHelper
    {
        /// <summary>
        /// The path the user chooses; <c>null</c> cancels the dialog.
        /// </summary>
        public static string SavePath { get; set; }

        /// <summary>
        /// The path of an Excel file to save to; <c>null</c> when cancelled.
        /// </summary>
        public static string GetSavePath(IShowMessage showMessage, string fileName) => SavePath;

        /// <summary>
        /// The path of a PDF file to save to; <c>null</c> when cancelled.
        /// </summary>
        public static string GetSavePathPdf(IShowMessage showMessage, string fileName = null, string initialDirectory = null) => SavePath;
    }
}
