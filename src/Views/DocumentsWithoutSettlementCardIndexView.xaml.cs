/*
 * Shows a grid of documents without settlement and drives it from a modal parameters dialog. The
 * constructor wires the shared card index control, then subscribes to the top plugin's request to
 * reopen parameters and to the grid's sorting event. On load, and whenever the top plugin asks, a
 * parameters view is created and shown as a dialog. If the user confirms it, the chosen values are
 * copied to the top menu and the view model, then passed on through SetParams. The sorting handler
 * keeps six helper columns, Sort0 to Sort5, in the same direction as the Account column.
 */
using DevExpress.Xpf.Grid;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Tools;
using Sage.PL.Common.Wpf.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Sage.PL.Navigation.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    ///     Card index of documents without settlement.
    /// </summary>
    public partial class DocumentsWithoutSettlementCardIndexView : CardIndexView
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IShellNavigator _shellNavigator;
        private readonly IShowMessage _showMessageService;
        private readonly IControlsFactory _controlsFactory;
        private readonly IShellNavigator2 _shellNavigator2;

        /// <summary>
        /// Public so outside code can reach the card index view model; it holds the last confirmed
        /// DocumentsWithoutSettlementParameters, which the top plugin handler passes back into the
        /// dialog.
        /// </summary>
        public readonly DocumentsWithoutSettlementCardIndexViewModel _viewModel;
        /// <summary>
        /// Set to false after the first StartSorting event, so the initial sort indices are only
        /// assigned once for each view instance.
        /// </summary>
        private bool _isFirstOpen = true;

        public DocumentsWithoutSettlementCardIndexView(
            DocumentsWithoutSettlementCardIndexViewModel viewModel,
            LayoutManagerViewModel layoutManagerViewModel,
            ISettingsService settingsService,
            ICardIndexIdentifiersRepository identifiersRepository,
            ICommonLayoutSettingsService layoutSettingsService,
            IShellNavigator shellNavigator,
            IShowMessage showMessageService,
            IUserSettingsService userSettingsService,
            ISearchColumnFilter searchColumnFilter,
            IDateTimeProvider dateTimeProvider,
            IControlsFactory controlsFactory,
            IShellNavigator2 shellNavigator2)
            : base(viewModel)
        {
            _viewModel = viewModel;
            _dateTimeProvider = dateTimeProvider;
            InitializeComponent();
            // The base Initialize is given the card index control before the control's own
            // Initialize call below receives the view model, settings and navigation services.
            Initialize(CardIndexControl, showMessageService);

            layoutManagerViewModel.IsFilterToggleSwitchVisible = true;

            // Asks the card index control to run Excel export of grid data through SQL.
            CardIndexControl.EnableExportGridDataToExcelBySQL = true;
            CardIndexControl.Initialize(viewModel, layoutManagerViewModel, settingsService, identifiersRepository,
                layoutSettingsService, shellNavigator, 
                new ResourceDictionary
                    { Source = new Uri("pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml") },
                showMessageService, userSettingsService, null, searchColumnFilter, null);
            _shellNavigator = shellNavigator;
            _showMessageService = showMessageService;
            _controlsFactory = controlsFactory;

            _shellNavigator2 = shellNavigator2;

            // The reopen request is only wired when the top plugin is this exact view model type;
            // with any other plugin, the parameters dialog opens only on Loaded.
            if (_viewModel.TopPlugin is DocumentsWithoutSettlementCardIndexTopPluginViewModel topPluginViewModel)
            {
                topPluginViewModel.OpenParametersRequested += TopPluginViewModel_OpenParametersRequested;
            }

            // StartSorting is only handled when the grid is a CardIndexGridControl, which is the
            // type the sorting handler casts to.
            if (CardIndexGrid is CardIndexGridControl cardIndexGridControl)
            {
                cardIndexGridControl.StartSorting += DocumentsWithoutSettlementCardIndexGridControl_StartSorting;
            }
        }

        /// <summary>
        /// Keeps Sort0 to Sort5 tied to Account whenever the grid sorts, so they always follow
        /// Account's direction.
        /// </summary>
        private void DocumentsWithoutSettlementCardIndexGridControl_StartSorting(object sender, RoutedEventArgs e)
        {
            if (CardIndexGrid is CardIndexGridControl cardIndexGridControl)
            {
                // On the first sort, Sort0 to Sort5 take sort indices 1 to 6 in order, and Account
                // takes the sort index equal to the number of current sort entries.
                if (_isFirstOpen)
                {
                    cardIndexGridControl.Columns.GetColumnByFieldName("Sort0").SortIndex = 1;
                    cardIndexGridControl.Columns.GetColumnByFieldName("Sort1").SortIndex = 2;
                    cardIndexGridControl.Columns.GetColumnByFieldName("Sort2").SortIndex = 3;
                    cardIndexGridControl.Columns.GetColumnByFieldName("Sort3").SortIndex = 4;
                    cardIndexGridControl.Columns.GetColumnByFieldName("Sort4").SortIndex = 5;
                    cardIndexGridControl.Columns.GetColumnByFieldName("Sort5").SortIndex = 6;
                    cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortIndex = cardIndexGridControl.SortInfo.Count;
                    _isFirstOpen = false;
                }

                // The Sort columns are only adjusted while Account is part of the sort; sorting on
                // other columns leaves them alone.
                if (cardIndexGridControl.SortInfo.Any(x => x.FieldName == "Account"))
                {
                    if (cardIndexGridControl.SortInfo.Any(x => x.FieldName == "Sort0"))
                    {
                        // If Account and Sort0 both sort but in different directions, for example
                        // Account flipped to descending while Sort0 is still ascending, all six
                        // Sort columns copy Account's direction and the handler returns.
                        if (!cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder.Equals(cardIndexGridControl.Columns.GetColumnByFieldName("Sort0").SortOrder))
                        {
                            cardIndexGridControl.Columns.GetColumnByFieldName("Sort0").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;
                            cardIndexGridControl.Columns.GetColumnByFieldName("Sort1").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;
                            cardIndexGridControl.Columns.GetColumnByFieldName("Sort2").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;
                            cardIndexGridControl.Columns.GetColumnByFieldName("Sort3").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;
                            cardIndexGridControl.Columns.GetColumnByFieldName("Sort4").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;
                            cardIndexGridControl.Columns.GetColumnByFieldName("Sort5").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;
                            return;
                        }
                    }
                    // If Sort0 has dropped out of the sort, each of Sort0 to Sort5 gets a sort
                    // index equal to the current count of sort entries and Account's direction,
                    // and Account's index is set to the count last.
                    if (!cardIndexGridControl.SortInfo.Any(x => x.FieldName == "Sort0"))
                    {
                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort0").SortIndex = cardIndexGridControl.SortInfo.Count;
                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort0").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;

                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort1").SortIndex = cardIndexGridControl.SortInfo.Count;
                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort1").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;

                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort2").SortIndex = cardIndexGridControl.SortInfo.Count;
                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort2").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;

                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort3").SortIndex = cardIndexGridControl.SortInfo.Count;
                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort3").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;

                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort4").SortIndex = cardIndexGridControl.SortInfo.Count;
                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort4").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;

                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort5").SortIndex = cardIndexGridControl.SortInfo.Count;
                        cardIndexGridControl.Columns.GetColumnByFieldName("Sort5").SortOrder = cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortOrder;

                        cardIndexGridControl.Columns.GetColumnByFieldName("Account").SortIndex = cardIndexGridControl.SortInfo.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects every grid row and Ctrl+O clears the selection. Both SystemKey and Key
        /// are checked, and the modifiers must be exactly Control, so Ctrl+Shift+A does not match.
        /// </summary>
        private void CardIndexControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Without a grid there is nothing to select, so the key passes through untouched.
            if (CardIndexGrid == null) return;

            if ((e.SystemKey == Key.A || e.Key == Key.A) && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                (CardIndexGrid as CardIndexGridControl).SelectAll();
                // Marking the event handled stops the grid and other controls from also acting on
                // the shortcut.
                e.Handled = true;
            }

            if ((e.SystemKey == Key.O || e.Key == Key.O) && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                (CardIndexGrid as CardIndexGridControl).UnselectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reopens the dialog pre-filled with the last confirmed parameters held by the view model.
        /// </summary>
        private void TopPluginViewModel_OpenParametersRequested(object sender, EventArgs e)
        {
            OpenParametersDocumentsWithoutSettlementView(_viewModel.DocumentsWithoutSettlementParameters);
        }

        /// <summary>
        /// On load the dialog opens with null parameters, so the parameters view model starts from
        /// whatever SetParameters does with null.
        /// </summary>
        private void CardIndexView_Loaded(object sender, RoutedEventArgs e)
        {
            OpenParametersDocumentsWithoutSettlementView();
        }

        /// <summary>
        /// Each call creates a new parameters view through the controls factory, shows it modally,
        /// and applies its values only when the dialog result is true. Cancelling leaves the view
        /// model and grid parameters unchanged.
        /// </summary>
        public void OpenParametersDocumentsWithoutSettlementView(DocumentsWithoutSettlementParameters parameters = null)
        {
            try
            {
                DocumentsWithoutSettlementParametersView documentsWithoutSettlementParametersView = _controlsFactory.Create<DocumentsWithoutSettlementParametersView>();
                DocumentsWithoutSettlementParametersViewModel documentsWithoutSettlementParametersViewModel = documentsWithoutSettlementParametersView.DocumentsWithoutSettlementParametersViewModel;

                // Seeds the dialog before it is shown; parameters may be null on the first open.
                documentsWithoutSettlementParametersViewModel.SetParameters(parameters);

                // ShowDialog returns a nullable result, and "is true" treats both false and null
                // as cancel.
                if (_shellNavigator2.ShowDialog(documentsWithoutSettlementParametersView,
                    new OpenViewParams
                    { Title = "Parametry", WindowLayoutType = App.Interfaces.Enums.WindowLayoutType.Modal, Size = new Size { Height = 380, Width = 450 } }) is true)
                {
                    (_viewModel.TopPlugin as DocumentsWithoutSettlementCardIndexTopPluginViewModel).SetParametersToTopMenu(documentsWithoutSettlementParametersViewModel.PeriodFrom,
                                                                           documentsWithoutSettlementParametersViewModel.PeriodTo,
                                                                           documentsWithoutSettlementParametersViewModel.DocumentTypesSelectionText,
                                                                           documentsWithoutSettlementParametersViewModel.WithBuffer);

                    // PeriodFrom and PeriodTo come from the dialog as strings and are parsed here;
                    // a string that does not parse throws, and the catch below shows the message.
                    DateTime periodTo = DateTime.Parse(documentsWithoutSettlementParametersViewModel.PeriodTo);
                    _viewModel.DocumentsWithoutSettlementParameters = new DocumentsWithoutSettlementParameters()
                    {
                        PeriodFrom = DateTime.Parse(documentsWithoutSettlementParametersViewModel.PeriodFrom),
                        PeriodTo = new DateTime(periodTo.Year, periodTo.Month, DateTime.DaysInMonth(periodTo.Year, periodTo.Month)),
                        DocumentTypes = documentsWithoutSettlementParametersViewModel.DocumentTypesSelection,
                        WithBuffer = documentsWithoutSettlementParametersViewModel.WithBuffer
                    };
                    // Passes the new parameters to the card index under the key "Parameters".
                    SetParams(new Dictionary<string, object>
                    {
                        { "Parameters", _viewModel.DocumentsWithoutSettlementParameters }
                    });
                }
            }
            catch (Exception e)
            {
                // Errors raised while creating, showing or applying the dialog are reported to the
                // user rather than propagated.
                _showMessageService.ShowError(e.GetMessage(), null);
            }
        }
    }
}
