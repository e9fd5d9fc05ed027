using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Pozycja układu sprawozdania
    /// </summary>
    public class FinancialStatementLine
    {
        public _BRWStrona Side { get; set; }

        /// <summary>
        /// Symbol pozycji, np. "A.II.1"
        /// </summary>
        public string Symbol { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Numery pozycji na kolejnych poziomach (0: pozycja nie sięga tego poziomu), np. A.II.1: 1, 2, 1, 0, 0; pozycja ogólna strony ma same zera
        /// </summary>
        public int PozABC { get; set; }

        public int PozIVX { get; set; }

        public int Poz123 { get; set; }

        public int Poz4 { get; set; }

        public int Poz5 { get; set; }

        /// <summary>
        /// 1: pozycja "w tym" (część pozycji nadrzędnej, nie wchodzi do jej sumy)
        /// </summary>
        public int PozWTym { get; set; }

        /// <summary>
        /// Konta (syntetyczne albo analityczne wraz z analitykami), z których sald liczy się pozycję; bez kont pozycja jest sumą pozycji podrzędnych
        /// </summary>
        public List<string> Accounts { get; set; } = new List<string>();

        /// <summary>
        /// Saldo Ma (Ma - Wn) zamiast salda Wn (Wn - Ma)
        /// </summary>
        public bool CreditBalance { get; set; }
    }
}
