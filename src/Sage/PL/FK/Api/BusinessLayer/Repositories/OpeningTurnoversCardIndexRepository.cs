/*
 * Builds opening turnover rows for a year. Opening balances are grouped by the part of the account
 * before the first '-'. Each group gives a synthetic row holding the summed debit and credit,
 * followed by one row per analytic account. Ids run 1-based across the whole list in group order.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Wiersze kartoteki obrotów rozpoczęcia roku: konta syntetyczne z sumą bilansów otwarcia ich kont, a pod nimi konta analityczne
    /// </summary>
    public class OpeningTurnoversCardIndexRepository
    {
        private readonly CompanyData companyData;

        public OpeningTurnoversCardIndexRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<OpeningTurnoversCardIndexDTO> Read(short yearId)
        {
            var rows = new List<OpeningTurnoversCardIndexDTO>();
            // "100-2-1" and "100-3" both fall into group "100", and a balance booked on "100"
            // itself joins the same group.
            foreach (var synthetic in this.companyData.OpeningBalances.Where(b => b.YearId == yearId).GroupBy(b => b.Account.Split('-')[0]))
            {
                // The off-balance flag of the synthetic account is applied to every row of its
                // group.
                bool offBalance = this.companyData.IsOffBalance(synthetic.Key);
                rows.Add(this.Row(rows.Count + 1, synthetic.Key, synthetic.Sum(b => b.DebitAmount), synthetic.Sum(b => b.CreditAmount), true, offBalance));
                // A balance booked directly on the synthetic account counts in the group sum but
                // gets no row of its own.
                foreach (OpeningBalance balance in synthetic.Where(b => b.Account != synthetic.Key))
                {
                    rows.Add(this.Row(rows.Count + 1, balance.Account, balance.DebitAmount, balance.CreditAmount, false, offBalance));
                }
            }

            return rows;
        }

        private OpeningTurnoversCardIndexDTO Row(int id, string account, decimal debit, decimal credit, bool synthetic, bool offBalance)
        {
            return new OpeningTurnoversCardIndexDTO
            {
                Id = id, Account = account, AccountName = this.companyData.ReadAccountName(account), Debit = debit, Credit = credit, IsSyntheticAccount = synthetic, IsOffBalance = offBalance
            };
        }
    }
}
