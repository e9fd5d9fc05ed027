/*
 * Builds the company shared by the document tests by extending TestHost's base data for a chosen
 * current year. It adds cost and other accounts to the plan of year 2, a few account names, an
 * off-balance account with opening balances, four document type definitions and five documents
 * with their postings. Callers can open the same company as of an earlier year through the
 * parameter, while every added document stays in year 2. Document and Post keep the document table
 * compact.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Documents
{
    /// <summary>
    /// The test company with cost accounts, document types, documents with their postings and an off-balance account.
    /// </summary>
    internal static class DocumentsData
    {
        public static CompanyData Data(short currentYearId = 2)
        {
            CompanyData data = TestHost.Data(currentYearId: currentYearId);
            // The plan is keyed by year id, so these accounts exist only in year 2.
            data.AccountsPlan[2].AddRange(new[] { "099", "130", "402", "490", "501", "550", "640" });
            data.AccountNames = new Dictionary<string, string> { { "201", "Rozrachunki z odbiorcami" }, { "201-1", "Odbiorca A" }, { "401", "Materiały" }, { "501", "Koszty podstawowe" } };
            // Because 099 is off-balance, its opening debit of 5 is totalled apart from the
            // balance accounts.
            data.OffBalanceAccounts.Add("099");
            data.SpecialAccounts[6] = "490";
            data.OpeningBalances.Add(new OpeningBalance { YearId = 2, Account = "099", DebitAmount = 5m });
            data.OpeningBalances.Add(new OpeningBalance { YearId = 2, Account = "130", CreditAmount = 6m });
            data.DocumentDefinitions.AddRange(new[]
            {
                new DocumentDefinitionDTO { Id = 1, YearId = 2, DocumentShortcut = "PK", UserIds = { 7 } },
                new DocumentDefinitionDTO { Id = 2, YearId = 2, DocumentShortcut = "FZ", UserIds = { 7 } },
                new DocumentDefinitionDTO { Id = 3, YearId = 2, DocumentShortcut = "FS", UserIds = { 8 } },
                new DocumentDefinitionDTO { Id = 4, YearId = 2, DocumentShortcut = "KP", UserIds = { 7 }, Active = false }
            });
            // Document 3 is in the buffer and document 4 falls after May. Postings with Settled
            // false are the unsettled ones: 202-1-15 in document 2, 201-1 in documents 3 and 5.
            data.Documents.AddRange(new[]
            {
                Document(1, "PK", "2025-01-31", false, Post("401", 100m), Post("501", 60m), Post("550", 40m), Post("490", 0m, 100m)),
                Document(2, "FZ", "2025-02-10", false, Post("402", 50m), Post("501", 30m), Post("202-1-15", 0m, 50m, false)),
                Document(3, "FZ", "2025-03-20", true, Post("401", 20m), Post("640", 20m), Post("201-1", 0m, 20m, false)),
                Document(4, "PK", "2025-06-30", false, Post("401", 9m), Post("501", 1m)),
                Document(5, "FZ", "2025-04-02", false, Post("201-2", 0m, 5m, true), Post("201-1", 5m, 0m, false))
            });
            return data;
        }

        /// <summary>
        /// The number reads as type, id and "/2025", for example "FZ 2/2025". Both dates are parsed
        /// from the same ISO string.
        /// </summary>
        private static Document Document(int id, string type, string date, bool buffer, params DocumentPosting[] postings) => new Document
        {
            Id = id, YearId = 2, DocumentType = type, DocumentNumber = $"{type} {id}/2025", DocumentDate = System.DateTime.Parse(date),
            PeriodDate = System.DateTime.Parse(date), Buffer = buffer, Postings = new List<DocumentPosting>(postings)
        };

        /// <summary>
        /// Settled stays null unless it is passed, so only explicitly flagged postings take part in
        /// settlement checks.
        /// </summary>
        private static DocumentPosting Post(string account, decimal debit, decimal credit = 0m, bool? settled = null)
            => new DocumentPosting { Account = account, DebitAmount = debit, CreditAmount = credit, Settled = settled };
    }
}
