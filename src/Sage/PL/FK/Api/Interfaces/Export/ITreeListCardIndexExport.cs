namespace Sage.PL.FK.Api.Interfaces.Export
{
    /// <summary>
    /// Eksport drzewa kartoteki do Excela i PDF z parametrami okna
    /// </summary>
    public interface ITreeListCardIndexExport<TView, TParameters>
    {
        void ExportToExcel(TView treeListView, TParameters parameters);

        void ExportToPDF(TView treeListView, TParameters parameters);
    }
}
