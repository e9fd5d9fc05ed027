using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Okno parametrów sprawozdań finansowych
    /// </summary>
    public interface IFinancialStatementParametersUIService
    {
        /// <summary>
        /// Pokazuje okno wypełnione parametrami; zatwierdzone parametry publikuje zdarzenie ParametersChangedEvent
        /// </summary>
        void ShowParametersWindow(FinancialStatementsParameters parameters);
    }
}
