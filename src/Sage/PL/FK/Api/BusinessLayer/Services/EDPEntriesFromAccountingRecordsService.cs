/*
 * Turns selected accounting records from the company data into pending EDP entries. It then checks
 * those entries against a field of their declaration pattern and saves them one by one through the
 * EDP entries service. The declaration type is read once from the category, and each record's
 * pattern is looked up for that record's month. Validate treats DeclarationId 0 as having no
 * pattern. The creation date comes from the date provider's posting date, and the user is the
 * logged-in user.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Users.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Wpisy EDP z zapisów księgowych danych firmy: wpis na kwotę zapisu, w jego okresie, na jego koncie i dokumencie
    /// </summary>
    public class EDPEntriesFromAccountingRecordsService : IEDPEntriesFromAccountingRecordsService
    {
        private readonly CompanyData companyData;
        private readonly IEDPEntriesService entriesService;
        private readonly IEDPCategoriesRepository categoriesRepository;
        private readonly IDeclarationPatternsRepository declarationPatternsRepository;
        private readonly IDateProvider dateProvider;
        private readonly ILoginService loginService;

        public EDPEntriesFromAccountingRecordsService(CompanyData companyData, IEDPEntriesService entriesService, IEDPCategoriesRepository categoriesRepository,
            IDeclarationPatternsRepository declarationPatternsRepository, IDateProvider dateProvider, ILoginService loginService)
        {
            this.companyData = companyData;
            this.entriesService = entriesService;
            this.categoriesRepository = categoriesRepository;
            this.declarationPatternsRepository = declarationPatternsRepository;
            this.dateProvider = dateProvider;
            this.loginService = loginService;
        }

        public List<EDPEntryDTO> PrepareEDPEntriesBasedOnAccountingRecords(List<int> accountingRecordsId, int categoryId, int declarationField)
        {
            var declarationType = this.categoriesRepository.ReadDeclarationTypeCategory(categoryId);
            // Ids not found among the records are skipped without notice, and the output follows
            // record order rather than list order. Amount adds debit and credit before converting
            // to double, so debit 100 with credit 0 gives 100. The pattern lookup key is the
            // period formatted as "yyyy-MM", e.g. 2024-03. DocumentId takes the record's
            // DocumentNumber, and DocumentNumber takes its text form.
            return this.companyData.AccountingRecords.Where(r => accountingRecordsId.Contains(r.Id)).Select(r => new EDPEntryDTO
            {
                PeriodDate = r.PeriodDate,
                Amount = (double)(r.DebitAmount + r.CreditAmount),
                CategoryId = (EDPCategory)categoryId,
                DeclarationId = this.declarationPatternsRepository.ReadDeclarationPatternIdForPeriod(declarationType, r.PeriodDate.ToString("yyyy-MM")),
                DeclarationField = this.declarationPatternsRepository.ConvertDeclarationField(declarationField, true),
                StatusId = EDPStatus.Oczekujacy,
                Account = r.Account,
                YearId = r.YearId,
                DocumentId = r.DocumentNumber,
                DocumentNumber = r.DocumentNumberText,
                DocumentDate = r.DocumentDate,
                OperationDate = r.OperationDate,
                IdForSettlement = r.Id,
                CreationDate = this.dateProvider.GetCurrentPostingDate(),
                UserId = this.loginService.CurrentUser.Id
            }).ToList();
        }

        public EDPDeclarationValidationResult ValidateEDPEntries(List<EDPEntryDTO> entries, int declarationField)
        {
            // Błąd wpisu przeważa nad ostrzeżeniem o polu wyliczanym
            var results = entries.Select(entry => this.Validate(entry, declarationField)).ToList();
            // The first non-warning result in entry order wins. For example, [CalculatedField,
            // ForbiddenField, NoDeclaration] gives ForbiddenField, and an empty list gives
            // Correct.
            var errors = results.Where(r => r != EDPDeclarationValidationResult.Correct && r != EDPDeclarationValidationResult.CalculatedField).ToList();
            if (errors.Any())
            {
                return errors[0];
            }

            return results.Contains(EDPDeclarationValidationResult.CalculatedField) ? EDPDeclarationValidationResult.CalculatedField : EDPDeclarationValidationResult.Correct;
        }

        public void CreateEDPEntries(List<EDPEntryDTO> entries)
        {
            // Each entry goes to the service's Update as it stands; no validation is repeated
            // here.
            entries.ForEach(this.entriesService.Update);
        }

        private EDPDeclarationValidationResult Validate(EDPEntryDTO entry, int declarationField)
        {
            // An entry without a pattern has nothing to look fields up in, so the field lookup is
            // skipped.
            if (entry.DeclarationId == 0)
            {
                return EDPDeclarationValidationResult.NoDeclaration;
            }

            var field = this.declarationPatternsRepository.ReadDeclarationField(entry.DeclarationId, declarationField);
            // Checks run in order: missing field, then forbidden, then calculated. A field that is
            // both forbidden and calculated is therefore reported as forbidden.
            return field == null ? EDPDeclarationValidationResult.NoViewFieldInSelectedDeclaration
                : field.Forbidden ? EDPDeclarationValidationResult.ForbiddenField
                : field.Calculated ? EDPDeclarationValidationResult.CalculatedField
                : EDPDeclarationValidationResult.Correct;
        }
    }
}
