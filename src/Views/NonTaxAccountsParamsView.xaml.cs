/*
 * Hosts an editable grid of non-tax accounts that is bound to NonTaxAccountsParamsViewModel and
 * turns grid, keyboard, toolbar and close events into view-model calls. The constructor sets the
 * DataContext, builds the toolbar plugins and loads the saved window settings before loading the
 * accounts. Cost/profit radio buttons filter the grid through its FilterString, and RefreshFilter
 * resets that filter after bulk edits or deletions. Closing goes through CanClose, which offers to
 * save unsaved changes and keeps the view open while any account still has a blocking error.
 */
using DevExpress.DataProcessing;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Prism.Commands;
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Commands;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Commands;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.USC;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.Application.Contract.DataTable;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.Common.Tools.TreeViewModel;
using Sage.PL.Common.Wpf;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.ViewLayer.Tools;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class NonTaxAccountsParamsView : UserControl, IAskBeforeClose, ICustomZoomAreas
    {
        /// <summary>
        /// Toolbar plugins in button order, built once in the constructor from the view model's
        /// commands.
        /// </summary>
        public List<ICommandPlugin<NonTaxAccountsParamsViewModel>> Commands { get; set; }
        public ICommand ExportToExcelCommand { get; set; }

        /// <summary>
        /// The same instance that is set as DataContext, so bindings and code-behind act on one
        /// view model.
        /// </summary>
        public NonTaxAccountsParamsViewModel _viewModel;
        private readonly IContainerProvider _serviceLocator;
        private readonly IShellNavigator _shellNavigator;
        private readonly IShowMessage showMessage;

        public NonTaxAccountsParamsView(
            [Parameter("viewModel")] NonTaxAccountsParamsViewModel viewModel,
            IShowMessage showMessage,
            IContainerProvider serviceLocator,
            IShellNavigator shellNavigator)
        {
            DataContext = viewModel;
            _viewModel = viewModel;
            // Assigned before the plugin list is built, because the first plugin wraps this
            // property.
            ExportToExcelCommand = viewModel.ExportToExcelCommand;

            _serviceLocator = serviceLocator;
            _shellNavigator = shellNavigator;

            Commands = new List<ICommandPlugin<NonTaxAccountsParamsViewModel>>
            {
                new GesturedCommandWrapperPlugin<NonTaxAccountsParamsViewModel>(ExportToExcelCommand, () => true, () => true)
                {
                    ToolbarTipContent = "Eksport XXX",
                    HeaderInfo = "Eksport YYY",
                    ImageSourceName = "ExcelIcon"
                },
                ToolbarCommand(viewModel.ChooseAccountCommand, "Dodaj konta z planu kont", "Dodaj konta"),
                ToolbarCommand(viewModel.DeleteAccountsCommand, "Usuń zaznaczone konta", "Usuń konta"),
                ToolbarCommand(viewModel.PrintCommand, "Wydruk kont niepodatkowych", "Wydruk"),
                ToolbarCommand(viewModel.PrintRecordsByAccountsCommand, "Wydruk zapisów według kont", "Wydruk zapisów wg kont"),
                ToolbarCommand(viewModel.PrintRecordsByPeriodsCommand, "Wydruk zapisów według okresów", "Wydruk zapisów wg okresów"),
                ToolbarCommand(new DelegateCommand(() => viewModel.GoToAccountEntriesCommand.Execute(this.NonTaxAccountsGrid.CurrentItem)), "Zapisy bieżącego konta", "Zapisy konta"),
                ToolbarCommand(new DelegateCommand(() => viewModel.ExportToExcelCommand.Execute(true)), "Eksport do Excela z zapisami kont", "Eksport z zapisami", "ExcelIcon"),
            };

            this.showMessage = showMessage;

            // NonTaxAccountsGrid exists only after InitializeComponent, so the handler can't be
            // attached any earlier.
            this.InitializeComponent();
            this.NonTaxAccountsGrid.IsKeyboardFocusWithinChanged += GridControl_IsKeyboardFocusWithinChanged;
            Loaded += OnLoaded;
            // The buffer and financial result flags that the last window closed with (its
            // CloseCommand stores them) are set before the accounts are read with them.
            _viewModel.GetNonTaxAccountsParamsViewSettings();
            // No await is used here, so the constructor returns as soon as the call returns.
            _viewModel.LoadAccountsAndCalculateSummariesAsync();
        }

        /// <summary>
        /// Commits a pending cell edit once keyboard focus leaves the grid, so a value still being
        /// typed reaches the bound row before a button reads or saves the rows.
        /// </summary>
        private void GridControl_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is GridControl gridControl)
            {
                if (gridControl.IsKeyboardFocusWithin == false)
                {
                    gridControl.View.CommitEditing();
                }
            }
        }

        /// <summary>
        /// The view-model callbacks are wired on Loaded: CloseView lets the view model close this
        /// view, and AccountsDeleted refreshes the grid after a deletion.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _viewModel.CloseView = () => CloseView(true);
            _viewModel.AccountsDeleted = () => RefreshFilter();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
        }

        /// <summary>
        /// A toolbar button that runs the view model's command, as the Excel export's button does.
        /// </summary>
        private static ICommandPlugin<NonTaxAccountsParamsViewModel> ToolbarCommand(ICommand command, string toolbarTipContent, string headerInfo, string imageSourceName = null)
        {
            return new GesturedCommandWrapperPlugin<NonTaxAccountsParamsViewModel>(command, () => true, () => true)
            {
                ToolbarTipContent = toolbarTipContent,
                HeaderInfo = headerInfo,
                ImageSourceName = imageSourceName
            };
        }

        /// <summary>
        /// Whatever value is passed in, ViewHelper.CloseView receives true.
        /// </summary>
        private void CloseView(bool result)
        {
            ViewHelper.CloseView(this, true);
        }

        /// <summary>
        /// Validate reports problems by throwing, and the exception message becomes the row's
        /// critical error text. A row that isn't a NonTaxAccountDTO skips the check and is marked
        /// valid.
        /// </summary>
        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                (e.Row as NonTaxAccountDTO)?.Validate();
                e.IsValid = true;
            }
            catch (Exception exception)
            {
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.IsValid = false;
                e.ErrorContent = exception.Message;
            }
        }


        /// <summary>
        /// Returns true to let the view close. With no changes it closes at once. Otherwise it asks
        /// Yes/No/Cancel with Cancel as the default, and Cancel keeps the view open.
        /// </summary>
        public bool CanClose()
        {
            if (!_viewModel.IsDataChanged)
            {
                return true;
            }
            else
            {
                var result = showMessage.ShowMessage("Czy zapisać zmiany?", "Pytanie", PossibleResults.Yes | PossibleResults.No | PossibleResults.Cancel, MessageType.Warning, MessageResult.Cancel);

                if (result == MessageResult.Yes)
                {
                    return ClickYes();
                }
                else if (result == MessageResult.No)
                {
                    return ClickNo();
                }
            }

            return false;
        }

        /// <summary>
        /// Saves only when the view model reports no errors. With errors, CheckListedErrors sees
        /// IsNoErrors still false, so it shows the error, shows all accounts and returns false.
        /// </summary>
        private bool ClickYes()
        {
            if (_viewModel.IsNoErrors)
            {
                // The operation history is written from the current accounts before the save runs.
                _viewModel.UserOperationsHistory(_viewModel.Accounts.ToList()); //historia operacji
                _viewModel.SaveCommand.Execute(this);
                // Clearing the flag after saving stops a later CanClose from asking again.
                _viewModel.IsDataChanged = false;
                ClerarFocusOkButton(); //Usunięcie focusu z przycisku OK
                return true;
            }
            else
            {
                ClerarFocusOkButton(); //Usunięcie focusu z przycisku OK
                return CheckListedErrors();
            }
        }

        private bool ClickNo()
        {
            // CanClose calls this only when IsDataChanged is true, so the left side decides the
            // result and CheckListedErrors is not reached from there.
            return (_viewModel.IsDataChanged || CheckListedErrors());
        }

        /// <summary>
        /// On errors it shows the message, sets AllAccountsVisible and clears the grid filter so
        /// the flagged rows become visible, then returns false to block the save or close.
        /// </summary>
        private bool CheckListedErrors() //Wyszukanie kont oznaczonych krytycznym błędem
        {
            if (!_viewModel.IsNoErrors)
            {
                showMessage.ShowError("Na liście znajdują się konta oznaczone błędem blokującym możliwość zapisu. Zweryfikuj poprawność kont.");
                _viewModel.AllAccountsVisible = true;
                NonTaxAccountsGrid.FilterString = string.Empty;
                return false;
            }

            return true;
        }

        private void ClerarFocusOkButton()
        {
            // Clears both logical focus in the OK button's focus scope and keyboard focus.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(OkButton), null);
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// Needs at least one selected account. The dialog is told how many accounts are selected,
        /// and when it is confirmed its SetCost flag picks either the cost kind or the profit kind
        /// for all of them. Validation flags are then recomputed and the filter refreshed.
        /// </summary>
        private void SetCostProfit_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedAccounts.Count() == 0)
            {
                _shellNavigator.ShowError("Nie wybrano żadnego konta do edycji");
                return;
            }

            NonTaxAccountsChooseCostProfitView view = _serviceLocator.Resolve<NonTaxAccountsChooseCostProfitView>();
            view.viewModel.SelectedCount = _viewModel.SelectedAccounts.Count();

            if (_shellNavigator.ShowDialog(view, "Ustaw Koszt/Przychód", WindowLayoutType.Optimal).Value)
            {
                if (view.viewModel.SetCost)
                {
                    _viewModel.GroupSetProfitCost(AccountKind.AccountKindCost);
                }
                else
                {
                    _viewModel.GroupSetProfitCost(AccountKind.AccountKindProfit);
                }

                _viewModel.SetValidationFlags();
                RefreshFilter();
            }
        }

        /// <summary>
        /// The selection is cleared first so no selected account is hidden by the new filter. The
        /// radio button's Content picks the filter: "Koszty" gives Kind = 1, "Przychody" gives Kind
        /// = 2, and any other text removes the filter. Summaries are recalculated after the filter
        /// changes.
        /// </summary>
        public void SetCostProfitAccountsFilter(object sender, RoutedEventArgs e)
        {
            _viewModel.SelectedAccounts.Clear();
            NonTaxAccountsGrid.ClearColumnFilter("CostProfit");

            switch (((ListBoxRadioButton)sender).Content as string)
            {
                case "Koszty":
                    NonTaxAccountsGrid.FilterString = $"Kind = 1";
                    break;
                case "Przychody":
                    NonTaxAccountsGrid.FilterString = $"Kind = 2";
                    break;
                default:
                    NonTaxAccountsGrid.FilterString = string.Empty;
                    break;
            }

            _viewModel.CalculateSummaries();
        }

        /// <summary>
        /// After reloading the rows, a filter that leaves one row or none visible is removed. For
        /// example, if the last cost account is deleted while "Kind = 1" is active, every account
        /// is shown again.
        /// </summary>
        private void RefreshFilter()
        {
            NonTaxAccountsGrid.RefreshData();
            if (NonTaxAccountsGrid.VisibleRowCount <= 1)
            {
                NonTaxAccountsGrid.FilterString = string.Empty;
            }
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so F5 is caught here before any child control. Marking it
        /// handled stops the children from seeing it.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                Refresh(null, new RoutedEventArgs());
                e.Handled = true;
            }
        }

        private void Refresh(object sender, RoutedEventArgs e)
        {
            _viewModel.RefreshCommand.Execute(null);
        }

        private void ComboBoxEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Keyboard focus returns to the period combo box after its value changes.
            Keyboard.Focus(this.PeriodComboBoxEdit);
        }

        /// <summary>
        /// Each hyphen-separated part is parsed as an integer and zero-padded to six digits, then
        /// the padded strings are compared. For example, "10-2" becomes "000010-000002" and "9-15"
        /// becomes "000009-000015", so 9-15 sorts first. A part that isn't a number makes int.Parse
        /// throw.
        /// </summary>
        private void OnCustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if (e.Column.FieldName == "RowData.Row.Account")
            {
                var str1Parts = e.Value1.ToString().Split('-').Select(int.Parse).ToList();
                var str2Parts = e.Value2.ToString().Split('-').Select(int.Parse).ToList();

                string str1Sorted = string.Join("-", str1Parts.Select(n => n.ToString("D6")).ToArray());
                string str2Sorted = string.Join("-", str2Parts.Select(n => n.ToString("D6")).ToArray());

                e.Result = str1Sorted.CompareTo(str2Sorted);
                e.Handled = true;
            }
        }

        /// <summary>
        /// OK follows the same save path as answering Yes. The returned value is discarded, so this
        /// handler does not close the view.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ClickYes();

        }

    }
}
