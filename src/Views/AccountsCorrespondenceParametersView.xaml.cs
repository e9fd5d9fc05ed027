/*
 * A WPF user control that takes its view model as data context and gives it callbacks for closing
 * the three lookup popups and for ending the hosting dialog with a result. Validation errors
 * raised by the view model are shown through the injected validation service. A tree-list filter
 * handler disables the check box on top-level nodes that have no children.
 */
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System.Windows.Controls;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.API.Enums;
using DevExpress.Xpf.Grid.TreeList;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for AccountsCorrespondenceParametersView.xaml
    /// </summary>
    public partial class AccountsCorrespondenceParametersView : UserControl
    {
        public AccountsCorrespondenceParametersViewModel AccountsCorrespondenceParametersViewModel { get; set; }
        public AccountsCorrespondenceParametersView(AccountsCorrespondenceParametersViewModel accountsCorrespondenceParametersViewModel, IValidationInfoUIService validationInfoUIService)
        {
            InitializeComponent();
            DataContext = accountsCorrespondenceParametersViewModel;
            // The view model keeps these delegates and invokes them, so it can close popups
            // without referencing the controls directly.
            accountsCorrespondenceParametersViewModel.ClosePopupAction = () => ClosePopup();
            accountsCorrespondenceParametersViewModel.CloseDialogAction = (b) => CloseWindow(b);
            AccountsCorrespondenceParametersViewModel = accountsCorrespondenceParametersViewModel;

            // The handler captures the injected service, so the view model's error event stays
            // wired to it for the control's lifetime.
            accountsCorrespondenceParametersViewModel.ErrorOccurred += (_, e) =>
            {
                validationInfoUIService.Show(e.MessageList, null, null, true, "Kontrola poprawności danych", MessagesSortOrder.None);

            };

        }
        private void ClosePopup()
        {
            DocumentTypeLookUp.ClosePopup();
            FromAccountLookUp.ClosePopup();
            ToAccountLookUp.ClosePopup();
        }

        /// <summary>
        /// The flag from the view model becomes the dialog result, which closes the hosting window.
        /// </summary>
        private void CloseWindow(bool b)
        {
            System.Windows.Window.GetWindow(this).DialogResult = b;
        }

        private void TreeListView_CustomNodeFilter(object sender, TreeListNodeFilterEventArgs e)
        {
            // A null node makes the comparison null rather than false, so the node is skipped;
            // only known leaf nodes continue.
            if (e.Node?.HasChildren == false)
            {
                // Only leaves at the root level are affected; for example, a childless node at
                // level 1 keeps its check box enabled.
                if (e.Node?.Level == 0)
                {
                    e.Node.IsCheckBoxEnabled = false;
                    e.Handled = true;
                }
            }
        }
    }
}
