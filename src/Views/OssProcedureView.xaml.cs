/*
 * Binds the given view model as data context and, once loaded, hands it a callback that closes the
 * hosting window with a true dialog result, while the button click closes it with false.
 */
using System.Windows;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class OssProcedureView
    {
        public Sage.PL.FK.Api.ViewLayer.ViewModel.OssProcedureViewModel ViewModel { get; private set; }

        public OssProcedureView(Sage.PL.FK.Api.ViewLayer.ViewModel.OssProcedureViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
            Loaded += MarkerView_Loaded;
        }

        private void MarkerView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.CloseDialogAction = () => CloseWindow(true);
        }

        private void CloseWindow(bool result)
        {
            var window = Window.GetWindow(this);
            // In a window shown with ShowDialog, this value becomes the ShowDialog return value.
            window.DialogResult = result;
            window.Close();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }
    }
}
