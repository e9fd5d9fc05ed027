using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Parametry sprawozdania finansowego: układ, zapisy z bufora i okresy kolumn
    /// </summary>
    public class FinancialStatementsParameters
    {
        public AccountingArrangementDTO AccountingArrangement { get; set; }

        /// <summary>
        /// Uwzględnia zapisy z bufora
        /// </summary>
        public bool WithBuffer { get; set; }

        /// <summary>
        /// Kolumna na koniec każdego miesiąca; domyślna, jak w oknie parametrów
        /// </summary>
        public bool CalculateEndOfMonth { get; set; } = true;

        /// <summary>
        /// Kolumna na koniec każdego kwartału
        /// </summary>
        public bool CalculateEndOfQuarter { get; set; }

        /// <summary>
        /// Kolumna na koniec każdego półrocza
        /// </summary>
        public bool CalculateEndOfHalfYear { get; set; }

        /// <summary>
        /// Jedna kolumna za rok obrotowy
        /// </summary>
        public bool CalculateEndOfYear { get; set; }
    }
}
