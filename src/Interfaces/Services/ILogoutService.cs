namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Wylogowanie z firmy
    /// </summary>
    public interface ILogoutService
    {
        void Logout();
    }
}
