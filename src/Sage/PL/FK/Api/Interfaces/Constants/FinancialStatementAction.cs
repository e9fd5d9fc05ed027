namespace Sage.PL.FK.Api.Interfaces.Constants
{
    /// <summary>
    /// Polecenie dla widoku sprawozdań finansowych
    /// </summary>
    public enum FinancialStatementAction
    {
        /// <summary>
        /// Zbuduj kolumny okresów od nowa
        /// </summary>
        GenerateColumns,

        /// <summary>
        /// Odśwież drzewo
        /// </summary>
        RefreshTreeList,

        /// <summary>
        /// Rozwiń wszystkie pozycje
        /// </summary>
        ExpandAllNodes,

        /// <summary>
        /// Eksportuj do Excela
        /// </summary>
        ExportToExcel
    }
}
