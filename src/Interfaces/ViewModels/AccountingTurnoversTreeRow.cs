using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels
{
    /// <summary>
    /// Wiersz drzewa obrotów kont; salda pokazuje jedno- albo dwustronnie wg <see cref="DisplayMode"/>
    /// </summary>
    public class AccountingTurnoversTreeRow
    {
        private readonly decimal[] balances = new decimal[12];

        public AccountingTurnoversTreeRow()
        {
        }

        /// <summary>
        /// Salda otwarcia, obroty narastająco i salda: jednostronne i dwustronne, Wn i Ma
        /// </summary>
        public AccountingTurnoversTreeRow(
            decimal debitOpeningBalanceOneSided, decimal debitOpeningBalanceTwoSided,
            decimal creditOpeningBalanceOneSided, decimal creditOpeningBalanceTwoSided,
            decimal debitAmountYTDWithOneSidedBO, decimal debitAmountYTDWithTwoSidedBO,
            decimal creditAmountYTDWithOneSidedBO, decimal creditAmountYTDWithTwoSidedBO,
            decimal debitBalanceOneSided, decimal debitBalanceTwoSided,
            decimal creditBalanceOneSided, decimal creditBalanceTwoSided)
        {
            this.balances = new[]
            {
                debitOpeningBalanceOneSided, debitOpeningBalanceTwoSided, creditOpeningBalanceOneSided, creditOpeningBalanceTwoSided,
                debitAmountYTDWithOneSidedBO, debitAmountYTDWithTwoSidedBO, creditAmountYTDWithOneSidedBO, creditAmountYTDWithTwoSidedBO,
                debitBalanceOneSided, debitBalanceTwoSided, creditBalanceOneSided, creditBalanceTwoSided
            };
        }

        /// <summary>
        /// Identyfikator węzła drzewa
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Identyfikator węzła nadrzędnego; brak dla kont syntetycznych
        /// </summary>
        public int? ParentId { get; set; }

        /// <summary>
        /// Rok obrotowy obrotów (kolumna filtra kartoteki obrotów)
        /// </summary>
        public short YearId { get; set; }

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

        public bool LastLevel { get; set; }

        /// <summary>
        /// 0 - konto zwykłe, 1 - konto słownikowe, 2 - konto słownikowe kontrahentów
        /// </summary>
        public int IsDictionary { get; set; }

        public bool HasActiveChildAccounts { get; set; }

        /// <summary>
        /// Trwa doczytywanie kont podrzędnych
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Konta podrzędne zostały doczytane
        /// </summary>
        public bool IsExpanded { get; set; }

        public BalanceDisplayMode DisplayMode { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        public decimal DebitOpeningBalance => this.Balance(0);

        public decimal CreditOpeningBalance => this.Balance(2);

        public decimal DebitAmountYTD => this.Balance(4);

        public decimal CreditAmountYTD => this.Balance(6);

        public decimal DebitBalance => this.Balance(8);

        public decimal CreditBalance => this.Balance(10);

        private decimal Balance(int oneSidedIndex)
            => this.balances[this.DisplayMode == BalanceDisplayMode.OneSided ? oneSidedIndex : oneSidedIndex + 1];
    }
}
