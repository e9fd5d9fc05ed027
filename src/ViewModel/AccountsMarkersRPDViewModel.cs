/*
 * Shows a grid of marker rows with amounts and switches it between a view mode and an edit mode.
 * When loaded, it fetches the rows from the UI service and joins split "nie ujmowane" wording in
 * their descriptions. Setting EditMode drives the grid navigation style, the enabled state of the
 * four commands and the EditChanged event. Saving maps every row to a DTO for the data service,
 * and cancelling reloads the three amount columns by Symbol. Recalculation asks for parameters,
 * sums the current year's calculated amounts per Symbol, and then lets the UI service derive the
 * remaining amounts.
 */
using AutoMapper;
using DevExpress.Xpf.Grid;
using Prism.Commands;
using Prism.Mvvm;
using Sage.PL.App.Interfaces.Commands;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountsMarkersRPDViewModel : ViewModelBase
    {
        /// <summary>
        /// Copied into a new list in the constructor, so the view model owns its own list; Commands
        /// exposes it as a plain enumerable.
        /// </summary>
        private readonly List<ICommandPlugin> _commands;

        public IEnumerable<ICommandPlugin> Commands { get { return _commands; } }

        #region Commands

        public ICommand OnLoadedCommand { get; set; }

        #endregion Commands


        /// <summary>
        /// Set from outside the view model and called by CloseAccountsMarkersRPD.
        /// </summary>
        public Action CloseView { get; set; }
        /// <summary>
        /// Raised on every EditMode assignment, even when the value does not change.
        /// </summary>
        public event EventHandler EditChanged;
        private readonly IAccountsMarkersRPDUIService _accountsMarkersRPDUIService;
        private readonly IAccountsMarkersRPDService _accountsMarkersRPDService;
        private readonly IDateProvider _dateProvider;
        private readonly IMapper _mapper;
        /// <summary>
        /// Writing this field directly skips the PropertyChanged notification that the RowsList
        /// setter raises.
        /// </summary>
        public List<AccountsMarkersRPDRow> _rowsList;
        private bool _editMode;
        private DevExpress.Xpf.Grid.GridViewNavigationStyle _gridControlNavigationStyle;

        public AccountsMarkersRPDViewModel(PL.App.Interfaces.Commands.
            ICommandPlugin<AccountsMarkersRPDRow>[] commands,
            IAccountsMarkersRPDUIService accountsMarkersRPDUIService, IAccountsMarkersRPDService accountsMarkersRPDService,
            Api.Interfaces.Factories.IFactory<IMapper> mapperFactory, IDateProvider dateProvider)
        {
            _accountsMarkersRPDUIService = accountsMarkersRPDUIService;
            _accountsMarkersRPDService = accountsMarkersRPDService;
            _mapper = mapperFactory.Get();
            _commands = new List<ICommandPlugin>(commands);
            _dateProvider = dateProvider;
            _editMode = false;
            IsDataChanged = false;
            // Edit and Close are enabled only in view mode, and Save and Cancel only in edit mode.
            // Prism re-queries CanExecute when the observed property raises PropertyChanged, and
            // the EditMode setter raises it for both EditMode and ViewMode.
            EditCommand = new DelegateCommand(EditAccountsMarkersRPD, () => ViewMode).ObservesCanExecute(() => ViewMode);
            SaveCommand = new DelegateCommand(SaveAccountsMarkersRPD, () => EditMode).ObservesProperty(() => EditMode);
            CancelCommand = new DelegateCommand(CancelAccountsMarkersRPD, () => EditMode).ObservesProperty(() => EditMode);
            CloseCommand = new DelegateCommand(CloseAccountsMarkersRPD, () => ViewMode).ObservesProperty(() => ViewMode);

            OnLoadedCommand = new DelegateCommand(OnLoaded);
        }

        public ICommand SaveCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// Set to true only by CalculateRowsValues and cleared by edit, save, cancel and close; it
        /// raises no change notification.
        /// </summary>
        public bool IsDataChanged { get; set; }

        public List<AccountsMarkersRPDRow> RowsList
        {
            get { return _rowsList; }
            set
            {
                _rowsList = value;
                OnPropertyChanged();
            }
        }

        public bool ViewMode => !EditMode;
        public bool EditMode
        {
            get
            {
                return _editMode;
            }
            set
            {
                _editMode = value;
                // Cell navigation lets single cells be edited in edit mode, and row navigation
                // selects whole rows in view mode.
                GridControlNavigationStyle = value ? GridViewNavigationStyle.Cell : GridViewNavigationStyle.Row;
                EditChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged();
                // ViewMode is computed from EditMode, so its notification has to be raised here.
                OnPropertyChanged(nameof(ViewMode));
            }
        }

        public DevExpress.Xpf.Grid.GridViewNavigationStyle GridControlNavigationStyle
        {
            get
            {
                return _gridControlNavigationStyle;
            }
            set
            {
                _gridControlNavigationStyle = value;
                OnPropertyChanged();
            }
        }

        private void OnLoaded()
        {
            RowsList = _accountsMarkersRPDUIService.GetRPDWithAmountsRows().ToList();
            ImproveDescriptions();
        }

        private void ImproveDescriptions()
        {
            // Both Contains and Replace are ordinal and case-sensitive, so only these two exact
            // casings are changed. For example, "KOSZTY NIE UJMOWANE" becomes "KOSZTY
            // NIEUJMOWANE", while "Nie ujmowane" stays as it is.
            ReplaceDescriptions("NIE UJMOWANE", "NIEUJMOWANE");
            ReplaceDescriptions("nie ujmowane", "nieujmowane");
        }

        private void ReplaceDescriptions(string oldValue, string newValue)
        {
            foreach (var row in RowsList)
            {
                // The null check protects the Contains call from rows that have no description.
                if (!string.IsNullOrEmpty(row.Description) && row.Description.Contains(oldValue))
                {
                    row.Description = row.Description.Replace(oldValue, newValue);
                }
            }
        }

        private void CloseAccountsMarkersRPD()
        {
            CloseView();
            IsDataChanged = false;
        }

        private void CancelAccountsMarkersRPD()
        {
            // Undoes edits by fetching fresh rows instead of keeping a snapshot. Only the three
            // amounts are restored, using the first fetched row with the same Symbol. A row with
            // no match gets null amounts. RowsList keeps the same instance, so no RowsList
            // notification is raised.
            var rows = _accountsMarkersRPDUIService.GetRPDWithAmountsRows().ToList();
            foreach (var row in RowsList)
            {
                var tempRow = rows.FirstOrDefault(x => x.Symbol == row.Symbol);
                row.CalculatedAmount = tempRow?.CalculatedAmount;
                row.CorrectionAmount = tempRow?.CorrectionAmount;
                row.FinalAmount = tempRow?.FinalAmount;
            }
            EditMode = false;
            IsDataChanged = false;
        }

        private void SaveAccountsMarkersRPD()
        {
            // Every row is mapped and sent, not only the edited ones.
            List<Api.Interfaces.DTO.AccountMarkersRPDDTO> list = new List<Api.Interfaces.DTO.AccountMarkersRPDDTO>(RowsList.Select(d => _mapper.Map<Api.Interfaces.DTO.AccountMarkersRPDDTO>(d)));
            _accountsMarkersRPDService.SaveRPDData(list);
            EditMode = false;
            IsDataChanged = false;
        }

        public bool IncludeBufferData { get; set; }
        public void ShowParametersAndCalculateAmounts()
        {
            (bool success, bool includeBufferData) result = _accountsMarkersRPDUIService.ShowRPDCalculationParameters(IncludeBufferData);
            // If the parameters dialog does not succeed, IncludeBufferData and the amounts stay as
            // they were.
            if (!result.success)
            {
                return;
            }
            IncludeBufferData = result.includeBufferData;
            CalculateAmountsForMarkers();
        }

        private void CalculateAmountsForMarkers()
        {
            // The lookup groups results by Symbol, so several entries add up. For example, entries
            // of 10 and 5 for one Symbol give 15. A Symbol with no entries yields an empty group
            // and gets 0.
            ILookup<string, Api.Interfaces.DTO.RPDCalculatedAmountDTO> calculatedAmounts = (_accountsMarkersRPDService.
                GetRPDCalculatedAmounts((int)_dateProvider.GetCurrentYearId(), IncludeBufferData)).ToLookup(x => x.Symbol);
            foreach (var row in RowsList)
            {
                row.CalculatedAmount = calculatedAmounts[row.Symbol].Sum(x => x.CalculatedAmount);
            }

            // Runs after the calculated amounts are filled in, so the UI service derives the other
            // amounts from the new values.
            CalculateRowsValues();
        }

        private void EditAccountsMarkersRPD()
        {
            IsDataChanged = false;
            EditMode = true;
        }

        /// <summary>
        /// Marks data as changed after every call, whether or not any amount actually changed.
        /// </summary>
        public void CalculateRowsValues()
        {
            _accountsMarkersRPDUIService.CalculateRPDAmounts(RowsList);
            IsDataChanged = true;
        }
    }
}
