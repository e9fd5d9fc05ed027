using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kartoteka zapisów na kontach: zapisy danych firmy wg parametrów okna z menadżera filtra zapisów
    /// </summary>
    public class AccountingRecordsCardIndexRepository : IAccountingRecordsCardIndexRepository
    {
        private readonly CompanyData companyData;
        private readonly IAccountingRecordsCardIndexFilterManager filterManager;

        public AccountingRecordsCardIndexRepository(CompanyData companyData, IAccountingRecordsCardIndexFilterManager filterManager)
        {
            this.companyData = companyData;
            this.filterManager = filterManager;
        }

        /// <summary>
        /// Parametry okna trzyma menadżer filtra zapisów; tu tylko sprawdzenie, czy wskazują okno
        /// </summary>
        public bool UpdateAccountingRecordParametersSettings(XDocument parameters)
        {
            return !string.IsNullOrEmpty(parameters.Root?.Element("Uid")?.Value);
        }

        /// <summary>
        /// Zapisów BO ani składników BO dane firmy nie mają (tylko bilanse otwarcia kont), więc nie ma czego przygotować
        /// </summary>
        public void FillAccountingRecordsBOORComponentsBO(XDocument parameters)
        {
        }

        public void DeleteFromAccountingRecordsBOORComponentsBO(string uniqueId)
        {
        }

        public IEnumerable<SqlParameter> GetSqlFunctionDbParameters(IUniqueElement uniqueElement)
        {
            return this.filterManager.GetQueryParametersFor(uniqueElement).Select(p => new SqlParameter("@" + p.Item1, p.Item2)).ToList();
        }

        /// <summary>
        /// Zapisy okna (funkcja kartoteki): zapisy na kontach i maskach kont parametrów okna wskazanego parametrem zapytania
        /// "uniqueId" (z formularza albo z przejścia z obrotów), z buforem albo bez; okres, kwoty, walutę i wynik finansowy
        /// zawęża filtr kartoteki
        /// </summary>
        public List<AccountingRecordsCardIndexDTO> ReadAccountingRecordsFor(IEnumerable<Tuple<string, object>> queryParameters)
        {
            string uid = queryParameters?.FirstOrDefault(p => p.Item1 == "uniqueId")?.Item2 as string;
            string stored = uid == null ? null : this.filterManager.GetParametersFor(new UniqueElement(uid));
            if (string.IsNullOrEmpty(stored))
            {
                return new List<AccountingRecordsCardIndexDTO>();
            }

            var windowParameters = XDocument.Parse(stored);

            // Zapisy bufora pomija tylko wartość false (jak filtr kartoteki)
            bool withoutBuffer = bool.TryParse((string)windowParameters.Root.Element("Buffer"), out bool buffer) && !buffer;
            var inFilter = CompanyData.ReadAccountFilter((string)windowParameters.Root.Element("Account"));
            return this.companyData.AccountingRecords
                .Where(r => !(withoutBuffer && r.Buffer))
                .Where(r => inFilter(r.Account))
                .ToList();
        }

        public List<AccountingRecordsCardIndexDTO> ReadAccountingRecordsSummaryFor(AccountingRecordsCardIndexRepositoryRequest request)
        {
            var ids = CardIndexSubquery.ReadIds(request.Subquery);
            return this.companyData.AccountingRecords
                .Where(r => ids.Contains(r.Id))
                .GroupBy(r => r.Currency)
                .Select(g => new AccountingRecordsCardIndexDTO
                {
                    Currency = g.Key,
                    DebitAmount = g.Sum(r => r.DebitAmount),
                    CreditAmount = g.Sum(r => r.CreditAmount),
                    CurrencyDebitAmount = g.Sum(r => r.CurrencyDebitAmount),
                    CurrencyCreditAmount = g.Sum(r => r.CurrencyCreditAmount)
                })
                .ToList();
        }
    }
}
