using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Parametry kartoteki korespondencji kont
    /// </summary>
    public class AccountsCorrespondenceParameters
    {
        public DateTime PeriodFrom { get; set; }

        public DateTime PeriodTo { get; set; }

        /// <summary>
        /// Skróty typów dokumentów po przecinku
        /// </summary>
        public string DocumentTypes { get; set; }

        /// <summary>
        /// Konta źródłowe (syntetyczne zespołu 4) po przecinku
        /// </summary>
        public string SourceAccounts { get; set; }

        /// <summary>
        /// Konta docelowe (syntetyczne zespołu 5 lub 6) po przecinku
        /// </summary>
        public string TargetAccounts { get; set; }

        /// <summary>
        /// 1: tylko dokumenty z różnicą
        /// </summary>
        public short ShowDocumentsWithDifference { get; set; }
    }
}
