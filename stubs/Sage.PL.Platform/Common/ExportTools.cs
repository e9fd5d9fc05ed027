// Stand-in for the host's export tools (Sage.PL.Common.Tools): the file an export writes to, the wait
// cursor, memory cleanup and the product version text. No dialog is shown: the file is the one the
// host (a test, the example) sets.
using System;
using System.Windows.Input;
using Sage.PL.Common.Interfaces;

namespace Sage.PL.Common.Tools
{
    public static class ExportDataHelper
    {
        /// <summary>
        /// The file the user chooses; <c>null</c> when the user cancels.
        /// </summary>
        public static string SavePath { get; set; }

        public static string GetSavePath(IShowMessage showMessage, string defaultFileName) => SavePath;

        public static string GetSavePathPdf(IShowMessage showMessage, string fileName = null, string initialDirectory = null) => SavePath;
    }

    /// <summary>
    /// Shows the wait cursor until disposed.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor previous = Mouse.OverrideCursor;

        public WaitCursor()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = this.previous;
        }
    }

    public static class MemoryCleanupHelper
    {
        public static void Collect(bool waitForPendingFinalizers = true)
        {
            GC.Collect();
            if (waitForPendingFinalizers)
            {
                GC.WaitForPendingFinalizers();
            }
        }
    }

    public static class VersionHelpers
    {
        /// <summary>
        /// The version as "major.minor.build" (e.g. "2025.1.3" for "2025.1.3.0").
        /// </summary>
        public static string GetReadableVersion(this string version)
            => Version.TryParse(version, out Version parsed) ? parsed.ToString(parsed.Build < 0 ? 2 : 3) : version;
    }
}
