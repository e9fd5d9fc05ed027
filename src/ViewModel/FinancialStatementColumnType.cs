/*
 * Lists the four kinds of value a financial-statement column holds: text, currency, date or
 * number.
 */
namespace Sage.PL.FK.Api.ViewLayer.ViewModel;

public enum FinancialStatementColumnType
{
    Text,
    Currency,
    Date,
    Number
}
