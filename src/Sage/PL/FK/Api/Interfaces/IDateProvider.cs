using System;

namespace Sage.PL.FK.Api.Interfaces
{
    /// <summary>
    /// Dostawca bieżących dat programu: roku obrachunkowego i daty księgowania
    /// </summary>
    public interface IDateProvider
    {
        /// <summary>
        /// Identyfikator bieżącego roku obrachunkowego
        /// </summary>
        short GetCurrentYearId();

        /// <summary>
        /// Nazwa bieżącego roku obrachunkowego, np. "2025"; pusta gdy brak roku
        /// </summary>
        string GetCurrentYear();

        /// <summary>
        /// Bieżąca data księgowania
        /// </summary>
        DateTime GetCurrentPostingDate();

    }
}
