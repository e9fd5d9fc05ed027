using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ViewLayer.Export
{
    /// <summary>
    /// Sumy obrotów rozpoczęcia wierszy kartoteki, osobno kont bilansowych i pozabilansowych
    /// </summary>
    public static class OpeningTurnoversSummaryCalculator
    {
        /// <summary>
        /// Liczy tylko konta syntetyczne: ich kwoty obejmują kwoty kont analitycznych, więc żadna kwota nie jest liczona dwa razy
        /// </summary>
        public static OpeningTurnoversSummaryDTO Calculate(IEnumerable<OpeningTurnoversCardIndexDTO> rows)
        {
            var synthetics = rows.Where(row => row.IsSyntheticAccount).ToList();
            return new OpeningTurnoversSummaryDTO
            {
                BalanceDebit = synthetics.Where(row => !row.IsOffBalance).Sum(row => row.Debit),
                BalanceCredit = synthetics.Where(row => !row.IsOffBalance).Sum(row => row.Credit),
                OffBalanceDebit = synthetics.Where(row => row.IsOffBalance).Sum(row => row.Debit),
                OffBalanceCredit = synthetics.Where(row => row.IsOffBalance).Sum(row => row.Credit),
            };
        }
    }
}
