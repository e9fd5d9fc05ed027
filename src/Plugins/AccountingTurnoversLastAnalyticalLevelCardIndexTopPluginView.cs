using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Górny panel kartoteki obrotów na ostatnim poziomie analityki: parametry okna i przycisk ich formularza; powiązania są w XAML
    /// </summary>
    public partial class AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginView : UserControl
    {
        public AccountingTurnoversLastAnalyticalLevelCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }
    }
}
