/*
 * Shows the account masks and the "show only assigned positions" setting of an
 * AccountsMarkersParameters object as side bar texts, and opens the parameters dialog with that
 * object. Parameters arrive through ParametersChangedEvent, and each assignment rebuilds both
 * texts. When the boolean setting differs from the last value seen, a limited page-view telemetry
 * event is sent.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Prism.Commands;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class AccountsMarkersCardIndexTopPluginViewModel : ViewModelBase, ICardIndexPlugin<AccountsMarkersTreeRow>
    {
        private readonly IAccountsMarkersViewUIService _accountsMarkersViewUIService;
        private readonly ITelemetryLimitedService _telemetryService;
        private string _actualAccountText;
        private string _showOnlyAssignedPositions;
        private AccountsMarkersParameters _accountsMarkersParameters;
        /// <summary>
        /// Holds the last ShowOnlyAssignedPositions value seen. It starts false, so the first
        /// parameters that arrive with the setting on already send telemetry.
        /// </summary>
        private bool _showOnlyAssignedPositionsOrginalValue;

        public AccountsMarkersCardIndexTopPluginViewModel(
            IAccountsMarkersViewUIService accountsMarkersViewUIService,
            ITelemetryLimitedService telemetryService)
        {
            _accountsMarkersViewUIService = accountsMarkersViewUIService;
            _telemetryService = telemetryService;
            OpenParametersDialogCommand = new DelegateCommand(OpenParametersDialog);
        }

        public ICommand OpenParametersDialogCommand { get; set; }

        public string ActualAccountText
        {
            get => _actualAccountText;
            set
            {
                _actualAccountText = value;
                OnPropertyChanged(nameof(ActualAccountText));
            }
        }

        public string ShowOnlyAssignedPositions
        {
            get => _showOnlyAssignedPositions;
            set
            {
                _showOnlyAssignedPositions = value;
                OnPropertyChanged(nameof(ShowOnlyAssignedPositions));
            }
        }

        public AccountsMarkersParameters AccountsMarkersParameters
        {
            get => _accountsMarkersParameters;
            // The setter needs a non-null value, since SetLoadParametersText reads its members;
            // the event handler passes only non-null values.
            set
            {
                _accountsMarkersParameters = value;
                OnPropertyChanged(nameof(AccountsMarkersParameters));
                SetLoadParametersText(AccountsMarkersParameters);
            }
        }

        private void OpenParametersDialog()
        {
            // The dialog receives the current parameters object, which is still null before any
            // ParametersChangedEvent arrives.
            _accountsMarkersViewUIService.ShowAccountsMarkersParameters(AccountsMarkersParameters);
        }

        /// <summary>
        /// A null or empty mask leaves ActualAccountText at its previous value. A mask longer than
        /// 40 characters is cut to its first 40 plus "[...]".
        /// </summary>
        private void SetLoadParametersText(AccountsMarkersParameters accountsMarkersParameters)
        {
            var accountsMasks = accountsMarkersParameters.Account.GetValue();
            if (accountsMasks != null && !string.IsNullOrEmpty(accountsMasks))
            {
                string partAccount = accountsMasks.Length > 40 ? accountsMasks.Substring(0, 40) + "[...]" : accountsMasks;
                ActualAccountText = string.IsNullOrEmpty(partAccount) ? "-----" : partAccount;
            }

            var showOnlyAssignedPositionsValue = accountsMarkersParameters.ShowOnlyAssignedPositions.GetValue();
            ShowOnlyAssignedPositions = showOnlyAssignedPositionsValue ? "Tak" : "Nie";

            // Telemetry is sent only when the setting changes, not on every parameters update. The
            // remembered value then moves to the new one.
            if (_showOnlyAssignedPositionsOrginalValue != showOnlyAssignedPositionsValue)
            {
                TelemetryTrackPageView();
                _showOnlyAssignedPositionsOrginalValue = showOnlyAssignedPositionsValue;
            }
        }

        protected override void SubscribeSignals()
        {
            base.SubscribeSignals();
            SignalManager.Subscribe<ParametersChangedEvent<AccountsMarkersParameters>>(
                OnAccountsMarkersParametersChanged, EventPubSubScope.OnlyThisInstance);
        }

        /// <summary>
        /// Null parameters in the event are ignored, so the previous texts stay.
        /// </summary>
        private void OnAccountsMarkersParametersChanged(ParametersChangedEvent<AccountsMarkersParameters> changed)
        {
            var parameters = changed.Parameters;
            if (parameters != null) AccountsMarkersParameters = parameters;
        }

        /// <summary>
        /// Exceptions from the telemetry service are caught and written to Trace, so a telemetry
        /// failure does not stop the texts from updating.
        /// </summary>
        private void TelemetryTrackPageView()
        {
            try
            {
                var telemetryData = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "ChangedProperty", "Pokaż tylko konta z przypisaną pozycją układu" }
                };
                _telemetryService.TrackLimitedQuantityPageView("Okno parametry JPK_KR_PD", 10, telemetryData);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Trace >> " + ex.Message + " " + ex.InnerException?.Message + " " + ex.StackTrace);
            }
        }

        #region ICardIndexPlugin

        public Guid Guid { get; } = Guid.NewGuid();
        public decimal SortIndex => decimal.Zero;
        public string ActiveFilter { get; set; }
        public string DragDropTag { get; set; }

        public PluginPlacement Placement => PluginPlacement.Left;

        public ICardIndexGrid SelectionViewModel { get; set; }

        public bool SetDefaultValue() => false;
        public void SideBarSelected(ICardIndexPlugin other)
        {
        }

        public void CardIndexFilterChanged()
        {
        }

        /// <summary>
        /// This explicit implementation lets callers holding the plugin as ICardIndexPlugin get or
        /// set the base class SignalManager that SubscribeSignals uses.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager { get => SignalManager; set => SignalManager = value; }

        #endregion
    }
}
