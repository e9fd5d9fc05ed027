/*
 * Holds five independent flags for the accounting-records parameters view, with no logic; each
 * flag stays false until it is set.
 */
namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Ustawienia widoku parametrów zapisów na kontach
    /// </summary>
    public class AccountingRecordParametersViewSettings
    {
        public bool IncludeBufferRecords { get; set; }

        public bool IncludeFinancialResult { get; set; }

        public bool ShowComponentsBO { get; set; }

        public bool ShowOffsetAccounts { get; set; }

        public bool ShowRecordFeatures { get; set; }
    }
}
