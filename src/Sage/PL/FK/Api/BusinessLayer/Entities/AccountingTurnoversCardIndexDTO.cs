namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki obrotów kont
    /// </summary>
    public class AccountingTurnoversCardIndexDTO
    {
        /// <summary>
        /// Identyfikator wiersza, niepowtarzalny we wszystkich odczytach
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Rok obrotowy obrotów (kolumna filtra kartoteki)
        /// </summary>
        public short YearId { get; set; }

        /// <summary>
        /// Numer konta
        /// </summary>
        public string Account { get; set; }

        public string AccountName { get; set; }

        /// <summary>
        /// Numery segmentów konta do sortowania (Sort0 - segment syntetyczny, 0 - brak segmentu)
        /// </summary>
        public int Sort0 { get; set; }

        public int Sort1 { get; set; }

        public int Sort2 { get; set; }

        public int Sort3 { get; set; }

        public int Sort4 { get; set; }

        public int Sort5 { get; set; }

        /// <summary>
        /// Konto ostatniego poziomu analityki (bez kont podrzędnych)
        /// </summary>
        public bool LastLevel { get; set; }

        /// <summary>
        /// 0 - konto zwykłe, 1 - konto słownikowe, 2 - konto słownikowe kontrahentów
        /// </summary>
        public int IsDictionary { get; set; }

        /// <summary>
        /// Konto ma aktywne konta podrzędne
        /// </summary>
        public bool HasActiveChildAccounts { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        #region Salda jednostronne i dwustronne

        public decimal DebitOpeningBalance_OneSided { get; set; }

        public decimal DebitOpeningBalance_TwoSided { get; set; }

        public decimal CreditOpeningBalance_OneSided { get; set; }

        public decimal CreditOpeningBalance_TwoSided { get; set; }

        public decimal DebitAmountYTD_WithOneSidedBO { get; set; }

        public decimal DebitAmountYTD_WithTwoSidedBO { get; set; }

        public decimal CreditAmountYTD_WithOneSidedBO { get; set; }

        public decimal CreditAmountYTD_WithTwoSidedBO { get; set; }

        public decimal DebitBalance_OneSided { get; set; }

        public decimal DebitBalance_TwoSided { get; set; }

        public decimal CreditBalance_OneSided { get; set; }

        public decimal CreditBalance_TwoSided { get; set; }

        #endregion
    }
}
