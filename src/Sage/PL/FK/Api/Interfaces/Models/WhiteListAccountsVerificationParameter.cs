namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Parametry okna sprawdzania rachunków na białej liście VAT
    /// </summary>
    public class WhiteListAccountsVerificationParameter
    {
        /// <summary>
        /// Napis przycisku zatwierdzenia; pusty ukrywa przycisk
        /// </summary>
        public string ApplyButtonContent { get; set; } = string.Empty;

        /// <summary>
        /// Przelew zbiorczy w mechanizmie podzielonej płatności: pokazuje kolumny kwoty VAT i ostrzeżeń
        /// </summary>
        public bool BulkTransferOfSplitPayment { get; set; }
    }
}
