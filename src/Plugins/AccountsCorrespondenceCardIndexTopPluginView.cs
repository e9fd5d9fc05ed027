/*
 * Code-behind for a WPF user control whose constructor only loads its XAML through
 * InitializeComponent; it has no handlers of its own.
 */
using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Interaction logic for AccountsCorrespondenceCardIndexTopPluginView.xaml
    /// </summary>
    public partial class AccountsCorrespondenceCardIndexTopPluginView : UserControl
    {
        public AccountsCorrespondenceCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }
    }
}
