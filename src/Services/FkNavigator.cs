/*
 * Routes FK navigation requests to host services. Account and contractor choices go through the
 * shell navigator's named choose lists. Documents open through the card index forms navigator, and
 * contractors through the contractor UI service. Account entries open in a new card index window
 * whose parameters are first stored in the accounting records filter manager under a fresh unique
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Nawigacja FK przez okna wyboru hosta: listy "AccountsPlan" (plan kont) i "Contractors" (kontrahenci), oraz przez formularze kartotek hosta
    /// </summary>
    public class FkNavigator : IFkNavigator
    {
        private readonly IShellNavigator shellNavigator;
        private readonly IDateProvider dateProvider;
        private readonly ICardIndexFormsNavigator cardIndexFormsNavigator;
        private readonly IContractorsUIService contractorsUIService;
        private readonly IAccountingRecordsCardIndexFilterManager accountingRecordsFilterManager;

        public FkNavigator(IShellNavigator shellNavigator, IDateProvider dateProvider, ICardIndexFormsNavigator cardIndexFormsNavigator, IContractorsUIService contractorsUIService, IAccountingRecordsCardIndexFilterManager accountingRecordsFilterManager)
        {
            this.shellNavigator = shellNavigator;
            this.dateProvider = dateProvider;
            this.cardIndexFormsNavigator = cardIndexFormsNavigator;
            this.contractorsUIService = contractorsUIService;
            this.accountingRecordsFilterManager = accountingRecordsFilterManager;
        }

        public void ChooseAccountsFromPlan(object owner, Action<int, IList<string>> chosen, Action closed)
        {
            // Chosen items are converted to strings, and the year id is read inside the callback,
            // when the choice is made.
            this.shellNavigator.Choose("AccountsPlan", owner, items => chosen(this.dateProvider.GetCurrentYearId(), items.Select(i => i.ToString()).ToList()), closed);
        }

        public void ChoseContractor(object owner, int contractorId, Action<int> chosen, Action closed = null)
        {
            // Only the first chosen item is used, converted with Convert.ToInt32.
            this.shellNavigator.Choose("Contractors", owner, items => chosen(Convert.ToInt32(items.First())), closed);
        }

        /// <summary>
        /// Formularz dokumentu "Document" do podglądu; rok, rejestr i pozycja idą w argumentach otwarcia
        /// </summary>
        public void OpenDocument(int yearId, int registerId, int documentId, int position)
        {
            // Opens view-only. The extra arguments are passed in the order year, register,
            // position, with the document id given separately.
            this.cardIndexFormsNavigator.OpenForm(new OpenEditFormArgs("Document", FormState.ViewOnly, documentId, new object[] { yearId, registerId, position }));
        }

        public void OpenContractor(int contractorId, bool edit)
        {
            // edit true opens the contractor form for editing, otherwise view-only.
            this.contractorsUIService.ShowContractorForm(contractorId, edit ? FormState.Edit : FormState.ViewOnly);
        }

        public void CloseCompany()
        {
            this.shellNavigator.CloseCompany();
        }

        /// <summary>
        /// Nowe okno zapisów na kontach z parametrami jak przy przejściu z obrotów: konto, okres (narastająco od bilansu otwarcia), bufor i wynik finansowy
        /// </summary>
        public void OpenAccountEntries(string account, int buffer, int excludeFinancialResult, int accumulated, string period)
        {
            // A new GUID on each call gives each opened window its own parameter set.
            var uid = new UniqueElement(Guid.NewGuid().ToString());
            // accumulated 1 sets PeriodFrom to "BO", otherwise both ends are period + "-01", so
            // period P gives "P-01". buffer 1 gives "true" and anything else "false", lower-cased.
            // excludeFinancialResult 0 gives YearEndTransfer "True" and anything else "False",
            // keeping bool.ToString casing. EXTCurrency is always the fixed value.
            var parameters = new XDocument(new XElement("AccountingTurnoverParameters",
                new XElement("Account", account),
                new XElement("PeriodFrom", accumulated == 1 ? "BO" : period + "-01"),
                new XElement("PeriodTo", period + "-01"),
                new XElement("Buffer", (buffer == 1).ToString().ToLowerInvariant()),
                new XElement("YearEndTransfer", (excludeFinancialResult == 0).ToString()),
                new XElement("EXTCurrency", "Wszystkie")));
            // The parameters must be stored under uid before OpenView, which passes the same uid
            // to the new view.
            this.accountingRecordsFilterManager.CreateParametersFromTurnoversFor(uid, parameters);
            this.shellNavigator.OpenView("AccountingRecordsCardIndexView", uid);
        }
    }
}
