using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Górny panel drzewa znaczników kont: przycisk parametrów, konto/maska i wybór kont z przypisaną pozycją; powiązania są w XAML
    /// </summary>
    public partial class AccountsMarkersCardIndexTopPluginView : UserControl
    {
        public AccountsMarkersCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }
    }
}
