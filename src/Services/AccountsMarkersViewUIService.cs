using System.Linq;
using System.Windows;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okno parametrów znaczników kont (okno WPF o nazwie "AccountsMarkersParameters")
    /// </summary>
    public class AccountsMarkersViewUIService : IAccountsMarkersViewUIService
    {
        private const string ParametersWindowName = "AccountsMarkersParameters";

        public void HideAccountsMarkersParametersWindow()
        {
            ParametersWindow()?.Hide();
        }

        public void RestoreAccountsMarkersParametersWindow()
        {
            ParametersWindow()?.Show();
        }

        private static Window ParametersWindow()
        {
            return Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.Name == ParametersWindowName);
        }
    }
}
