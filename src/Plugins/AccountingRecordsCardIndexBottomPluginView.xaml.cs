/*
 * Code-behind for a plugin view that re-enables refreshing on its view model once the control has
 * loaded.
 */
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using System.Windows;
using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Interaction logic for AccountingRecordsCardIndexBottomPluginView.xaml
    /// </summary>
    public partial class AccountingRecordsCardIndexBottomPluginView : UserControl
    {
        public AccountingRecordsCardIndexBottomPluginView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must already be an AccountingRecordsCardIndexBottomPluginViewModel at this
        /// point, or the member access fails.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as AccountingRecordsCardIndexBottomPluginViewModel).IgnoreRefreshing = false;
        }
    }
}
