/*
 * Code-behind for a dialog view that uses its view model as DataContext and locks its host
 * window's size on load. Its Apply and Cancel buttons close the window with a true or false dialog
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using Sage.PL.FK.Api.ViewLayer.ViewModels.Dialogs;

namespace Sage.PL.FK.Api.ViewLayer.Views.Dialogs
{
    /// <summary>
    /// Logika interakcji dla klasy NonTaxAccountsChooseCostProfitView.xaml
    /// </summary>
    public partial class NonTaxAccountsChooseCostProfitView : UserControl
    {
        public NonTaxAccountsChooseCostProfitViewModel viewModel;
        public NonTaxAccountsChooseCostProfitView(NonTaxAccountsChooseCostProfitViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Set before InitializeComponent so bindings created while the XAML loads already find
            // the view model.
            this.DataContext = viewModel;
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.ResizeMode = ResizeMode.NoResize;
        }
        
        /// <summary>
        /// Stores the result on the host window, where a ShowDialog call returns it: true for Apply
        /// and false for Cancel.
        /// </summary>
        private void CloseWindow(bool result)
        {
            var window = Window.GetWindow(this);
            window.DialogResult = result;
            window.Close();
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.CloseWindow(false);
        }
        private void ButtonApply_OnClick(object sender, RoutedEventArgs e)
        {
            this.CloseWindow(true);
        }
    }
}
