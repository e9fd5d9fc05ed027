namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Zapytanie o sumy zaznaczonych wierszy kartoteki zapisów na kontach
    /// </summary>
    public class AccountingRecordsCardIndexRepositoryRequest
    {
        /// <summary>
        /// Podzapytanie siatki: "SELECT Id FROM ...(parametry) WHERE Id IN (identyfikatory)"
        /// </summary>
        public string Subquery { get; set; }

        public object RequestOwner { get; set; }
    }

    /// <summary>
    /// Zapytanie o sumy zaznaczonych wierszy kartoteki obrotów na ostatnim poziomie analityki
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelCardIndexRequest
    {
        /// <summary>
        /// Podzapytanie siatki: "SELECT Id FROM ...(parametry) WHERE Id IN (identyfikatory)"
        /// </summary>
        public string Subquery { get; set; }

        public object RequestOwner { get; set; }
    }
}
