/*
 * Code-behind for a DevExpress grid view of accounting records. The constructor wires grid events,
 * sets amount formatting and creates a selection helper. After each collection load and filter
 * change, the handlers rebuild the total summaries and publish them, together with the total row
 * count, through the Prism event aggregator under this view's UniqueId. Sorting handlers keep the
 * Sort0..Sort5 and DocumentNumber helper columns in step with the columns the user sorts by.
 * Closing releases this view's instance number, deletes repository data stored under its UniqueId
 * and closes any open parameters window.
 */
using DevExpress.Data;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Sage.PL.FK.Api.ViewLayer.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    
    public partial class AccountingRecordsCardIndexView : CardIndexView, IUniqueElement
    {
        #region fields

        /// <summary>
        /// Kept so ClosingFrame can delete the records stored under this view's UniqueId; the same
        /// repository is also handed to the clipboard copier.
        /// </summary>
        private IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository;
        private Prism.Events.IEventAggregator eventAggregator;
        /// <summary>
        /// Created only when CardIndexGrid is a CardIndexGridControl; otherwise it stays null,
        /// which is why every use goes through ?..
        /// </summary>
        private CardIndexSelectionHelper selectionHelper;
        private AccountingRecordsCardIndexViewModel viewModel;
        /// <summary>
        /// Assigned once through the InstancesRegistry setter; a second assignment throws.
        /// </summary>
        private IInstancesRegistry instancesRegistry = null;
        /// <summary>
        /// Stays 0 until a registry is assigned, so ClosingFrame's Decrement call only runs when a
        /// registry has handed out a number.
        /// </summary>
        private int myInstanceNumber;
        /// <summary>
        /// Set to false by the first StartSorting event, so the default sort chain is applied only
        /// once per view.
        /// </summary>
        private bool IsFirstOpen = true;
        /// <summary>
        /// Field names of the four amount columns that get culture-aware display formatting in the
        /// constructor.
        /// </summary>
        private static string debitAmount = "DebitAmount";
        private static string creditAmount = "CreditAmount";
        private static string currencyDebitAmount = "CurrencyDebitAmount";
        private static string currencyCreditAmount = "CurrencyCreditAmount";

        #endregion

        #region .ctor

        public AccountingRecordsCardIndexView(
            AccountingRecordsCardIndexViewModel viewModel, 
            LayoutManagerViewModel layoutManagerViewModel,
            ISettingsService settingsService,
            Prism.Events.IEventAggregator eventAggregator,
            ICardIndexIdentifiersRepository identifiersRepository, 
            ICommonLayoutSettingsService layoutSettingsService, 
            Sage.PL.App.Interfaces.IShellNavigator shellNavigator,
            IShowMessage showMessageService,
            ISearchColumnFilter searchColumnFilter,
            IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository)

            : base(viewModel)
        {
            // Must run before base.Initialize and the CardIndexControl calls, because
            // CardIndexControl and CardIndexGrid are created by the XAML.
            this.InitializeComponent();            

            base.Initialize(CardIndexControl,showMessageService);
            layoutManagerViewModel.IsFilterToggleSwitchVisible = true; 
            this.viewModel = viewModel;

            // Gives the view, its view model and the card control the same id, which keys the
            // published summary events and the repository cleanup in ClosingFrame.
            UniqueId = viewModel.UniqueId = CardIndexControl.UniqueId;

            //initialize
            CardIndexControl.Initialize(viewModel, layoutManagerViewModel, settingsService, identifiersRepository, layoutSettingsService, shellNavigator, new ResourceDictionary()
            {
                Source = new Uri($"pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml")
            }, showMessageService, null, null, searchColumnFilter,
                new AccountingRecordsClipboardCopier(this,viewModel.Source,accountingRecordsCardIndexRepository, 16384));
            // Numeric cells with no value are exported as the default number rather than as null.
            CardIndexControl.UseExportDefaultNumericValueInsteadOfNull = true;
            this.eventAggregator = eventAggregator;
            this.accountingRecordsCardIndexRepository = accountingRecordsCardIndexRepository;
            // All grid wiring below, including the selection helper, is skipped when the grid is
            // not a CardIndexGridControl.
            if (this.CardIndexGrid is CardIndexGridControl grid)
            {
                //after Collection Loaded
                grid.AfterCollectionLoaded += AccountingRecordsCardIndexView_AfterCollectionLoaded;

                //Set FilterEditor to False
                grid.View.AllowFilterEditor = DefaultBoolean.False;
                grid.StartSorting += AccountingRecordsCardIndexGridControl_StartSorting;
                grid.View.ShowFilterPopup += View_ShowFilterPopup;
                // Sets a delay of 10000 on the grid's filter row.
                grid.View.FilterRowDelay = 10000;
                // With this off, an edited row is not moved to its new sorted or filtered position
                // right away.
                grid.View.ImmediateUpdateRowPosition = false;
                grid.KeyUp += View_KeyUp;
                grid.FilterChanged += AccountingRecordsCardIndexView_FilterChanged;
                grid.Loaded += CardIndexGrid_Loaded;
                // One settings instance, formatted with the current culture, is shared by all four
                // amount columns.
                TextEditSettings textEditSettings = new TextEditSettings()
                {
                    MaskCulture = CultureInfo.CurrentCulture,
                    MaskUseAsDisplayFormat = true
                };
                //set format amount
                grid.Columns[debitAmount].EditSettings = textEditSettings;
                grid.Columns[creditAmount].EditSettings = textEditSettings;
                grid.Columns[currencyDebitAmount].EditSettings = textEditSettings;
                grid.Columns[currencyCreditAmount].EditSettings = textEditSettings;

                selectionHelper = new CardIndexSelectionHelper(grid);
            }
        }

        

        #endregion

        #region properties
        /// <summary>
        /// Read-only; the value comes from the registry's Increment call when InstancesRegistry is
        /// assigned.
        /// </summary>
        public int InstanceNumber
        {
            get { return myInstanceNumber; }
        }
        public string UniqueId
        {
            get => CardIndexControl.UniqueId;
            set => CardIndexControl.UniqueId = value;
        }

        public CardIndexControl GetCardIndexControl()
        {
            return CardIndexControl;
        }

        /// <summary>
        /// Write-only and single-use: the first value is kept and this view takes its instance
        /// number from it, and any later assignment throws.
        /// </summary>
        public IInstancesRegistry InstancesRegistry {
            set
            {
                if (instancesRegistry == null)
                {
                    instancesRegistry = value;
                    myInstanceNumber = instancesRegistry.Increment();
                }
                else
                    throw new Exception("Rejestr instancji został już określony");
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// F8 or Space passes the focused row handle to the selection strategy's SelectRow and then
        /// moves focus down, so repeated presses walk through the rows.
        /// </summary>
        private void View_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F8 || e.Key == Key.Space)
            {
                if (sender is CardIndexGridControl source)
                {
                    selectionHelper?.SelectionStrategy.SelectRow(source.View.FocusedRowHandle);
                    source.View.MoveNextRow();
                }
            }
        }

        /// <summary>
        /// Runs when the grid starts sorting. It adjusts the sort columns so that sorting by
        /// Account or DocumentNumberText also brings in their helper columns.
        /// </summary>
        private void AccountingRecordsCardIndexGridControl_StartSorting(object sender, RoutedEventArgs e)
        {


            if (this.CardIndexGrid is CardIndexGridControl grid)
            {
                // First sort only: the default chain Sort0..Sort5 gets indexes 1 to 6 and Id gets
                // 7. Account then gets the SortInfo count at that moment. For example, if only
                // Account was already sorted, the count has grown by the seven assignments and
                // Account is placed after Id.
                if (IsFirstOpen)
                {
                    grid.Columns.GetColumnByFieldName("Sort0").SortIndex = 1;
                    grid.Columns.GetColumnByFieldName("Sort1").SortIndex = 2;
                    grid.Columns.GetColumnByFieldName("Sort2").SortIndex = 3;
                    grid.Columns.GetColumnByFieldName("Sort3").SortIndex = 4;
                    grid.Columns.GetColumnByFieldName("Sort4").SortIndex = 5;
                    grid.Columns.GetColumnByFieldName("Sort5").SortIndex = 6;
                    grid.Columns.GetColumnByFieldName("Id").SortIndex = 7;
                    grid.Columns.GetColumnByFieldName("Account").SortIndex = grid.SortInfo.Count;
                    IsFirstOpen = false;
                }
                // When Account takes part in the sort, Sort0..Sort5 must follow Account's
                // direction.
                if (grid.SortInfo.Any(x => x.FieldName == nameof(AccountingRecordsCardIndexDTO.Account)))
                {
                    if (grid.SortInfo.Any(x => x.FieldName == nameof(AccountingRecordsCardIndexDTO.Sort0)))
                    {
                        // If Sort0 already sorts but in the other direction from Account, for
                        // example Account descending and Sort0 ascending, all six helper columns
                        // are set to Account's order. Their positions are left as they are.
                        if (!grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder.Equals(grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort0)).SortOrder))
                        {
                            grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort0)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;
                            grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort1)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;
                            grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort2)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;
                            grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort3)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;
                            grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort4)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;
                            grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort5)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;
                        }
                    }
                    else if (!grid.SortInfo.Any(x => x.FieldName == nameof(AccountingRecordsCardIndexDTO.Sort0)))
                    {

                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort0)).SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort0)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;

                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort1)).SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort1)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;

                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort2)).SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort2)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;

                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort3)).SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort3)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;

                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort4)).SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort4)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;

                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort5)).SortIndex = grid.SortInfo.Count;
                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Sort5)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortOrder;

                        grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.Account)).SortIndex = grid.SortInfo.Count;
                    }
                }
                else if (grid.SortInfo.Any(x => x.FieldName == nameof(AccountingRecordsCardIndexDTO.DocumentNumberText)))
                {
                    grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.DocumentNumber)).SortIndex = 0;
                    grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.DocumentNumber)).SortOrder = grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.DocumentNumberText)).SortOrder;
                    grid.Columns.GetColumnByFieldName(nameof(AccountingRecordsCardIndexDTO.DocumentNumberText)).SortIndex = 1;
                }
            }
        }

        /// <summary>
        /// Po wybrnaiu filtru w combo wyświetlana jest svrolka w jedną lub druga stronę ,
        /// dlatego wykorzystany jest ta metoda aby skorygować ten błąd
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void View_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            // The handler detaches itself on close, so opening the popup again does not attach it
            // twice.
            e.PopupBaseEdit.PopupClosed += PopupBaseEdit_PopupClosed;
            // While this stays true, AccountingRecordsView_AfterCollectionLoaded does not move
            // focus into the grid.
            this.viewModel.IsFilterChanging = true;
        }

        private void PopupBaseEdit_PopupClosed(object sender, DevExpress.Xpf.Editors.ClosePopupEventArgs e)
        {
            this.viewModel.IsFilterChanging = false;
            if (sender is DevExpress.Xpf.Editors.PopupBaseEdit edit)
            {
                edit.PopupClosed -= PopupBaseEdit_PopupClosed;
            }
        }

        /// <summary>
        /// po zapłonaniu siatki następuję wywołanie metody w której dodawane są wymagane total swummary ,
        /// a następuję publikacja wydarzenia z wartościami poszczególnych total summary
        /// 
        /// wprowadzono wydarzenie AfterCollectionLoaded które przeniesione jest do CardIndexGridControl 
        /// </summary>
        private void AccountingRecordsCardIndexView_AfterCollectionLoaded()
        {
            // SetGridSummaryItems returns early on null, but the TotalSummary read below needs the
            // grid to be a CardIndexGridControl.
            var grid = this.CardIndexGrid as CardIndexGridControl;
            // Adds summaries only when none exist yet and rows are visible; after the first load
            // they stay until a filter change clears them.
            SetGridSummaryItems(grid);
            // Maps each summary's field name to its value as a decimal. ToDictionary throws if two
            // summaries share a field name.
            Dictionary<string, decimal> sumTotal  = grid.TotalSummary
                .Cast<GridSummaryItem>().ToDictionary(item => item.FieldName, item => Convert.ToDecimal(grid.GetTotalSummaryValue(item)));
            // Added after the summaries, so a summary on a field named TotalRowsCount would make
            // this Add throw.
            sumTotal.Add("TotalRowsCount", Convert.ToDecimal(grid.TotalRowsCount));

            eventAggregator.GetEvent<Prism.Events.PubSubEvent<UniqueColumnTotalSummaryChangedEvent<AccountingRecordsCardIndexDTO>>>()
                .Publish(new UniqueColumnTotalSummaryChangedEvent<AccountingRecordsCardIndexDTO>(UniqueId, sumTotal));

            // Focus is taken only when the load did not come from the column filter popup.
            if (!this.viewModel.IsFilterChanging)
            {
                this.CardIndexGrid.SetFocus();
            }
        }
        private void CardIndexGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Hides the host's info message once the grid has loaded, using the grid itself as the
            // command target.
            CommonHostControl.HideInfoMessageCommand.Execute(0, sender as System.Windows.Controls.Control);
        }
        #endregion



        /// <summary>
        /// Summaries are rebuilt on every filter change. The Clear must come first, because
        /// AddTotalSummaryToGrid does nothing while any summary exists.
        /// </summary>
        private void AccountingRecordsCardIndexView_FilterChanged(object sender, RoutedEventArgs e)
        {
            if (this.CardIndexGrid is CardIndexGridControl grid)
            {
                // Brings back the selection after filtering, before the summaries are rebuilt.
                grid.SelectionStrategy.RestoreSelectedItems();
                // The clear and the re-add run inside one Begin/EndUpdate pair, so the grid
                // recalculates once instead of after each change.
                grid.TotalSummary.BeginUpdate();
                grid.TotalSummary.Clear();
                AddTotalSummaryToGrid(grid);
                grid.TotalSummary.EndUpdate();
            }
        }

        /// <summary>
        /// metoda sumuje totale w wierszach gridu podczas filtracji z dodatkowym sharingiem Currency w przypadku GroupBy atrybutu index waluty pojawiajacego sie po zgrupowanniu
        /// </summary>
        /// <param name="grid"></param>
        private void AddTotalSummaryToGrid(CardIndexGridControl grid)
        {
            // Returns with no summaries when the filter leaves no visible rows; the next filter
            // change or load with rows adds them.
            if (grid.VisibleRowCount == 0 || grid.TotalSummary.Count > 0)
            {
                return;
            }

            // Debit and credit sums are always added when rows are visible.
            grid.TotalSummary.Add(SummaryItemType.Sum, "DebitAmount");
            grid.TotalSummary.Add(SummaryItemType.Sum, "CreditAmount");

            // Currency sums are shown only when the Currency column filter exists, its text
            // contains "=", and it does not contain "zł". In every other case both currency items
            // are added with SummaryItemType.None, so the columns carry an entry but show no sum.
            var filter = grid.GetColumnFilterCriteria("Currency");
            if (!filter.ReferenceEqualsNull() && !filter.ToString().Contains("zł") && filter.ToString().Contains("=")) // warunek pozostawiony aby nie zmieniać dotychczasowego wsparcia filtowania po kolumnie, plus sprawdza czy wybrano elementy inne niz polskie zl
            {
                grid.TotalSummary.Add(SummaryItemType.Sum, "CurrencyDebitAmount");
                grid.TotalSummary.Add(SummaryItemType.Sum, "CurrencyCreditAmount");
            }
            else
            {
                grid.TotalSummary.Add(SummaryItemType.None, "CurrencyDebitAmount");
                grid.TotalSummary.Add(SummaryItemType.None, "CurrencyCreditAmount");
            }
        }


        /// <summary>
        /// metoda ktora jest wywolywana po załadowaniu kolekcji (aktualnie tam gdzie sie liczy suma dodawany jest standardowy dla nas total summary czyli suma dla wszystkich nalsów debetów i waluty)
        /// </summary>
        /// <param name="grid"></param>
        private void SetGridSummaryItems(CardIndexGridControl grid)
        {
            // Returns on a null grid, on summaries that already exist, or when no rows are
            // visible, so a reload does not add duplicate items.
            if (grid == null || grid.TotalSummary.Count > 0 || grid.VisibleRowCount == 0)
            {
                return;
            }

            grid.TotalSummary.BeginUpdate();
            AddTotalSummaryToGrid(grid);
            grid.TotalSummary.EndUpdate();
        }

        public override void ClosingFrame()
        {
            // Returns this view's number to the registry, if one was assigned, before the stored
            // data is deleted and the frame closes.
            instancesRegistry?.Decrement(myInstanceNumber);
            accountingRecordsCardIndexRepository.DeleteFromAccountingRecordsBOORComponentsBO(UniqueId);
            //Zamknięcie otwartego okna AccountingRecordParameters
            Window isOpenWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.Name == "AccountingRecordParameters");
            isOpenWindow?.Close();
            // Base closing runs last, after this view's cleanup.
            base.ClosingFrame();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The modifier check is exact, so Ctrl+Shift+O and Ctrl+Shift+A do not take these
            // branches.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.O)
            {
                // Ctrl+O reverses the selection only when at least one row is selected; with
                // nothing selected the key goes on to the base handler.
                if (((ISelectedRowsProvider)this.CardIndexGrid).SelectedRowsCount > 0)
                {
                    selectionHelper?.ReverseSelection();

                    e.Handled = true;
                    return;
                }
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.A)
            {
                // Ctrl+A is always handled here and never reaches the base handler.
                selectionHelper?.SelectAll();
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
