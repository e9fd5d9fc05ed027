/*
 * Builds the rows of the card index of documents without settlements. It filters company documents
 * by an inclusive period range, by a comma-separated set of document types and by the buffer flag.
 * It then emits one numbered row for each unsettled posting, with the posting's account split into
 * six sort levels. Rows are rebuilt on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Wiersze kartoteki dokumentów bez rozrachunków: nierozliczone dekrety na kontach rozrachunkowych w dokumentach z okresu
    /// i typów z parametrów (z buforem tylko na życzenie)
    /// </summary>
    public class DocumentsWithoutSettlementCardIndexRepository
    {
        private readonly CompanyData companyData;

        public DocumentsWithoutSettlementCardIndexRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public List<DocumentsWithoutSettlementCardIndexDTO> Read(DocumentsWithoutSettlementParameters parameters)
        {
            // Types are matched exactly, with no trimming, so "A, B" produces " B", which does not
            // match "B". A null or empty parameter gives a set holding only the empty string,
            // which matches only documents with an empty type.
            var types = new HashSet<string>((parameters.DocumentTypes ?? string.Empty).Split(','));
            var rows = new List<DocumentsWithoutSettlementCardIndexDTO>();
            foreach (Document document in this.companyData.Documents.Where(d => d.PeriodDate >= parameters.PeriodFrom && d.PeriodDate <= parameters.PeriodTo
                && types.Contains(d.DocumentType) && (parameters.WithBuffer || !d.Buffer)))
            {
                // Only postings whose Settled compares equal to false become rows.
                foreach (DocumentPosting posting in document.Postings.Where(p => p.Settled == false))
                {
                    // Indexes 0 to 5 are read below, so Sorts must return at least six levels
                    // here.
                    int[] sort = CompanyData.Sorts(posting.Account);
                    // Id is the 1-based position in the whole result, so numbering continues from
                    // one document's postings to the next document's.
                    rows.Add(new DocumentsWithoutSettlementCardIndexDTO
                    {
                        Id = rows.Count + 1, DocumentType = document.DocumentType, DocumentNumber = document.DocumentNumber, DocumentDate = document.DocumentDate,
                        PeriodDate = document.PeriodDate, Account = posting.Account, Sort0 = sort[0], Sort1 = sort[1], Sort2 = sort[2], Sort3 = sort[3], Sort4 = sort[4],
                        Sort5 = sort[5], DebitAmount = posting.DebitAmount, CreditAmount = posting.CreditAmount, Buffer = document.Buffer
                    });
                }
            }

            return rows;
        }
    }
}
