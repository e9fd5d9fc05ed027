/*
 * Lists RPD positions from the company data, merged with amounts and notes saved in this
 * instance's memory under year and position symbol. It also computes each position's amount from
 * accounting records on accounts carrying the position's JPK PD marker. Saved rows are held by
 * reference, and SaveRPDNote changes them in place, so later reads see the change.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Pozycje RPD z danych firmy; zapisane kwoty i notatki są trzymane w pamięci wg roku i symbolu pozycji
    /// </summary>
    public class AccountsMarkersRPDService : IAccountsMarkersRPDService
    {
        private readonly CompanyData companyData;
        private readonly IDateProvider dateProvider;
        /// <summary>
        /// Held only in memory and lost with the instance; the key is (year id, position symbol).
        /// </summary>
        private readonly ConcurrentDictionary<(short, string), AccountMarkersRPDDTO> saved = new ConcurrentDictionary<(short, string), AccountMarkersRPDDTO>();

        public AccountsMarkersRPDService(CompanyData companyData, IDateProvider dateProvider)
        {
            this.companyData = companyData;
            this.dateProvider = dateProvider;
        }

        public List<AccountMarkersRPDDTO> ReadRPDData(short yearId)
        {
            return this.companyData.RPDPositions.Select(p =>
            {
                // A position with nothing saved gets null amounts and note and false for the
                // important flag.
                this.saved.TryGetValue((yearId, p.Symbol), out AccountMarkersRPDDTO row);
                return new AccountMarkersRPDDTO
                {
                    YearId = yearId, Symbol = p.Symbol, Field = p.Field, Description = p.Description, IsMain = p.IsMain,
                    JpkMarkerPD = p.JpkMarkerPD, JpkMarkerPDPB = p.JpkMarkerPDPB, CalculatedAmount = row?.CalculatedAmount,
                    CorrectionAmount = row?.CorrectionAmount, FinalAmount = row?.FinalAmount, Note = row?.Note, IsImportantNote = row?.IsImportantNote ?? false
                };
            }).ToList();
        }

        public void SaveRPDData(List<AccountMarkersRPDDTO> rows)
        {
            // Rows are stored under the date provider's current year, not their own YearId, and
            // replace any earlier row with the same symbol.
            short yearId = this.dateProvider.GetCurrentYearId();
            rows.ForEach(row => this.saved[(yearId, row.Symbol)] = row);
        }

        public void SaveRPDNote(short yearId, string symbol, string note, bool isImportant)
        {
            // Creates an empty row when none exists, so a note can be saved before any amounts.
            AccountMarkersRPDDTO row = this.saved.GetOrAdd((yearId, symbol), _ => new AccountMarkersRPDDTO { YearId = yearId, Symbol = symbol });
            // Blank or whitespace-only notes are stored as null, and the important flag cannot
            // stay set without a note.
            row.Note = string.IsNullOrWhiteSpace(note) ? null : note;
            row.IsImportantNote = isImportant && row.Note != null;
        }

        public IEnumerable<RPDCalculatedAmountDTO> GetRPDCalculatedAmounts(int yearId, bool includeBufferData)
        {
            // Records for the year are loaded once and reused for every position; being an
            // iterator, the method does this only when enumeration starts.
            var records = this.companyData.AccountingRecords.Where(r => r.YearId == yearId && (includeBufferData || !r.Buffer)).ToList();
            // Positions without a PD marker produce no amount.
            foreach (var position in this.companyData.RPDPositions.Where(p => !string.IsNullOrEmpty(p.JpkMarkerPD)))
            {
                var accounts = this.companyData.AccountsMarkers.Where(m => m.YearId == yearId && m.JpkMarkerPD == position.JpkMarkerPD).Select(m => m.Account).ToList();
                // The amount is the absolute value of debit minus credit over records on the
                // marked accounts or their analytic accounts; 200 debit and 700 credit give 500. A
                // record matching several marked accounts counts once, because the filter tests
                // each record.
                yield return new RPDCalculatedAmountDTO
                {
                    Symbol = position.Symbol,
                    CalculatedAmount = Math.Abs(records.Where(r => accounts.Any(a => CompanyData.IsAccountOrAnalytic(r.Account, a))).Sum(r => r.DebitAmount - r.CreditAmount))
                };
            }
        }
    }
}
