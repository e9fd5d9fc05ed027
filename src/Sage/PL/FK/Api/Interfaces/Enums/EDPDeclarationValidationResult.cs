namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// Wynik kontroli wpisów EDP przed zapisem
    /// </summary>
    public enum EDPDeclarationValidationResult
    {
        Correct,

        /// <summary>
        /// Nie wskazano kategorii lub wskazano grupę kategorii
        /// </summary>
        IncorrectCategory,

        /// <summary>
        /// Brak wzoru deklaracji dla okresu wpisu
        /// </summary>
        NoDeclaration,

        /// <summary>
        /// Wzór deklaracji nie ma wskazanego pola
        /// </summary>
        NoViewFieldInSelectedDeclaration,

        /// <summary>
        /// Pole deklaracji nie przyjmuje wpisów EDP
        /// </summary>
        ForbiddenField,

        /// <summary>
        /// Pole deklaracji jest wyliczane z innych pól
        /// </summary>
        CalculatedField
    }
}
