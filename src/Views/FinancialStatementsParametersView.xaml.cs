/*
 * Hosts the financial statements parameters and binds its view model as DataContext. It gives the
 * view model callbacks to close the statements combo box popup and to close the hosting window. It
 * also shows validation errors from the view model in a validation info window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for FinancialStatementsParametersView.xaml
    /// </summary>
    public partial class FinancialStatementsParametersView : UserControl
    {
        public FinancialStatementsParametersViewModel FinancialStatementsParametersViewModel { get; set; }

        public FinancialStatementsParametersView(FinancialStatementsParametersViewModel financialStatementsParametersViewModel,
            IValidationInfoUIService validationInfoUIService)
        {
            InitializeComponent();
            // XAML bindings resolve against this view model.
            DataContext = financialStatementsParametersViewModel;

            // The view model reaches the popup and the window only through these two delegates.
            financialStatementsParametersViewModel.ClosePopupAction =
                new Action(ClosePopup);
            financialStatementsParametersViewModel.CloseDialogAction =
                new Action<bool>(CloseWindow);
            FinancialStatementsParametersViewModel = financialStatementsParametersViewModel;

            // Validation messages raised by the view model appear under the title "Kontrola
            // poprawności danych".
            financialStatementsParametersViewModel.ErrorOccurred += (s, e) =>
                validationInfoUIService.Show(e.MessageList, null, null, true, "Kontrola poprawności danych");
        }

        private void ClosePopup()
        {
            FinancialStatementsComboBox.ClosePopup();
        }

        /// <summary>
        /// Closes the hosting window without setting a dialog result, so the passed bool does not
        /// reach the caller.
        /// </summary>
        private void CloseWindow(bool b)
        {
            Window.GetWindow(this).Close();
        }
    }
}
