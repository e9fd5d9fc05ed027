using System.Collections.Generic;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium planu kont
    /// </summary>
    public interface IAccountsPlanRepository
    {
        /// <summary>
        /// Konta z listy, których poziom (liczba członów rozdzielonych '-') przekracza podany
        /// </summary>
        List<string> FindAccountsOverDeclaredLevel(List<string> accounts, int level);

        /// <summary>
        /// Czy konto istnieje w planie kont roku obrachunkowego
        /// </summary>
        bool CheckIfAccountExistInSpecificYear(int yearId, string account);
    }
}
