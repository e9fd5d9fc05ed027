using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Górny panel kartoteki dokumentów bez rozrachunków: przycisk parametrów i parametry, dla których wczytano listę
    /// </summary>
    public partial class DocumentsWithoutSettlementCardIndexTopPluginView : UserControl
    {
        public DocumentsWithoutSettlementCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }
    }
}
