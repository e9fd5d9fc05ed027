/*
 * View-layer message texts kept as get-only properties; each read returns the same fixed literal.
 */
namespace Sage.PL.FK.Api.ViewLayer.Properties
{
    /// <summary>
    /// Teksty warstwy widoku
    /// </summary>
    internal static class Resources
    {
        internal static string CantEnterThirdSubjectInvoicesToBuffer => "Nie można wprowadzić do bufora faktur, w których firma występuje jako podmiot trzeci. Usuń je z zaznaczenia.";
    }
}
