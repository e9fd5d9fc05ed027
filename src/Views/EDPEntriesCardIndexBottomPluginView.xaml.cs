using System.Windows;
using Sage.PL.FK.Api.ViewLayer.ViewModel;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for EDPEntriesCardIndexBottomPluginView.xaml
    /// </summary>
    public partial class EDPEntriesCardIndexBottomPluginView
    {
        public EDPEntriesCardIndexBottomPluginView()
        {
            InitializeComponent();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as EDPEntriesCardIndexBottomPluginViewModel;
            // Refreshing is allowed only after load, because bindings firing during the first load
            // would cause errors. The call below then does the first refresh explicitly.
            viewModel.IgnoreRefreshing = false; //po załadowaniu widoku mogą odpalić się odwołania do bind, no którym nie chcemy aby odświeżyło się coś bo będą błędy w trakcie pierwszego ładowania
            viewModel.CardIndexFilterChanged();
        }
    }
}
