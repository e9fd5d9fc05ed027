using System;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz kartoteki obrotów konta w miesiącach: bilans otwarcia konta, obroty miesiąca, obroty od początku roku do końca miesiąca
    /// (z bilansem otwarcia gdy parametry go uwzględniają w obrotach) i saldo na koniec miesiąca po stronie Wn albo Ma
    /// </summary>
    public class AccountingTurnoversPerMonthCardIndexDTO : AccountingTurnoversSummaryDTO
    {
        public int Id { get; set; }

        /// <summary>
        /// Rok obrotowy obrotów (kolumna filtra kartoteki)
        /// </summary>
        public short YearId { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// Pierwszy dzień miesiąca
        /// </summary>
        public DateTime Period { get; set; }
    }
}
