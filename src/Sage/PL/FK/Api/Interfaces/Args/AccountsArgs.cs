/*
 * Immutable bundle of what the JPK marker window needs about a set of accounts: subtype, unit
 * type, position descriptions, account list, account type, current KR1, KR2 and PD markers, and
 * tree rows. The constructor sets everything once; every property is getter-only.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.Interfaces.Args
{
    /// <summary>
    /// Konta okna znaczników JPK: ich podtyp, typ jednostki, opisy pozycji, typ kont i bieżące znaczniki
    /// </summary>
    public class AccountsArgs
    {
        public AccountsArgs(int accountSubtype, string unitType, string position1Description, string position2Description, List<string> accounts,
            string accountType, string jpkMarkerKR1, string jpkMarkerKR2, string jpkMarkerPD, List<AccountsMarkersTreeRow> rows)
        {
            this.AccountSubtype = accountSubtype;
            this.UnitType = unitType;
            this.Position1Description = position1Description;
            this.Position2Description = position2Description;
            // Accounts and Rows keep the caller's list instances, not copies, so later changes to
            // those lists show through here.
            this.Accounts = accounts;
            this.AccountType = accountType;
            this.JpkMarkerKR1 = jpkMarkerKR1;
            this.JpkMarkerKR2 = jpkMarkerKR2;
            this.JpkMarkerPD = jpkMarkerPD;
            this.Rows = rows;
        }

        /// <summary>
        /// 0 - konto jednostronne (tylko Znacznik1)
        /// </summary>
        public int AccountSubtype { get; }

        public string UnitType { get; }

        public string Position1Description { get; }

        public string Position2Description { get; }

        public List<string> Accounts { get; }

        public string AccountType { get; }

        public string JpkMarkerKR1 { get; }

        public string JpkMarkerKR2 { get; }

        public string JpkMarkerPD { get; }

        public List<AccountsMarkersTreeRow> Rows { get; }
    }
}
