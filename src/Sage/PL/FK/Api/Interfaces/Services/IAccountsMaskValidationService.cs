namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Sprawdzanie masek kont ('*' - dowolny ciąg znaków, '?' - jeden znak)
    /// </summary>
    public interface IAccountsMaskValidationService
    {
        /// <summary>
        /// Czy maska obejmuje choć jedno konto planu kont roku obrachunkowego
        /// </summary>
        bool CheckIfMaskTargetsAnyAccountInSpecificYear(int yearId, string mask);
    }
}
