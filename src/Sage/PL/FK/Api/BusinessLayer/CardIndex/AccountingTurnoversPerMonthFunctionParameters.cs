/*
 * Builds the positional argument array for the monthly-turnover SQL function. It matches the
 * account-turnover list except that there is no kind value, giving nine values. Initialize must
 * store the parameters before GetSqlFunctionParameters reads them. The year id comes from the date
 * provider.
 */
using System;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.CardIndex
{
    /// <summary>
    /// Parametry funkcji SQL obrotów konta w miesiącach: rok, konto, okres, bufor, BO, konta pozabilansowe, przeksięgowania i waluta
    /// </summary>
    public class AccountingTurnoversPerMonthFunctionParameters : IAccountingTurnoversPerMonthFunctionParameters
    {
        private readonly IDateProvider dateProvider;
        private AccountingTurnoverPerMonthParameters parameters;

        public AccountingTurnoversPerMonthFunctionParameters(IDateProvider dateProvider)
        {
            this.dateProvider = dateProvider;
        }

        public void Initialize(AccountingTurnoverPerMonthParameters parameters)
        {
            this.parameters = parameters;
        }

        public object[] GetSqlFunctionParameters()
        {
            // From and to are widened to whole months, for example a to-date in a leap-year
            // February ends on day 29. YearEndTransfer is sent as Int16 and the other flags as
            // Int32. An empty or null currency becomes the all-currencies text.
            return new object[]
            {
                Convert.ToInt32(this.dateProvider.GetCurrentYearId()),
                this.parameters.Account.Value,
                FunctionParametersPeriod.MonthBegin(this.parameters.PeriodFrom.Value),
                FunctionParametersPeriod.MonthEnd(this.parameters.PeriodTo.Value),
                Convert.ToInt32(this.parameters.Buffer.Value),
                Convert.ToInt32(this.parameters.IncludeBO.Value),
                Convert.ToInt32(this.parameters.OffBalanceAccounts.Value),
                Convert.ToInt16(this.parameters.YearEndTransfer.Value),
                FunctionParametersPeriod.Currency(this.parameters.EXTCurrency.Value)
            };
        }
    }
}
