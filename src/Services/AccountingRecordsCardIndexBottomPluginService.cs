/*
 * Turns summed debit and credit totals into balance strings for the bottom of an accounting
 * records card index. Whichever side is larger gets the difference formatted with "N", and the
 * other side gets the fixed "0,00" text. The two plain-amount methods take credit before debit,
 * while the two currency methods take debit before credit.
 */
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
	public class AccountingRecordsCardIndexBottomPluginService : IAccountingRecordsCardIndexBottomPluginService
	{
		private const string zero = "0,00";

		public string CalculateBalanceAllDebitAmount(decimal sumAllCreditAmount, decimal sumAllDebitAmount)
		{
			// Ties count as a debit balance here and as a credit balance in the next method, so
			// equal sums give a formatted zero on both sides; debit 150 and credit 100 give "50"
			// formatted by "N" here and "0,00" there.
			if (sumAllDebitAmount >= sumAllCreditAmount)
			{
				return (sumAllDebitAmount - sumAllCreditAmount).ToString("N");
			}
			return zero;
		}
		public string CalculateBalanceAllCreditAmount(decimal sumAllCreditAmount, decimal sumAllDebitAmount)
		{
			if (sumAllCreditAmount >= sumAllDebitAmount)
			{
				return (sumAllCreditAmount - sumAllDebitAmount).ToString("N");
			}
			return zero;
		}
		public string CalculateBalanceAllCurrencyCreditAmount(decimal sumAllCurrencyDebitAmount, decimal sumAllCurrencyCreditAmount)
		{
			if (sumAllCurrencyDebitAmount == decimal.Zero && sumAllCurrencyCreditAmount == decimal.Zero)
			{
				return zero;
			}
			// The comparison is strict, so equal currency sums get the constant on both sides.
			if (sumAllCurrencyCreditAmount > sumAllCurrencyDebitAmount)
			{
				return (sumAllCurrencyCreditAmount - sumAllCurrencyDebitAmount).ToString("N");
			}
			return zero;
		}
		public string CalculateBalanceAllCurrencyDebitAmount(decimal sumAllCurrencyDebitAmount, decimal sumAllCurrencyCreditAmount)
		{
			if (sumAllCurrencyDebitAmount == decimal.Zero && sumAllCurrencyCreditAmount == decimal.Zero)
			{
				return zero;
			}
			if (sumAllCurrencyDebitAmount > sumAllCurrencyCreditAmount)
			{
				return (sumAllCurrencyDebitAmount - sumAllCurrencyCreditAmount).ToString("N");
			}
			return zero;
		}
	}
}
