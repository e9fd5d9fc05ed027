/*
 * Builds the positional argument array for the account-turnover SQL function from the parameters
 * kept by Initialize. The SQL function reads the values by position, so their order matters.
 * Initialize must run before GetSqlFunctionParameters.
 */
using System;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.CardIndex
{
    /// <summary>
    /// Parametry funkcji SQL obrotów kont: rok, konto, rodzaj, okres (od pierwszego dnia miesiąca "od"
    /// do ostatniego dnia miesiąca "do"), bufor, BO, konta pozabilansowe, przeksięgowania i waluta
    /// </summary>
    public class AccountingTurnoverFunctionParameters : IAccountingTurnoverFunctionParameters
    {
        private readonly IDateProvider dateProvider;
        /// <summary>
        /// Null until Initialize is called.
        /// </summary>
        private AccountingTurnoverParameters parameters;

        public AccountingTurnoverFunctionParameters(IDateProvider dateProvider)
        {
            this.dateProvider = dateProvider;
        }

        public void Initialize(AccountingTurnoverParameters parameters)
        {
            this.parameters = parameters;
        }

        public object[] GetSqlFunctionParameters()
        {
            // The year id comes from the date provider, not the parameters. The period runs from
            // day 1 of the from-month to the last day of the to-month, which is day 29 for a
            // February in a leap year. YearEndTransfer is sent as Int16 and the other flags as
            // Int32. An empty currency becomes the all-currencies text. Ten values in total.
            return new object[]
            {
                Convert.ToInt32(this.dateProvider.GetCurrentYearId()),
                this.parameters.Account.Value,
                this.parameters.Kind.Value,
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
