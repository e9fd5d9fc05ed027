namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Views
{
    /// <summary>
    /// Operacje na danych widoku, które wywołują polecenia kartoteki
    /// </summary>
    public interface IGridDataOperations
    {
        void RefreshData();

        void CopyToClipboard();

        void Print();

        void ExportToExcel();

        void ExportToPDF();
    }
}
