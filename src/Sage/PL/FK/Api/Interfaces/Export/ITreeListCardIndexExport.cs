namespace Sage.PL.FK.Api.Interfaces.Export
{
    /// <summary>
    /// Eksport drzewa kartoteki do Excela i PDF
    /// </summary>
    /// <typeparam name="TView">Widok drzewa</typeparam>
    /// <typeparam name="TParameters">Parametry okna, opisane w nagłówku wydruku</typeparam>
    public interface ITreeListCardIndexExport<in TView, in TParameters>
    {
        void ExportToExcel(TView treeListView, TParameters parameters);

        void ExportToPDF(TView treeListView, TParameters parameters);
    }
}
