/*
 * Backs a dialog that picks an accounting arrangement and period-end flags for financial
 * statements. The constructor fetches the arrangements from the parameters service, sorts them by
 * type and then by name, and preselects the first one. SetParameters copies an existing parameter
 * set into the bound properties. Save checks that an arrangement is selected, publishes a new
 * FinancialStatementsParameters through the Prism event aggregator, and then closes the dialog
 * with true; Cancel closes it with false and publishes nothing. Separate helpers flatten the
 * ticked tree items into a comma-separated summary text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Users.Interfaces.Services;   

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class FinancialStatementsParametersViewModel : ViewModelBase
    {
        private readonly IDateProvider _dateProvider;
        private readonly ILoginService _loginService;
        private readonly IFinancialStatementsParametersService _financialStatementsParametersService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Starts as an empty list, not null. If the load fails, it stays empty, so the lookup in
        /// SetParameters finds nothing and the selection becomes null.
        /// </summary>
        private List<AccountingArrangementDTO> _accountingArrangementsSource = new List<AccountingArrangementDTO>();
        private AccountingArrangementDTO _selectedArrangement;
        private ObservableCollection<FinancialStatementTreeItem> _financialStatementsSource;
        private string _financialStatementsSelectionText;
        private bool _withBuffer = false;
        /// <summary>
        /// These defaults (only month-end on) hold until SetParameters or the user changes them.
        /// </summary>
        private bool _calculateEndOfMonth = true;
        private bool _calculateEndOfQuarter = false;
        private bool _calculateEndOfHalfYear = false;
        private bool _calculateEndOfYear = false;
        /// <summary>
        /// Stays null until Save sets it to true or Cancel sets it to false.
        /// </summary>
        private bool? _dialogResult;

        public FinancialStatementsParametersViewModel(
            IDateProvider dateProvider,
            ILoginService loginService,
            IFinancialStatementsParametersService financialStatementsParametersService,
            IEventAggregator eventAggregator)
        {
            _dateProvider = dateProvider;
            _loginService = loginService;
            _financialStatementsParametersService = financialStatementsParametersService;
            _eventAggregator = eventAggregator;

            InitializeCommands();
            // Arrangements load here, before any caller can use SetParameters, so the name lookup
            // there has a populated list. A failure raised during this load is held and reported
            // to the first handler attached to ErrorOccurred after construction.
            LoadAccountingArrangements();
        }

        // Properties
        public List<AccountingArrangementDTO> AccountingArrangementsSource
        {
            get => _accountingArrangementsSource;
            set
            {
                _accountingArrangementsSource = value;
                OnPropertyChanged(nameof(AccountingArrangementsSource));
            }
        }

        public ObservableCollection<FinancialStatementTreeItem> FinancialStatementsSource
        {
            get => _financialStatementsSource;
            set
            {
                _financialStatementsSource = value;
                OnPropertyChanged(nameof(FinancialStatementsSource));
            }
        }

        public string FinancialStatementsSelectionText
        {
            get => _financialStatementsSelectionText;
            set
            {
                _financialStatementsSelectionText = value;
                OnPropertyChanged(nameof(FinancialStatementsSelectionText));
            }
        }

        public bool WithBuffer
        {
            get => _withBuffer;
            set
            {
                _withBuffer = value;
                OnPropertyChanged(nameof(WithBuffer));
            }
        }

        public bool CalculateEndOfMonth
        {
            get => _calculateEndOfMonth;
            set
            {
                _calculateEndOfMonth = value;
                OnPropertyChanged(nameof(CalculateEndOfMonth));
            }
        }

        public bool CalculateEndOfQuarter
        {
            get => _calculateEndOfQuarter;
            set
            {
                _calculateEndOfQuarter = value;
                OnPropertyChanged(nameof(CalculateEndOfQuarter));
            }
        }

        public bool CalculateEndOfHalfYear
        {
            get => _calculateEndOfHalfYear;
            set
            {
                _calculateEndOfHalfYear = value;
                OnPropertyChanged(nameof(CalculateEndOfHalfYear));
            }
        }

        public bool CalculateEndOfYear
        {
            get => _calculateEndOfYear;
            set
            {
                _calculateEndOfYear = value;
                OnPropertyChanged(nameof(CalculateEndOfYear));
            }
        }

        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                OnPropertyChanged(nameof(DialogResult));
            }
        }

        /// <summary>
        /// Like the other setters, this raises PropertyChanged on every assignment, even when the
        /// value is the same.
        /// </summary>
        public AccountingArrangementDTO SelectedArrangement
        {
            get => _selectedArrangement;
            set
            {
                _selectedArrangement = value;
                OnPropertyChanged(nameof(SelectedArrangement));
            }
        }

        // Commands
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ApplyDropCommand { get; private set; }
        public ICommand CancelDropCommand { get; private set; }

        /// <summary>
        /// The view assigns both actions. Every call uses ?.Invoke, so a missing action is skipped
        /// without error.
        /// </summary>
        public Action ClosePopupAction { get; set; }
        public Action<bool> CloseDialogAction { get; set; }

        // Events
        private EventHandler<MessageEventArgs> _errorOccurred;
        /// <summary>
        /// Holds at most one message. It is cleared once a subscriber has received it.
        /// </summary>
        private MessageEventArgs _pendingLoadError;

        public event EventHandler<MessageEventArgs> ErrorOccurred
        {
            // Every handler is added to the delegate, but only the first non-null handler attached
            // after a failed load gets the held error. For example, with handlers A and then B,
            // only A sees it.
            add
            {
                _errorOccurred += value;
                if (_pendingLoadError != null && value != null)
                {
                    // The field is cleared before the call, so a handler that attaches again
                    // inside its own callback does not get the same error twice.
                    var pending = _pendingLoadError;
                    _pendingLoadError = null;
                    value(this, pending);
                }
            }
            remove { _errorOccurred -= value; }
        }

        // Methods
        public void SetParameters(FinancialStatementsParameters parameters)
        {
            // A null argument leaves all current values as they are.
            if (parameters == null) return;

            // Each assignment goes through a property setter, so the view receives a change
            // notification for every flag.
            WithBuffer = parameters.WithBuffer;
            CalculateEndOfMonth = parameters.CalculateEndOfMonth;
            CalculateEndOfQuarter = parameters.CalculateEndOfQuarter;
            CalculateEndOfHalfYear = parameters.CalculateEndOfHalfYear;
            CalculateEndOfYear = parameters.CalculateEndOfYear;

            // Set selected arrangement
            if (parameters.AccountingArrangement != null)
            {
                // Matching is by Name only, and the first match wins if names repeat. If nothing
                // matches, SelectedArrangement becomes null, and Save will then reject the dialog.
                SelectedArrangement = AccountingArrangementsSource.FirstOrDefault(x => x.Name == parameters.AccountingArrangement.Name);
            }
        }

        /// <summary>
        /// Walks the tree depth-first and adds each parent before its children. For example, if
        /// parent A and its child B are both ticked, the result is [A, B]. The items argument must
        /// not be null.
        /// </summary>
        public List<FinancialStatementTreeItem> GetSelectedItems(ObservableCollection<FinancialStatementTreeItem> items)
        {
            var selectedItems = new List<FinancialStatementTreeItem>();

            foreach (var item in items)
            {
                // Only an explicit true is collected, so false (or null, if the flag is nullable)
                // is skipped.
                if (item.IsSelected == true)
                    selectedItems.Add(item);

                // Children are searched whether or not their parent is selected. A null Children
                // collection is treated as having no children.
                if (item.Children?.Any() == true)
                    selectedItems.AddRange(GetSelectedItems(item.Children));
            }

            return selectedItems;
        }

        public void UpdateSelectionText()
        {
            if (FinancialStatementsSource != null)
            {
                var selectedItems = GetSelectedItems(FinancialStatementsSource);
                // For example, items named "X" and "Y" give "X, Y". An empty selection gives the
                // same fixed placeholder as a null source.
                FinancialStatementsSelectionText = selectedItems.Any()
                    ? string.Join(", ", selectedItems.Select(x => x.Name))
                    : "Brak wybranych sprawozdań";
            }
            else
            {
                FinancialStatementsSelectionText = "Brak wybranych sprawozdań";
            }
        }

        private void InitializeCommands()
        {
            // CanSave always returns true, so the button is always enabled, and the arrangement
            // check happens inside Save.
            SaveCommand = new DelegateCommand(Save, CanSave);
            CancelCommand = new DelegateCommand(Cancel);
            // Both drop commands ignore their string parameter and only close the popup. Neither
            // one refreshes the selection text.
            ApplyDropCommand = new DelegateCommand<string>(ApplyDrop);
            CancelDropCommand = new DelegateCommand<string>(CancelDrop);
        }

        private void LoadAccountingArrangements()
        {
            try
            {
                // If the service call throws, the assignment never happens, so the list keeps its
                // previous value and SelectedArrangement stays null.
                AccountingArrangementsSource = _financialStatementsParametersService
                    .GetArrangementsForFinancialStatements()
                    .OrderBy(x => x.Type)
                    .ThenBy(x => x.Name)
                    .ToList();

                // Selects the first arrangement in sorted order, or null when the service returns
                // none.
                SelectedArrangement = AccountingArrangementsSource.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // No handler is attached yet during construction, so the error is held for the
                // first one. As in ShowValidationError, the text is also an error-level message,
                // since the view shows only the message list.
                string message = "Błąd podczas ładowania sprawozdań finansowych: " + ex.Message;
                _pendingLoadError = new MessageEventArgs(message, new List<Common.Metadata.API.DTO.DataFieldMessage>
                {
                    new Common.Metadata.API.DTO.DataFieldMessage(message, "", Common.Metadata.API.DTO.MessageSeverity.Error)
                });
            }
        }

        /// <summary>
        /// Always true. The actual validation lives in Save.
        /// </summary>
        private bool CanSave()
        {
            return true;
        }

        private void Save()
        {
            try
            {
                // This check runs before anything is published, so subscribers never receive
                // parameters without an arrangement.
                if (SelectedArrangement == null)
                {
                    ShowValidationError("Należy wybrać przynajmniej jeden układ dla sprawozdania finansowego.");
                    return;
                }

                // A new parameters object is built on each save from the current property values.
                _eventAggregator.GetEvent<PubSubEvent<ParametersChangedEvent<FinancialStatementsParameters>>>()
                    .Publish(new ParametersChangedEvent<FinancialStatementsParameters>(new FinancialStatementsParameters
                    {
                        AccountingArrangement = SelectedArrangement,
                        WithBuffer = WithBuffer,
                        CalculateEndOfMonth = CalculateEndOfMonth,
                        CalculateEndOfQuarter = CalculateEndOfQuarter,
                        CalculateEndOfHalfYear = CalculateEndOfHalfYear,
                        CalculateEndOfYear = CalculateEndOfYear
                    }));

                // DialogResult is set first, so it is already true when the close callback runs.
                DialogResult = true;
                CloseDialogAction?.Invoke(true);
            }
            catch (Exception ex)
            {
                // The exception text goes only into the summary message, and the message list
                // argument is null. If no handler is attached, the error is not held for later.
                _errorOccurred?.Invoke(this, new MessageEventArgs("Błąd podczas zapisywania: " + ex.Message, null));
            }
        }

        private void Cancel()
        {
            // Nothing is published, and the values the user edited stay in the view model.
            DialogResult = false;
            CloseDialogAction?.Invoke(false);
        }

        private void ApplyDrop(string parameter)
        {
            ClosePopupAction?.Invoke();
        }

        private void CancelDrop(string parameter)
        {
            ClosePopupAction?.Invoke();
        }

        /// <summary>
        /// Wraps the text as one error-level entry with an empty field name, under a fixed summary
        /// text. Unlike the load error, it is not held when no handler is attached.
        /// </summary>
        private void ShowValidationError(string message)
        {
            var errors = new List<Common.Metadata.API.DTO.DataFieldMessage>
            {
                new Common.Metadata.API.DTO.DataFieldMessage(message, "", Common.Metadata.API.DTO.MessageSeverity.Error)
            };
            _errorOccurred?.Invoke(this, new MessageEventArgs("Wystąpiły błędy", errors));
        }
    }
}
