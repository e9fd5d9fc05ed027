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
        /// Bieżąca data księgowania
        /// </summary>
        DateTime GetCurrentPostingDate();

        /// <summary>
        /// Nazwa bieżącego roku obrachunkowego, np. "2025"
        /// </summary>
        string GetCurrentYear();
    }
}
