using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Górny panel kartoteki deklaracji: bieżący okres i przycisk wyboru okresu; powiązania są w XAML
    /// </summary>
    public partial class DeclarationsCardIndexTopPluginView : UserControl
    {
        public DeclarationsCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }
    }
}
