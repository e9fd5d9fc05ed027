/*
 * Validates EDP entry DTOs and stores them as card-index rows in the company data's EDP entry
 * list. Update and Delete lock that list, so id assignment and replacement do not interleave.
 * Update assigns new ids as well as replacing existing rows, converting the DTO's double amount
 * and enum values to their stored forms.
 */
using System.Linq;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Kontrola i zapis wpisów EDP w danych firmy (w pamięci)
    /// </summary>
    public class EDPEntriesService : IEDPEntriesService
    {
        private readonly CompanyData companyData;

        public EDPEntriesService(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public bool IsContractorReadOnly(EDPEntryDTO entry)
        {
            // The contractor becomes fixed once the entry is tied to a document or a settlement,
            // that is, once either id is positive.
            return entry.DocumentId > 0 || entry.SettlementId > 0;
        }

        public ValidationResult Validate(EDPEntryDTO entry)
        {
            var result = new ValidationResult();
            // The cast lets one pattern catch both a missing category and category value 0.
            if ((int?)entry.CategoryId is null or 0)
            {
                result.Errors.Add("Nie wskazano kategorii wpisu.");
            }

            if (entry.PeriodDate == null)
            {
                result.Errors.Add("Nie wskazano okresu wpisu.");
            }
            else if (entry.CategoryId == EDPCategory.Declaracja && entry.DeclarationId == 0)
            {
                result.Errors.Add("Nie znaleziono wzoru deklaracji dla okresu wpisu.");
            }

            // A zero amount is only a warning, so Errors can stay empty for such an entry.
            if (entry.Amount == 0d)
            {
                result.Warnings.Add("Kwota wpisu wynosi 0.");
            }

            return result;
        }

        public void Update(EDPEntryDTO entry)
        {
            lock (this.companyData.EDPEntries)
            {
                var entries = this.companyData.EDPEntries;
                if (entry.Id == 0)
                {
                    // The new id is the highest existing id plus 1, or 1 when the list is empty,
                    // e.g. ids 3 and 7 give 8. It is written back to the DTO and chosen under the
                    // lock, so two inserts cannot take the same id.
                    entry.Id = entries.Select(e => e.Id).DefaultIfEmpty().Max() + 1;
                }

                // Removing by id first makes Update an upsert; a non-zero id that is not in the
                // list is added under that id.
                entries.RemoveAll(e => e.Id == entry.Id);
                // The explicit double-to-decimal cast throws OverflowException for NaN, infinity
                // or out-of-range amounts. The Status text only tells WpisDoZeznania apart; every
                // other status reads "Oczekujący".
                entries.Add(new EDPEntryCardIndexDTO
                {
                    Id = entry.Id,
                    PeriodDate = entry.PeriodDate,
                    Amount = (decimal)entry.Amount,
                    AutomaticallyCalculatedAmount = entry.AutomaticallyCalculatedAmount,
                    CategoryId = (int?)entry.CategoryId,
                    DeclarationId = entry.DeclarationId,
                    DeclarationField = entry.DeclarationField,
                    StatusId = (int)entry.StatusId,
                    Status = entry.StatusId == EDPStatus.WpisDoZeznania ? "Wpis do zeznania" : "Oczekujący",
                    Account = entry.Account,
                    Description = entry.Description,
                    YearId = entry.YearId,
                    DocumentId = entry.DocumentId,
                    IdForSettlement = entry.IdForSettlement,
                    OperationDate = entry.OperationDate,
                    CreationDate = entry.CreationDate,
                    DocumentNumber = entry.DocumentNumber,
                    SettlementId = entry.SettlementId,
                    DocumentDate = entry.DocumentDate,
                    ContractorId = entry.ContractorId,
                    ContractorName = entry.ContractorName,
                    ContractorNIP = entry.ContractorNIP,
                    DeadlinePaymentDate = entry.DeadlinePaymentDate,
                    DateOfSettlementOrDisposal = entry.DateOfSettlementOrDisposal,
                    SettledAfterAccYear = entry.SettledAfterAccYear,
                    AttrJpkV7Doc = entry.AttrJpkV7Doc
                });
            }
        }

        public void Delete(int id)
        {
            lock (this.companyData.EDPEntries)
            {
                // An unknown id removes nothing and raises no error.
                this.companyData.EDPEntries.RemoveAll(e => e.Id == id);
            }
        }
    }
}
