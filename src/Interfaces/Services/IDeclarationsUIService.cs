namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Operacje okien na deklaracjach
    /// </summary>
    public interface IDeclarationsUIService
    {
        /// <summary>
        /// Czy deklarację można powiązać z oknem, które otworzyło kartotekę; gdy nie, informuje użytkownika
        /// </summary>
        /// <param name="declarationId">Deklaracja</param>
        /// <param name="linkFilterCriteria">Warunki powiązania, np. "[PatternDeclarationName] = 'CIT-8'"</param>
        bool ValidateDeclarationUse(int declarationId, string linkFilterCriteria);
    }
}
