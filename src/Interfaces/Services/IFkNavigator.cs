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

        /// <summary>
        /// Otwiera dokument
        /// </summary>
        /// <param name="yearId">Identyfikator roku obrachunkowego</param>
        /// <param name="registerId">Identyfikator rejestru (-1 - dowolny)</param>
        /// <param name="documentId">Identyfikator dokumentu</param>
        /// <param name="position">Pozycja dokumentu do wskazania</param>
        void OpenDocument(int yearId, int registerId, int documentId, int position);

        /// <summary>
        /// Otwiera formularz kontrahenta
        /// </summary>
        /// <param name="contractorId">Identyfikator kontrahenta</param>
        /// <param name="edit">Do edycji (inaczej do podglądu)</param>
        void OpenContractor(int contractorId, bool edit);

        /// <summary>
        /// Zamyka otwartą firmę
        /// </summary>
        void CloseCompany();

        /// <summary>
        /// Otwarcie zapisów konta (kartoteka zapisów na kontach)
        /// </summary>
        /// <param name="account">Konto, z kontami analitycznymi</param>
        /// <param name="buffer">1 - z zapisami w buforze</param>
        /// <param name="excludeFinancialResult">1 - bez kwot wyksięgowanych na konto "Wynik finansowy"</param>
        /// <param name="accumulated">1 - od początku roku, 0 - za sam okres</param>
        /// <param name="period">Okres "yyyy-MM"</param>
        void OpenAccountEntries(string account, int buffer, int excludeFinancialResult, int accumulated, string period);
    }
}
