/*
 * Holds four independent flags for the account-turnover parameters view; all are false by default
 * and nothing checks them.
 */
namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Ustawienia widoku parametrów obrotów kont
    /// </summary>
    public class AccountingTurnoverParametersViewSettings
    {
        public bool IncludeBufferRecords { get; set; }

        public bool IncludeBOInTurnovers { get; set; }

        public bool IncludeOffBalanceAccounts { get; set; }

        public bool IncludeYearEndTransfers { get; set; }
    }
}
