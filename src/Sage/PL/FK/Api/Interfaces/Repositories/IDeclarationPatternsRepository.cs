using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories.Declarations;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Wzory deklaracji i ich pola
    /// </summary>
    public interface IDeclarationPatternsRepository
    {
        /// <summary>
        /// Wzór deklaracji rodzaju obowiązujący w okresie ("yyyy-MM"); 0 gdy brak
        /// </summary>
        int ReadDeclarationPatternIdForPeriod(DeclarationType declarationType, string period);

        DeclarationType ReadDeclarationType(int declarationPatternId);

        /// <summary>
        /// Pole wzoru; <c>null</c> gdy wzór go nie ma
        /// </summary>
        DeclarationPatternField ReadDeclarationField(int declarationPatternId, int field);

        /// <summary>
        /// Numer pola do zapisu we wpisie: pole 0 (brak pola) zapisywane jako <c>null</c>, gdy <paramref name="emptyAsNull"/>
        /// </summary>
        int? ConvertDeclarationField(int field, bool emptyAsNull);
    }
}
