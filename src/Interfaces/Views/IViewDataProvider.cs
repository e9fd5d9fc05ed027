namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Views
{
    /// <summary>
    /// Dane widoku, które czytają polecenia kartoteki
    /// </summary>
    public interface IViewDataProvider
    {
        /// <summary>
        /// Wartość o nazwie
        /// </summary>
        T GetData<T>(string name);
    }
}
