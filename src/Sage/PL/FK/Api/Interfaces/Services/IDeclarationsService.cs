using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Deklaracje firmy
    /// </summary>
    public interface IDeclarationsService
    {
        /// <summary>
        /// Zmieniono deklarację
        /// </summary>
        event EventHandler<DeclarationChangedEventArgs> EDeclarationChanged;

        /// <summary>
        /// Deklaracje firmy (funkcja kartoteki deklaracji)
        /// </summary>
        List<DeclarationsCardIndexDTO> ReadDeclarations();

        /// <summary>
        /// Deklaracja; <c>null</c> gdy brak
        /// </summary>
        DeclarationsCardIndexDTO ReadDeclaration(int id);

        /// <summary>
        /// Zapis zmienionej deklaracji
        /// </summary>
        void Update(DeclarationsCardIndexDTO declaration, bool localChange);
    }
}
