/*
 * Code-behind for a WPF control whose Loaded handler clears the IgnoreRefreshing flag on its view
 * model.
 */
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using System.Windows;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Interaction logic for AccountingTurnoversLastAnalyticalLevelBottomPluginView.xaml
    /// </summary>
    public partial class AccountingTurnoversLastAnalyticalLevelBottomPluginView
    {
        public AccountingTurnoversLastAnalyticalLevelBottomPluginView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Expects DataContext to already hold an
        /// AccountingTurnoversLastAnalyticalLevelCardIndexBottomPluginViewModel when the control
        /// loads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as AccountingTurnoversLastAnalyticalLevelCardIndexBottomPluginViewModel).IgnoreRefreshing = false;
        }
    }
}
