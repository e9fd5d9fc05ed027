/*
 * Lists EDP entry categories with Polish display descriptions. The numeric values serve as
 * category identifiers, so changing a member's number changes which category it identifies.
 */
using System.ComponentModel;

namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// Kategoria wpisu EDP; wartości są identyfikatorami kategorii
    /// </summary>
    public enum EDPCategory
    {
        [Description("Zapiski pomocnicze")]
        Zapiskipomocnicze = 1,

        /// <summary>
        /// Zaliczka na podatek: wpis do pola deklaracji
        /// </summary>
        [Description("Zaliczka na podatek")]
        TaxAdvancePayment = 2,

        /// <summary>
        /// Declaracja is an alias with the same value 2 as TaxAdvancePayment, so the two compare
        /// equal. Converting 2 to text yields one of the two names. The alias has no Description
        /// attribute of its own.
        /// </summary>
        Declaracja = TaxAdvancePayment,

        [Description("Wyrejestrowanie")]
        Wyrejestrowanie = 3,

        [Description("Różnice kursowe podatkowe")]
        TaxExchangeRateDifferences = 4,

        /// <summary>
        /// Values 30 to 35 form a separate block; nothing is defined for 5 to 29.
        /// </summary>
        [Description("Zaliczka - rozpoczęcie estońskiego CIT")]
        TaxAdvanceCitStarted = 30,

        [Description("Dochód estońskiego CIT")]
        TaxCitIncome = 31,

        [Description("Korekta estońskiego CIT")]
        TaxCitReversal = 32,

        [Description("Korekta zaliczki bez odliczeń i ulg")]
        TaxIncomeAdvanceReversalWithoutDeductionsAndReliefs = 33,

        [Description("Rozpoczęcie estońskiego CIT")]
        TaxCitStarted = 34,

        [Description("Zaliczka - zakończenie estońskiego CIT")]
        TaxAdvancePaymentEnd = 35
    }
}
