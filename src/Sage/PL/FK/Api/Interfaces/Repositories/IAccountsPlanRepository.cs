using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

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

        /// <summary>
        /// Konta syntetyczne planu kont roku o numerach z listy (lub, gdy <paramref name="startsWith"/>, zaczynających się od nich)
        /// </summary>
        IEnumerable<AccountsPlanDTO> GetSyntheticsByYearAndAccounts(short yearId, List<string> accounts, bool startsWith);

        /// <summary>
        /// Numer konta syntetycznego, które jest w roku kontem specjalnym danego typu; <c>null</c> gdy takiego nie ma
        /// </summary>
        int? GetSpecialAccountSyntheticByYearAndType(short yearId, int type);
    }
}
