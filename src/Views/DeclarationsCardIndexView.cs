/*
 * Shows declarations in a card index grid and adds declaration-specific behaviour to the base
 * CardIndexView. The constructor stores its services, sets up the shared grid control and
 * subscribes to note updates so that the view model requeries its data. It attaches the grid's
 * filter-substitution handler only once the view has loaded. That handler records each filter in
 * the filter manager's actual model and its history, then removes hyphens from search words inside
 * CnCode Contains clauses. Ctrl+N opens a note dialog for the current row, and Dispose detaches
 * the handlers, saves the period filter and clears the filter model.
 */
using DevExpress.Data;
using DevExpress.Data.Filtering;
using Prism.Events;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Lorvomex.Business.Cloud.Interfaces.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for DeclarationsCardIndexView.xaml
    /// </summary>
    public partial class DeclarationsCardIndexView : CardIndexView
    {
        private readonly IDeclarationPatternsRepository _declarationPatternsRepository;
        private IPopupUIService _popupUIService;
        /// <summary>
        /// Its ActualFilterModel receives every filter the grid substitutes, and Dispose saves and
        /// clears it.
        /// </summary>
        private readonly IDeclarationsCardIndexFilterManager _filterModelManager;
        private readonly DeclarationsCardIndexViewModel _viewModel;
        private INoteUIService _noteUIService;
        private readonly IDeclarationsUIService _declarationsUIService;
        private readonly ICloudDeclarationService _cloudDeclarationService;

        public DeclarationsCardIndexView(
            DeclarationsCardIndexViewModel viewModel,
            LayoutManagerViewModel layoutManagerViewModel,
            ISettingsService settingsService,
            ICommonLayoutSettingsService layoutSettingsService,
            ICardIndexIdentifiersRepository identifiersRepository,
            IEventAggregator eventAggregator,
            IShellNavigator shellNavigator,
            IShowMessage showMessageService,
            IPopupUIService popupUIService,
            IDeclarationPatternsRepository declarationPatternsRepository,
            IDeclarationsCardIndexFilterManager filterModelManager,
            IBasUpdateSubscription basUpdateSubscription,
            INoteUIService noteUIService,
            IDeclarationsUIService declarationsUIService,
            ISearchColumnFilter searchColumnFilter,
            ICloudDeclarationService declarationCloudService,
            ResourceDictionary additionalResourceDictionary) : base(viewModel)
        {
            InitializeComponent();

            _noteUIService = noteUIService;
            _viewModel = viewModel;
            _filterModelManager = filterModelManager;
            _popupUIService = popupUIService;
            _declarationPatternsRepository = declarationPatternsRepository;
            _declarationsUIService = declarationsUIService;
            _cloudDeclarationService = declarationCloudService;

            // The base view gets the control and message service before the control itself is
            // initialized with the view model, layouts and side bar templates from the
            // Common.Controls assembly.
            Initialize(CardIndexControl, showMessageService);

            CardIndexControl.Initialize(
                viewModel,
                layoutManagerViewModel,
                settingsService, identifiersRepository,
                layoutSettingsService, shellNavigator,
                new ResourceDictionary()
                {
                    Source = new Uri(@"pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml")
                },
                showMessageService, null, null, searchColumnFilter);

            // Any "AMText" update makes the view model requery its data with true; OnNoteChanged
            // ignores the update's payload.
            basUpdateSubscription.Subscribe(OnNoteChanged, "AMText");

            Loaded += OnLoaded;

            // FirstLoadCompleted removes itself on the first AsyncOperationCompleted, so it runs
            // at most once for this grid.
            if (CardIndexGrid is CardIndexGridControl grid)
            {
                grid.AsyncOperationCompleted += FirstLoadCompleted;
            }
        }

        private void FirstLoadCompleted(object sender, RoutedEventArgs e)
        {
            if (sender is CardIndexGridControl grid)
            {
                grid.AsyncOperationCompleted -= FirstLoadCompleted;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only Control alone counts as a modifier, so Ctrl+Shift+N does not match; the key is
            // always passed on to the base afterwards.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.N)
            {
                var item = CurrentItem;
                if (item != null)
                {
                    _noteUIService.ShowDeclarationNoteDialog(item.PatternDeclarationName, item.Period, item.Id);
                }
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void Server_UseLink()
        {
            // The && short-circuits, so ids of zero or below never reach validation, and base
            // linking runs only when the service accepts the row against the grid's link filter
            // criteria.
            if ((CurrentRowId > 0)
                && _declarationsUIService.ValidateDeclarationUse(CurrentRowId, ((ICardIndexLinkInfo)CardIndexGrid).GetLinkFilterCriteria()))
            {
                base.Server_UseLink();
            }
        }

        private void OnNoteChanged(BasUpdateInfoEx obj)
            => _viewModel.OnQueryableDataChanged(true);

        /// <summary>
        /// Po załadowaniu formularza podpinam się pod event GridSubstituteFilter.
        /// Przy wyszukiwaniu w kolumnie CnCode usuwam myślniki z wpisanych fraz,
        /// np. Contains([CnCode], '7980-0') zamieniam na Contains([CnCode], '79800').
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CardIndexControl.GridSubstituteFilter += CardIndexControl_GridSubstituteFilter;
        }

        private void CardIndexControl_GridSubstituteFilter(object sender, SubstituteFilterEventArgs e)
        {
            // The sender is expected to be a CardIndexGridControl whose View is a TableView.
            var input = ((sender as CardIndexGridControl).View as DevExpress.Xpf.Grid.TableView).SearchString;
            // The filter is recorded before the hyphen rewrite, and it is recorded even when the
            // search string is blank.
            SaveActualFilterString(e);

            if (string.IsNullOrWhiteSpace(input))
                return;

            var substituteFilter = e.Filter.ToString();
            // For the search "7980-0 abc", "7980-0" turns Contains([CnCode], '7980-0') into
            // Contains([CnCode], '79800'), while "abc" has no hyphen and changes nothing; only
            // exact clause text on CnCode is rewritten.
            var splitInput = input.Split(' ');
            foreach (var searchString in splitInput)
            {
                var searchStringProceed = searchString.Replace("-", string.Empty);
                substituteFilter = substituteFilter.Replace($"Contains([CnCode], '{searchString}')", $"Contains([CnCode], '{searchStringProceed}')");
            }

            // The edited text is parsed back into a criteria operator, so the grid filters with
            // the hyphen-free phrases.
            e.Filter = CriteriaOperator.Parse(substituteFilter);
        }

        private void SaveActualFilterString(SubstituteFilterEventArgs e)
        {
            // A null filter is stored as an empty string, so each substitution adds exactly one
            // history entry.
            if (e.Filter is not null)
            {
                _filterModelManager.ActualFilterModel.FilterString = e.Filter.ToString();
                _filterModelManager.ActualFilterModel.HistoryFilters.Add(e.Filter.ToString());
            }
            else
            {
                _filterModelManager.ActualFilterModel.FilterString = "";
                _filterModelManager.ActualFilterModel.HistoryFilters.Add("");
            }
        }

        /// <summary>
        /// The current row is a thread-safe proxy, so its OriginalRow is unwrapped; the result is
        /// null when there is no such proxy or the original row is not a DeclarationsCardIndexDTO.
        /// </summary>
        public DeclarationsCardIndexDTO CurrentItem
            => (CardIndexControl.Grid as ICurrentRowProvider).CurrentRow as DevExpress.Data.Async.Helpers.ReadonlyThreadSafeProxyForObjectFromAnotherThread is { } row ? row.OriginalRow as DeclarationsCardIndexDTO : null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CardIndexControl.GridSubstituteFilter -= CardIndexControl_GridSubstituteFilter;
                Loaded -= OnLoaded;
                // The last-used period filter is saved before the actual filter model is cleared.
                _filterModelManager.SaveLastUsedPeriodFilterModel();
                _filterModelManager.ActualFilterModel.ClearFilterModel();
            }
            base.Dispose(disposing);
        }
    }
}
