/*
 * Logs out by asking the navigator to close the current company.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.Database.Interfaces;
using Sage.PL.Users.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    public class LogoutService : ILogoutService
    {
        private readonly ILoginService _loginService;
        private readonly IJoinedCompaniesManager _joinedCompaniesManager;
        private readonly IAppStateManager _appStateManager;
        private readonly IFkNavigator _fkNavigator;

        /// <summary>
        /// All four services come in through the constructor and are kept in readonly fields.
        /// </summary>
        public LogoutService(ILoginService loginService,
                             IJoinedCompaniesManager joinedCompaniesManager,
                             IAppStateManager appStateManager,
                             IFkNavigator fkNavigator)
        {
            _loginService = loginService;
            _joinedCompaniesManager = joinedCompaniesManager;
            _appStateManager = appStateManager;
            _fkNavigator = fkNavigator;
        }
   
        public void Logout()
        {
            // Logout hands the whole job to CloseCompany; nothing else runs here.
            _fkNavigator.CloseCompany();
        }
    }
}
