/*
 * Serves the JPK_KR_PD marker tree over the current year's chart of accounts held in the shared
 * company data. Reads filter the plan with the window's account masks and build every row through
 * one builder that joins the account's marker data, name, non-tax status and note. Rows are linked
 * through parent ids. Marker assignment writes straight into the shared marker list, so later
 * reads over the same data see it. Notes live only in this instance, keyed by year and the
 * account's 1-based position in the plan.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Drzewo znaczników JPK_KR_PD z planu kont i danych kont firmy bieżącego roku; nadane znaczniki zmieniają dane kont w pamięci
    /// </summary>
    public class AccountsMarkersTreeCardIndexRepository : IAccountsMarkersTreeCardIndexRepository
    {
        private readonly CompanyData companyData;
        private readonly IDateProvider dateProvider;
        /// <summary>
        /// Note per (year id, account id); the account id is the plan position computed in Row, so
        /// notes follow plan order rather than account number.
        /// </summary>
        private readonly ConcurrentDictionary<(short, int), (string Note, bool IsImportant)> notes = new ConcurrentDictionary<(short, int), (string, bool)>();

        public AccountsMarkersTreeCardIndexRepository(CompanyData companyData, IDateProvider dateProvider)
        {
            this.companyData = companyData;
            this.dateProvider = dateProvider;
        }

        public IEnumerable<AccountsMarkersCardIndexDTO> ReadMainRows(AccountsMarkersParameters parameters)
        {
            short yearId = this.dateProvider.GetCurrentYearId();
            int id = 1;
            // Only mask matches without a matching ancestor become top rows; ids run 1, 2, 3 in
            // plan order and restart on each call.
            return CompanyData.Roots(this.MaskAccounts(yearId, parameters)).Select(a => this.Row(yearId, a, id++, null)).ToList();
        }

        public IEnumerable<AccountsMarkersCardIndexDTO> ReadChildRows(AccountsMarkersParameters parameters, AccountsMarkersCardIndexDTO parentRow, bool isOverrideKRMarkersEnabled)
        {
            short yearId = this.dateProvider.GetCurrentYearId();
            int id = 1;
            List<string> plan = this.companyData.ReadAccounts(yearId);
            // Ids restart at 1 for each expanded parent, so they are unique only among the
            // children of one parent.
            return plan.Where(a => IsParent(plan, parentRow.Account, a)).Select(a => this.Row(yearId, a, id++, parentRow.Id)).ToList();
        }

        public List<AccountsMarkersCardIndexDTO> ReadMainAndChildRowsWithAssignedPositionAsList(AccountsMarkersParameters parameters, bool isOverrideKRMarkersEnabled)
        {
            short yearId = this.dateProvider.GetCurrentYearId();
            List<string> roots = CompanyData.Roots(this.MaskAccounts(yearId, parameters));
            // Keeps every plan account inside a root's subtree, not only mask matches, so
            // analytics of a matched synthetic are included.
            var accounts = this.companyData.ReadAccounts(yearId).Where(a => roots.Any(r => CompanyData.IsAccountOrAnalytic(a, r))).ToList();
            var marked = accounts.Where(a => HasMarker(this.Markers(yearId, a))).ToList();

            // Konta ze znacznikiem z ich kontami nadrzędnymi, by drzewo miało gałęzie
            var shown = accounts.Where(a => marked.Any(m => CompanyData.IsAccountOrAnalytic(m, a)));
            var rows = new List<AccountsMarkersCardIndexDTO>();
            foreach (string account in shown)
            {
                // The nearest ancestor already added becomes the parent: for 201, 201-1, 201-1-2
                // in plan order the last row gets the id of 201-1.
                AccountsMarkersCardIndexDTO parent = rows.LastOrDefault(r => IsUnder(r.Account, account));
                // Ids are 1-based positions in the returned list, so each ParentId points into the
                // same list.
                rows.Add(this.Row(yearId, account, rows.Count + 1, parent?.Id));
            }

            return rows;
        }

        public void AssignMarkers(IEnumerable<AccountWithArrangementsDTO> accounts, string jpkMarkerKR1, string jpkMarkerKR2, string jpkMarkerPD, bool withChildAccounts)
        {
            short yearId = this.dateProvider.GetCurrentYearId();
            var numbers = accounts.Select(a => a.Account).ToList();
            // Iterates the plan, so numbers not in the year's plan are skipped; with child
            // accounts, "201" also selects "201-1" and "201-1-5" but not "2011".
            foreach (string account in this.companyData.ReadAccounts(yearId).Where(a => numbers.Contains(a) || (withChildAccounts && numbers.Any(n => IsUnder(n, a)))))
            {
                AccountMarkers markers = this.Markers(yearId, account);
                // An account without marker data gets a new entry in the shared list, its other
                // fields at their defaults.
                if (markers == null)
                {
                    markers = new AccountMarkers { YearId = yearId, Account = account };
                    this.companyData.AccountsMarkers.Add(markers);
                }

                // A null argument leaves that marker unchanged; an empty string is stored, and
                // HasMarker then treats that marker as absent.
                markers.JpkMarkerKR1 = jpkMarkerKR1 ?? markers.JpkMarkerKR1;
                markers.JpkMarkerKR2 = jpkMarkerKR2 ?? markers.JpkMarkerKR2;
                markers.JpkMarkerPD = jpkMarkerPD ?? markers.JpkMarkerPD;
            }
        }

        public (string note, bool isImportant) ReadNote(short yearId, int accountId)
        {
            return this.notes.TryGetValue((yearId, accountId), out var note) ? note : (null, false);
        }

        public void SaveNote(short yearId, int accountId, string note, bool isImportant)
        {
            // A null, empty or whitespace note removes the entry, so ReadNote then returns (null,
            // false).
            if (string.IsNullOrWhiteSpace(note))
                this.notes.TryRemove((yearId, accountId), out _);
            else
                this.notes[(yearId, accountId)] = (note, isImportant);
        }

        /// <summary>
        /// Konta planu kont objęte maską parametrów, w kolejności planu kont
        /// </summary>
        private List<string> MaskAccounts(short yearId, AccountsMarkersParameters parameters)
        {
            // An empty filter gives no patterns and so no accounts, unlike
            // CompanyData.ReadAccountFilter, which then accepts every account.
            var patterns = CompanyData.ReadAccountFilters(parameters.Account.Value).Select(AccountsMaskValidationService.MaskPattern).ToList();
            return this.companyData.ReadAccounts(yearId).Where(a => patterns.Any(p => p.IsMatch(a))).ToList();
        }

        private AccountsMarkersCardIndexDTO Row(short yearId, string account, int id, int? parentId)
        {
            List<string> plan = this.companyData.ReadAccounts(yearId);
            // Missing marker data gives an empty entity, so type, subtype and markers take default
            // values.
            AccountMarkers markers = this.Markers(yearId, account) ?? new AccountMarkers();
            // IndexOf returns -1 for an account absent from the plan, so its id becomes 0.
            int accountId = plan.IndexOf(account) + 1;
            var note = this.ReadNote(yearId, accountId);
            return new AccountsMarkersCardIndexDTO
            {
                Id = id,
                ParentId = parentId,
                YearId = yearId,
                AccountId = accountId,
                Account = account,
                AccountShortcut = this.companyData.ReadAccountName(account),
                AccountType = markers.AccountType,
                AccountSubtype = markers.AccountSubtype,
                IsDictionary = markers.IsDictionary,
                LastLevel = CompanyData.IsLastLevel(plan, account),
                NonTaxAccount = this.companyData.NonTaxAccounts.TryGetValue(yearId, out var nonTaxAccounts) && nonTaxAccounts.Any(n => n.Account == account),
                JpkMarkerKR1 = markers.JpkMarkerKR1,
                JpkMarkerKR2 = markers.JpkMarkerKR2,
                JpkMarkerPD = markers.JpkMarkerPD,
                Note = note.note,
                IsImportantNote = note.isImportant
            };
        }

        private AccountMarkers Markers(short yearId, string account)
        {
            return this.companyData.AccountsMarkers.FirstOrDefault(m => m.YearId == yearId && m.Account == account);
        }

        private static bool HasMarker(AccountMarkers markers)
        {
            // False for no entry, or when all three markers are null or empty.
            return markers != null && new[] { markers.JpkMarkerKR1, markers.JpkMarkerKR2, markers.JpkMarkerPD }.Any(m => !string.IsNullOrEmpty(m));
        }

        private static bool IsUnder(string ancestor, string account)
        {
            // Requires the '-' separator, so "2011" is not under "201" and no account is under
            // itself.
            return account.StartsWith(ancestor + "-");
        }

        /// <summary>
        /// Czy konto jest najbliższym w planie kont kontem podrzędnym konta nadrzędnego (np. 201-1 dla 201, 401-1-1 dla 401 bez konta 401-1)
        /// </summary>
        private static bool IsParent(List<string> plan, string parent, string account)
        {
            return IsUnder(parent, account) && !plan.Any(between => IsUnder(parent, between) && IsUnder(between, account));
        }
    }
}
