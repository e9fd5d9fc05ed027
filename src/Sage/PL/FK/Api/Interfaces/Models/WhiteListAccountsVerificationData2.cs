namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Rozrachunek do sprawdzenia przed przelewem zbiorczym: z rachunkiem, nazwą kontrahenta i kwotą VAT (podzielona płatność)
    /// </summary>
    public class WhiteListAccountsVerificationData2 : WhiteListAccountsVerificationData
    {
        public int AccountId { get; set; }

        public string ContractorName { get; set; }

        /// <summary>
        /// Numer dokumentu pokazywany w zestawieniu przelewów
        /// </summary>
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Numer (pozycja) kontrahenta na liście kontrahentów
        /// </summary>
        public int ContractorPosition { get; set; }

        /// <summary>
        /// Kwota przelewu
        /// </summary>
        public decimal AmountOfTransaction { get; set; }

        /// <summary>
        /// Kwota VAT przelewu
        /// </summary>
        public decimal AmountOfVatTax { get; set; }

        /// <summary>
        /// Kontrahent ma rozrachunek bez rachunku albo kilka różnych rachunków
        /// </summary>
        public bool IsErrorInData { get; set; }
    }
}
