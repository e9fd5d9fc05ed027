/*
 * Backs the top bar of the financial statements view: summary texts for the chosen parameters, a
 * display-mode selector and three commands that also appear as toolbar items. Opening parameters
 * and refreshing are handed to the owner through .NET events. Export instead goes out as a
 * FinancialStatementAction on the Prism event aggregator, so whoever subscribes to that
 * PubSubEvent performs it. Display-mode changes are reported through DataDisplayModeChanged only
 * when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces.Commands;
using Sage.PL.Common.Controls.Commands;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class FinancialStatementsCardIndexTopPluginViewModel : ViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;

        private string _selectedStatementsText;
        private string _withBufferText;
        private string _calculationPeriodText;
        /// <summary>
        /// Starts as Grupowe, so assigning Grupowe before any other value raises neither the
        /// notification nor DataDisplayModeChanged.
        /// </summary>
        private FinancialStatementsDisplayMode _selectedDisplayMode = FinancialStatementsDisplayMode.Grupowe;
        /// <summary>
        /// False until SetParametersToTopMenu runs; nothing in this class sets it back.
        /// </summary>
        private bool _areParametersSet = false;
        public FinancialStatementsCardIndexTopPluginViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Order matters: the toolbar items capture the command objects as they are when built.
            // Building them before InitializeCommands would wrap null commands.
            InitializeCommands();
            InitializeMenuToolbarCommands();
        }

        public event EventHandler OpenParametersRequested;

        public event EventHandler RefreshDataRequested;

        public event EventHandler<FinancialStatementsDisplayMode> DataDisplayModeChanged;

        public string SelectedStatementsText
        {
            get => _selectedStatementsText;
            set
            {
                _selectedStatementsText = value;
                OnPropertyChanged(nameof(SelectedStatementsText));
            }
        }

        public string WithBufferText
        {
            get => _withBufferText;
            set
            {
                _withBufferText = value;
                OnPropertyChanged(nameof(WithBufferText));
            }
        }

        public string CalculationPeriodText
        {
            get => _calculationPeriodText;
            set
            {
                _calculationPeriodText = value;
                OnPropertyChanged(nameof(CalculationPeriodText));
            }
        }

        public FinancialStatementsDisplayMode SelectedDisplayMode
        {
            get => _selectedDisplayMode;
            set
            {
                // Repeated writes of the same mode raise neither the property notification nor the
                // event.
                if (_selectedDisplayMode != value)
                {
                    _selectedDisplayMode = value;
                    OnPropertyChanged(nameof(SelectedDisplayMode));

                    DataDisplayModeChanged?.Invoke(this, value);
                }
            }
        }

        public bool AreParametersSet
        {
            get => _areParametersSet;
            set
            {
                _areParametersSet = value;
                OnPropertyChanged(nameof(AreParametersSet));
            }
        }
        /// <summary>
        /// Built once in the constructor from the three commands. Replacing a command property
        /// later does not update this list.
        /// </summary>
        public List<ICommandPlugin<object>> MenuToolbarCommands { get; set; }
        public ICommand OpenParametersDialogCommand { get; set; }
        public ICommand ExportToExcelCommand { get; set; }
        public ICommand RefreshCommand { get; set; }


        /// <summary>
        /// Marks the parameters as set. The buffer flag is shown as tak or nie; the other two texts
        /// are shown as given.
        /// </summary>
        public void SetParametersToTopMenu(string selectedStatements, bool withBuffer, string calculationPeriod)
        {
            SelectedStatementsText = selectedStatements;
            WithBufferText = withBuffer ? "tak" : "nie";
            CalculationPeriodText = calculationPeriod;
            AreParametersSet = true;
        }

        private void InitializeCommands()
        {
            OpenParametersDialogCommand = new DelegateCommand(OpenParametersDialog);
            ExportToExcelCommand = new DelegateCommand(ExportToExcel);
            RefreshCommand = new DelegateCommand(RefreshData);
        }

        private void InitializeMenuToolbarCommands()
        {
            MenuToolbarCommands = new List<ICommandPlugin<object>>
            {
                CreateCommandPlugin(OpenParametersDialogCommand, "Parametry (Alt+E)", "Parametry", "ParametersIcon"),
                CreateCommandPlugin(RefreshCommand, "Odśwież (F5)", "Odśwież", "RefreshIcon2"),
                CreateCommandPlugin(ExportToExcelCommand, "Eksport do Excela", "Eksport do Excela", "ExcelIcon")
            };
        }

        private ICommandPlugin<object> CreateCommandPlugin(ICommand command, string tooltip, string header, string iconName)
        {
            // Both delegates passed to the wrapper return true unconditionally. The remaining
            // settings are only the tooltip, header and icon name.
            return new GesturedCommandWrapperPlugin<object>(command, () => true, () => true)
            {
                ToolbarTipContent = tooltip,
                HeaderInfo = header,
                ImageSourceName = iconName
            };
        }

        private void OpenParametersDialog()
        {
            OpenParametersRequested?.Invoke(this, EventArgs.Empty);
        }

        private void ExportToExcel()
        {
            // The export is not performed here or through an event of this class. It is published
            // to subscribers of PubSubEvent<FinancialStatementAction> on the injected aggregator.
            _eventAggregator.GetEvent<PubSubEvent<FinancialStatementAction>>()
                .Publish(FinancialStatementAction.ExportToExcel);
        }

        private void RefreshData()
        {
            // Refresh handlers run synchronously inside Invoke, so any exception they throw is
            // caught here. It is shown in a message box with the exception's message instead of
            // escaping the command.
            try
            {
                RefreshDataRequested?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Błąd podczas odświeżania: {ex.Message}");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
