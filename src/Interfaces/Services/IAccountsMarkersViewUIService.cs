namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okna znaczników kont
    /// </summary>
    public interface IAccountsMarkersViewUIService
    {
        void HideAccountsMarkersParametersWindow();

        void RestoreAccountsMarkersParametersWindow();
    }
}
