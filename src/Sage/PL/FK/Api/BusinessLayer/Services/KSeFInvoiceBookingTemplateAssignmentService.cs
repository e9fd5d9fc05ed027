/*
 * Checks a selection of KSeF invoices and a chosen booking template, returning messages rather
 * than throwing. It then records the template against each invoice's contractor NIP in the company
 * data map shared with KSeFBookingTemplateService, and mirrors the value onto the invoice DTOs.
 * Template id 0 means removing the assignment. AssignBookingTemplate repeats none of the checks.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.PL.Common.eArchive.DTO;
using Sage.PL.FK.Api.BusinessLayer.Helpers;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Przypisanie wzorca księgowania kontrahentom faktur KSeF; przypisania trzymane w danych firmy wg NIP kontrahenta
    /// </summary>
    public class KSeFInvoiceBookingTemplateAssignmentService : IKSeFInvoiceBookingTemplateAssignmentService
    {
        private readonly CompanyData companyData;
        private readonly IBookingTemplateRepository bookingTemplateRepository;
        private readonly IDateProvider dateProvider;

        public KSeFInvoiceBookingTemplateAssignmentService(CompanyData companyData, IBookingTemplateRepository bookingTemplateRepository, IDateProvider dateProvider)
        {
            this.companyData = companyData;
            this.bookingTemplateRepository = bookingTemplateRepository;
            this.dateProvider = dateProvider;
        }

        public List<string> ValidateInvoices(IList<KSeFCardIndexDTO> invoices)
        {
            var errors = new List<string>();
            // A null or empty selection returns only this message, and the other checks are
            // skipped.
            if (invoices == null || invoices.Count == 0)
            {
                errors.Add("Nie wybrano faktur.");
                return errors;
            }

            // The third-party check takes the place of the mixed-kind check. The NIP check runs on
            // its own, so at most two messages come back.
            if (invoices.Any(i => i.GetKind() == InvoiceBoundEnumType.FirstSubjectWithSecondSubjectAddress))
                errors.Add("Nie można przypisać wzorca fakturom, w których firma występuje jako podmiot trzeci.");
            else if (invoices.Select(i => i.GetKind()).Distinct().Count() > 1)
                errors.Add("Nie można przypisać jednego wzorca fakturom zakupowym i sprzedażowym. Wybierz dokumenty tego samego rodzaju.");

            if (invoices.Any(i => string.IsNullOrEmpty(i.ContractorNip)))
                errors.Add("Nie można przypisać wzorca fakturom bez NIP kontrahenta.");

            return errors;
        }

        public List<string> ValidateTemplate(int? templateId, IList<KSeFCardIndexDTO> invoices)
        {
            var errors = new List<string>();
            // null means no template was chosen, and 0 passes without a lookup because it means
            // removal. Any other id must be among the templates read for the current year.
            if (templateId == null)
                errors.Add("Nie wybrano wzorca.");
            else if (templateId != 0 && !this.bookingTemplateRepository.ReadTemplatesShort(this.dateProvider.GetCurrentYearId(), true, false).Any(t => t.Id == templateId))
                errors.Add("Wybrany wzorzec nie istnieje lub jest nieaktywny.");

            return errors;
        }

        public void AssignBookingTemplate(IList<KSeFCardIndexDTO> invoices, int templateId)
        {
            lock (this.companyData.ContractorBookingTemplates)
            {
                // Every invoice receives the same template, so several invoices with one NIP just
                // write the same value again.
                foreach (KSeFCardIndexDTO invoice in invoices)
                {
                    if (templateId == 0)
                        this.companyData.ContractorBookingTemplates.Remove(invoice.ContractorNip);
                    else
                        this.companyData.ContractorBookingTemplates[invoice.ContractorNip] = templateId;

                    // Removal sets null on the DTO, matching a map that no longer holds the NIP.
                    invoice.TemplateId = templateId == 0 ? (int?)null : templateId;
                }
            }
        }
    }
}
