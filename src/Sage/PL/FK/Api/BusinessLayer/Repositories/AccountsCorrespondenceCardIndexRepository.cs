/*
 * Builds account-correspondence rows from the in-memory company data. Each document whose period
 * date lies in the inclusive range and whose type is in the comma-separated type list gets one
 * row. The row sums the document's postings on the selected accounts by the account's first digit
 * (4, 5 or 6), then gets debit and credit differences, 4 minus 5 and 6. It is kept only when some
 * amount is nonzero and, if only documents with a difference are requested, a difference is
 * nonzero.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Wiersze kartoteki korespondencji kont: dla każdego dokumentu z okresu i typów z parametrów kwoty na kontach źródłowych
    /// (zespół 4) i docelowych (zespoły 5 i 6) oraz różnice między nimi
    /// </summary>
    public class AccountsCorrespondenceCardIndexRepository
    {
        private readonly CompanyData companyData;

        public AccountsCorrespondenceCardIndexRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<AccountsCorrespondenceCardIndexDTO> Read(AccountsCorrespondenceParameters parameters)
        {
            var types = Split(parameters.DocumentTypes);
            var accounts = Split(parameters.SourceAccounts);
            // Source and target lists are merged into one set, so a posting matches whichever list
            // names its synthetic account; entries are trimmed and compared exactly.
            accounts.UnionWith(Split(parameters.TargetAccounts));
            var rows = new List<AccountsCorrespondenceCardIndexDTO>();
            foreach (Document document in this.companyData.Documents.Where(d => d.PeriodDate >= parameters.PeriodFrom && d.PeriodDate <= parameters.PeriodTo && types.Contains(d.DocumentType)))
            {
                var row = new AccountsCorrespondenceCardIndexDTO { Id = document.Id, DocumentType = document.DocumentType, DocumentNumber = document.DocumentNumber, PeriodDate = document.PeriodDate };
                // Only the segment before the first '-' is compared, so the lists hold synthetic
                // accounts: "401" matches postings on "401-1-3".
                foreach (DocumentPosting posting in document.Postings.Where(p => accounts.Contains(p.Account.Split('-')[0])))
                {
                    // Matched postings whose account starts with any other digit add nothing to
                    // the sums.
                    switch (posting.Account[0])
                    {
                        case '4':
                            row.DebitAmount4 += posting.DebitAmount;
                            row.CreditAmount4 += posting.CreditAmount;
                            break;
                        case '5':
                            row.DebitAmount5 += posting.DebitAmount;
                            row.CreditAmount5 += posting.CreditAmount;
                            break;
                        case '6':
                            row.DebitAmount6 += posting.DebitAmount;
                            row.CreditAmount6 += posting.CreditAmount;
                            break;
                    }
                }

                row.DebitDifference = row.DebitAmount4 - row.DebitAmount5 - row.DebitAmount6;
                row.CreditDifference = row.CreditAmount4 - row.CreditAmount5 - row.CreditAmount6;
                bool hasAmounts = new[] { row.DebitAmount4, row.CreditAmount4, row.DebitAmount5, row.CreditAmount5, row.DebitAmount6, row.CreditAmount6 }.Any(a => a != 0m);
                // Example: debits of 100 on 4, 60 on 5 and 40 on 6 give a debit difference of 0,
                // so with zero credits the row is dropped when ShowDocumentsWithDifference is 1
                // and kept otherwise.
                if (hasAmounts && (parameters.ShowDocumentsWithDifference != 1 || row.DebitDifference != 0m || row.CreditDifference != 0m))
                {
                    rows.Add(row);
                }
            }

            return rows;
        }

        private static HashSet<string> Split(string text) => new HashSet<string>((text ?? string.Empty).Split(',').Select(x => x.Trim()));
    }
}
