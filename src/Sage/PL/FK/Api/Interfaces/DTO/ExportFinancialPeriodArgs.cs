/*
 * Immutable result of the export-parameters dialog. It records whether the dialog was approved,
 * the period bounds as text and whether buffered entries are included. The constructor fixes every
 * value.
 */
namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// Parametry eksportu danych okresu obrachunkowego
    /// </summary>
    public class ExportFinancialPeriodArgs
    {
        public ExportFinancialPeriodArgs(bool approved, string periodFrom, string periodTo, bool includeBuffer)
        {
            this.Approved = approved;
            this.PeriodFrom = periodFrom;
            this.PeriodTo = periodTo;
            this.IncludeBuffer = includeBuffer;
        }

        /// <summary>
        /// Czy użytkownik zatwierdził parametry
        /// </summary>
        public bool Approved { get; }

        /// <summary>
        /// The bounds are kept as strings and are not parsed or checked here.
        /// </summary>
        public string PeriodFrom { get; }

        public string PeriodTo { get; }

        public bool IncludeBuffer { get; }
    }
}
