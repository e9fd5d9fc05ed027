/*
 * Declares the four balance calculations of the card index's bottom panel; each takes a pair of
 * sums and returns the balance as text.
 */
namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Salda dolnego panelu kartoteki zapisów na kontach
    /// </summary>
    public interface IAccountingRecordsCardIndexBottomPluginService
    {
        /// <summary>
        /// The plain-amount methods take the credit sum first, while the currency methods take the
        /// debit sum first.
        /// </summary>
        string CalculateBalanceAllDebitAmount(decimal sumAllCreditAmount, decimal sumAllDebitAmount);

        string CalculateBalanceAllCreditAmount(decimal sumAllCreditAmount, decimal sumAllDebitAmount);

        string CalculateBalanceAllCurrencyDebitAmount(decimal sumAllCurrencyDebitAmount, decimal sumAllCurrencyCreditAmount);

        string CalculateBalanceAllCurrencyCreditAmount(decimal sumAllCurrencyDebitAmount, decimal sumAllCurrencyCreditAmount);
    }
}
