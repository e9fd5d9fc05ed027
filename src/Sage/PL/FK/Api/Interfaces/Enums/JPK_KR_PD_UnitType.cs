namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// Typ jednostki JPK_KR_PD (skrót elementu słownika "Typy jednostek JPK_KR_PD")
    /// </summary>
    public enum JPK_KR_PD_UnitType
    {
        /// <summary>
        /// Jednostka sporządzająca pełne sprawozdanie
        /// </summary>
        KR_FULL,

        /// <summary>
        /// Jednostka o uproszczonym katalogu znaczników
        /// </summary>
        KR_COMPACT
    }
}
