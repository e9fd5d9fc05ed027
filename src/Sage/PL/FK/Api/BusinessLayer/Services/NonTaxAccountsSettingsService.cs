/*
 * Keeps per-year lists of non-tax accounts, each holding a number and a kind, in the company data.
 * GetNonTaxAccounts pushes the stored list into the repository's virtual settings before reading
 * balances, so the read depends on that update. ValidateNonTaxAccounts flags each account against
 * the current year's account plan. CalculateSummaries totals balances by kind, and
 * SaveNonTaxAccounts replaces a year's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Konta niepodatkowe roku zapisane w danych firmy: odczyt z saldami, sprawdzenie wg planu kont, podsumowanie i zapis
    /// </summary>
    public class NonTaxAccountsSettingsService : INonTaxAccountsSettingsService
    {
        private readonly CompanyData companyData;
        private readonly INonTaxAccountsRepository nonTaxAccountsRepository;
        private readonly IDateProvider dateProvider;

        public NonTaxAccountsSettingsService(CompanyData companyData, INonTaxAccountsRepository nonTaxAccountsRepository, IDateProvider dateProvider)
        {
            this.companyData = companyData;
            this.nonTaxAccountsRepository = nonTaxAccountsRepository;
            this.dateProvider = dateProvider;
        }

        public IEnumerable<NonTaxAccountDTO> GetNonTaxAccounts(short yearId, bool includeBuffer, bool includeFinancialResults, bool accumulated, DateTime periodDate, int userId)
        {
            // A missing year or an empty list returns an empty list without calling the
            // repository.
            if (!this.companyData.NonTaxAccounts.TryGetValue(yearId, out List<NonTaxAccountDTO> accounts) || accounts.Count == 0)
            {
                return new List<NonTaxAccountDTO>();
            }

            this.nonTaxAccountsRepository.UpdateAccountsVirtualSettings(new NonTaxAccountsSettings { Accounts = accounts }, yearId);
            return this.nonTaxAccountsRepository.ReadVirtualAccounts(yearId, includeBuffer, includeFinancialResults, accumulated, periodDate, userId);
        }

        /// <summary>
        /// Kolejno: konto spoza planu kont roku, konto objęte kontem nadrzędnym z listy, brak rodzaju, przychód na koncie zespołu 0
        /// </summary>
        public void ValidateNonTaxAccounts(List<NonTaxAccountDTO> accounts)
        {
            // The plan comes from the date provider's current year, not from the accounts' own
            // year.
            var plan = this.companyData.ReadAccounts(this.dateProvider.GetCurrentYearId());
            foreach (NonTaxAccountDTO account in accounts)
            {
                // A null account number is checked as an empty string.
                string number = account.Account ?? string.Empty;
                if (!plan.Contains(number))
                    account.ValidationFlag = AccountValidationFlag.AccountNoSettingsId;
                else if (accounts.Any(other => other.Account != null && number.StartsWith(other.Account + "-")))
                    account.ValidationFlag = AccountValidationFlag.AccountNotNeeded;
                else if (account.Kind == (int)AccountKind.AccountKindNone)
                    account.ValidationFlag = AccountValidationFlag.AccountNoSettings;
                else if (account.Kind == (int)AccountKind.AccountKindProfit && number.StartsWith("0"))
                    account.ValidationFlag = AccountValidationFlag.AccountProfitWithInvesting;
                else
                    account.ValidationFlag = AccountValidationFlag.AccountOk;
            }
        }

        public NonTaxAccountsSummaryDTO CalculateSummaries(List<NonTaxAccountDTO> accounts)
        {
            // Costs add debit minus credit, and profits add credit minus debit. For example, a
            // cost account with debit 500 and credit 100 adds 400. The two balance totals cover
            // all accounts, including those with no kind.
            var costs = accounts.Where(a => a.Kind == (int)AccountKind.AccountKindCost).ToList();
            var profits = accounts.Where(a => a.Kind == (int)AccountKind.AccountKindProfit).ToList();
            return new NonTaxAccountsSummaryDTO
            {
                DebitBalance = accounts.Sum(a => a.DebitBalance),
                CreditBalance = accounts.Sum(a => a.CreditBalance),
                Costs = costs.Sum(a => a.DebitBalance - a.CreditBalance),
                Profits = profits.Sum(a => a.CreditBalance - a.DebitBalance)
            };
        }

        public void SaveNonTaxAccounts(List<NonTaxAccountDTO> accounts, short yearId)
        {
            // Only Account and Kind are kept, in new objects, so balances and flags are dropped.
            // Later changes to the passed accounts do not alter the saved list, which replaces the
            // whole list for that year.
            this.companyData.NonTaxAccounts[yearId] = accounts.Select(a => new NonTaxAccountDTO { Account = a.Account, Kind = a.Kind }).ToList();
        }
    }
}
