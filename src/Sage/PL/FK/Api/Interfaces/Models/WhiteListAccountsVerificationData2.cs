namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Pozycja weryfikacji rachunku kontrahenta na białej liście (płatność do przelewu)
    /// </summary>
    public class WhiteListAccountsVerificationData2
    {
        public bool IsSelected { get; set; }

        public int ContractorPosition { get; set; }

        public string ContractorName { get; set; }

        public string AccountNumber { get; set; }

        public string DocumentNumber { get; set; }

        public double AmountOfTransaction { get; set; }

        public double AmountOfVatTax { get; set; }
    }
}
