namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okno szybkiego filtra okresu kartoteki deklaracji
    /// </summary>
    public interface IDeclarationsFilterDialogUIService
    {
        /// <summary>
        /// Okno wyboru roku albo wszystkich lat
        /// </summary>
        void ShowCardIndexQuickPeriodFilterDialog();
    }
}
