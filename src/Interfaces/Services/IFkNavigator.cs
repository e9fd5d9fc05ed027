using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Nawigacja do okien modułu FK
    /// </summary>
    public interface IFkNavigator
    {
        /// <summary>
        /// Wybór kont z planu kont bieżącego roku
        /// </summary>
        /// <param name="owner">Właściciel okna wyboru</param>
        /// <param name="chosen">Wywoływane z identyfikatorem roku i wybranymi kontami</param>
        /// <param name="closed">Wywoływane, gdy zamknięto okno bez wyboru</param>
        void ChooseAccountsFromPlan(object owner, Action<int, IList<string>> chosen, Action closed);

        /// <summary>
        /// Wybór kontrahenta
        /// </summary>
        /// <param name="owner">Właściciel okna wyboru</param>
        /// <param name="contractorId">Kontrahent wskazany na starcie (0 - żaden)</param>
        /// <param name="chosen">Wywoływane z identyfikatorem wybranego kontrahenta</param>
        /// <param name="closed">Wywoływane, gdy zamknięto okno bez wyboru</param>
        void ChoseContractor(object owner, int contractorId, Action<int> chosen, Action closed = null);
    }
}
