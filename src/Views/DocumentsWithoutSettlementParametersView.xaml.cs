/*
 * Hosts the parameter editing for documents without settlement and binds its view model as
 * DataContext. It hands the view model two callbacks, one to close the document type lookup popup
 * and one to end the dialog with a result. Validation errors from the view model are shown in a
 * validation info window. The card index view reads the view model back through the public
 * property after the dialog closes.
 */
using DevExpress.Xpf.Grid;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Wpf.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.Common.Metadata.API.Enums;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for DocumentsWithoutSettlementParametersView.xaml
    /// </summary>
    public partial class DocumentsWithoutSettlementParametersView : UserControl
    {
        public DocumentsWithoutSettlementParametersViewModel DocumentsWithoutSettlementParametersViewModel { get; set; }

        public DocumentsWithoutSettlementParametersView(DocumentsWithoutSettlementParametersViewModel documentsWithoutSettlementParametersViewModel,
            IValidationInfoUIService validationInfoUIService)
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this view model.
            DataContext = documentsWithoutSettlementParametersViewModel;

            // The view model closes the popup and ends the dialog only through these delegates, so
            // they must be set before it runs any close logic.
            documentsWithoutSettlementParametersViewModel.ClosePopupAction =
                new Action(ClosePopup);
            documentsWithoutSettlementParametersViewModel.CloseDialogAction =
                new Action<bool>(CloseWindow);
            // Exposed so the opener can read the chosen period, document types and buffer flag
            // after ShowDialog returns.
            DocumentsWithoutSettlementParametersViewModel = documentsWithoutSettlementParametersViewModel;


            // Each ErrorOccurred event shows its message list under the title "Kontrola
            // poprawności danych".
            documentsWithoutSettlementParametersViewModel.ErrorOccurred += (s, e) =>
                validationInfoUIService.Show(e.MessageList, null, null, true, "Kontrola poprawności danych");
        }

        private void ClosePopup()
        {
            DocumentTypeLookUp.ClosePopup();
        }

        /// <summary>
        /// The bool becomes the window's dialog result, which the caller sees and which closes the
        /// window. GetWindow returns null if the control is not hosted in a window.
        /// </summary>
        private void CloseWindow(bool b)
        {
            Window.GetWindow(this).DialogResult = b;
        }
    }
}
