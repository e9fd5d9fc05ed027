/*
 * Backs a dialog that checks the bank accounts of the selected rows of Source against the
 * taxpayers' registry. The grid selection lives in SelectedItems and is synced with each row's
 * IsSelected flag in both directions: InitializeSelection copies the flags into SelectedItems, and
 * UpdateVerificationDataSelection writes them back. UpdateSelectedItemsCount must be called after
 * the selection changes so the count and the Check and Apply buttons refresh. CheckExecute sends
 * only rows not yet verified today, writes the registry answers onto the matching rows and shows a
 * summary. Grid layout and window size are cached in two fields, read from the settings service
 * only when empty, and saved only when changed.
 */
using Prism.Commands;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.Subjects.Interfaces.Contractors;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Services;
using Sage.PL.Users.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using MessageResult = Sage.PL.Common.Interfaces.MessageResult;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class WhiteListAccountsVerificationViewModel : INotifyPropertyChanged
    {
        private readonly IContractorChecksUIService contractorChecksUIService;
        private readonly ILoginService loginService;
        private readonly ICommonLayoutSettingsService settingsService;
        private readonly IShowMessage showMessage;
        private CommonUserSetting layout;
        private CommonUserSetting layoutWindow;

        //==============

        private IList<WhiteListAccountsVerificationData> source;

        /// <summary>
        /// Set by the host after the view is built, so the grid rebinds on the notice.
        /// </summary>
        public IList<WhiteListAccountsVerificationData> Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                this.OnPropertyChanged(nameof(Source));
            }
        }
        public WhiteListAccountsVerificationData CurrentItem { get; set; }

        public ObservableCollection<WhiteListAccountsVerificationData> SelectedItems { get; set; }

        public string ApplyButtonContent { get; set; }
        public string CancelButtonContent { get; set; }

        public bool ApplyButtonVisible { get { return ApplyButtonContent.Length > 0; } }        
        public string SelectedItemsCount
        {
            // Returns null while SelectedItems is null, otherwise the count as text.
            get { return SelectedItems?.Count().ToString(); }
        }

        public MessageResult DialogResult { get; set; }
        public DelegateCommand ApplyCmd { get; set; }
        public ICommand CancelEditCmd { get; set; }
        public DelegateCommand CheckCmd { get; set; }
        public ICommand UpdateSelectedEntityCommand { get; set; }
        public DelegateCommand CloseView { get; set; }

        //===========

        #region konstruktory
        public WhiteListAccountsVerificationViewModel(IShowMessage showMessage, IContractorChecksUIService contractorChecksUIService, ICommonLayoutSettingsService settingsService, ILoginService loginService, ISynchronizationContextHelper synchronizationContextHelper)
        {
            synchronizationContextHelper.EnsureUISynchronizationContext();

            this.showMessage = showMessage;
            this.contractorChecksUIService = contractorChecksUIService;
            this.settingsService = settingsService;
            this.loginService = loginService;
           
            this.ApplyCmd = new DelegateCommand(ApplyExecute, CanApplyExecute);
            this.CancelEditCmd = new DelegateCommand(CancelExecute, CanCancelExecute);
            this.CheckCmd = new DelegateCommand(CheckExecute, CanCheckExecute);

            // Starts empty, so Check and Apply stay disabled until a selection is made and
            // UpdateSelectedItemsCount re-evaluates them.
            SelectedItems = new ObservableCollection<WhiteListAccountsVerificationData>();
        }

        
        #endregion

        #region Operacje dla kontrolek

        /// <summary>
        /// Both commands' CanExecute depends on SelectedItems being non-empty, so they must be
        /// re-evaluated whenever the selection changes; the count is re-raised for the same reason.
        /// </summary>
        public void UpdateSelectedItemsCount()
        {
            OnPropertyChanged(nameof(SelectedItemsCount));
            CheckCmd.RaiseCanExecuteChanged();
            ApplyCmd.RaiseCanExecuteChanged();
        }

        public void InitializeSelection()
        {
            // Replaces the collection instead of filling it, so the PropertyChanged notice is what
            // lets bindings pick up the new instance; Source must be set before this call.
            SelectedItems = new ObservableCollection<WhiteListAccountsVerificationData>(this.Source.Where(x => x.IsSelected));
            OnPropertyChanged(nameof(SelectedItems));
        }

        public void UpdateVerificationDataSelection()
        {            
            foreach (var item in this.Source)
            {
                // Contains uses the items' equality, so a row counts as selected only if it or an
                // equal item is in SelectedItems.
                item.IsSelected = SelectedItems.Contains(item);
            }
        }

        #endregion

        #region Zapisywanie ustawien widokow
        public void SaveDefaultLayoutSettings(string value, string viewName, string gridName)
        {
            if (loginService.CurrentUser == null)
                return;

            if (layout == null)
            {
                layout = new CommonUserSetting
                {
                    App = @"FKF",
                    Irremovable = false,
                    LastUsed = true,
                    SettingKey = $"FKapi_{viewName}_{gridName}",
                    SettingName = "DefaultView",
                    UserId = loginService.CurrentUser.Id,
                    Value = value
                };
            }
            else
            {
                if (layout.Value == value)
                    return;

                layout.Value = value;
            }

            settingsService.SaveLayoutSetting(layout);
        }

        public string RestoreLastUsedLayoutSettings(string viewName, string gridName)
        {
            if (layout == null || layout.Value == "")
                layout = settingsService.ReadLayoutSetting("FKF", $"FKapi_{viewName}_{gridName}", true);

            return layout?.Value ?? "";
        }

        public void SaveDefaultWindowSizeSettings(string value, string viewName)
        {
            if (loginService.CurrentUser == null)
                return;

            if (layoutWindow == null)
            {
                layoutWindow = new CommonUserSetting
                {
                    App = @"FKF",
                    Irremovable = false,
                    LastUsed = true,
                    SettingKey = $"FKapi_{viewName}_WindowSize",
                    SettingName = "DefaultWindow",
                    UserId = loginService.CurrentUser.Id,
                    Value = value
                };
            }
            else
            {
                if (layoutWindow.Value == value)
                    return;

                layoutWindow.Value = value;
            }

            settingsService.SaveLayoutSetting(layoutWindow);
        }

        public string RestoreDefaultWindowSizeSettings(string viewName)
        {
            if (layoutWindow == null || layoutWindow.Value == "")
                layoutWindow = settingsService.ReadLayoutSetting("FKF", $"FKapi_{viewName}_WindowSize", true);

            return layoutWindow?.Value ?? "";
        }

        #endregion

        #region Property change events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        bool isWaitIndicatorVisible;
        public bool IsWaitIndicatorVisible
        {
            get { return isWaitIndicatorVisible; }
            set
            {
                // Skips the notice when the value is unchanged, so the repeated false assignments
                // in CheckExecute raise at most one event.
                if (isWaitIndicatorVisible == value) { return; }
                isWaitIndicatorVisible = value;
                OnPropertyChanged(nameof(IsWaitIndicatorVisible));
            }
        }

        private string waitIndicatorText;
        public string WaitIndicatorText
        {
            get { return waitIndicatorText; }
            set
            {
                waitIndicatorText = value;
                OnPropertyChanged(nameof(WaitIndicatorText));
            }
        }

        #endregion

        #region Apply/Cancel/Check

        private bool CanApplyExecute()
        {
            // Apply needs at least one selected row; it does not require a check to have run.
            return SelectedItems != null && SelectedItems.Any();
        }

        private void ApplyExecute()
        {
            DialogResult = MessageResult.Ok;
            CloseView?.Execute();
        }

        public void Dispose()
        {
            // Nothing
        }

        private bool CanCancelExecute()
        {
            return true;
        }

        private void CancelExecute()
        {
            DialogResult = MessageResult.Cancel;
            CloseView?.Execute();
        }

        private bool CanCheckExecute()
        {
            return SelectedItems != null && SelectedItems.Any();
        }

        private void CheckExecute()
        {
            try
            {
                WaitIndicatorText = "Sprawdzanie rachunków...";
                IsWaitIndicatorVisible = true;
                // Syncs IsSelected from the grid selection first, because every filter below reads
                // IsSelected rather than SelectedItems.
                UpdateVerificationDataSelection();
                // Taken once before the registry call, so all rows updated in this run share one
                // timestamp. Because it is at or after today's midnight, the next run skips those
                // rows and counts them as current.
                var startDatetime = DateTime.Now;

                // Sends only selected rows that have an account number and no verification today:
                // a row verified yesterday or never is included, and one verified earlier today is
                // not.
                var itemsToCheck = this.Source.Where(x => x.IsSelected && !string.IsNullOrEmpty(x.AccountNumber) && (!x.VerificationDate.HasValue || x.VerificationDate < DateTime.Today)).ToList();
                var contractorIdAccountPairs = itemsToCheck.ConvertAll(WhiteListAccountsVerificationDataToKeyValuePair);

                var errorsBuilder = new StringBuilder();
                int errorsCount = 0;
                // Up to 20 error lines are listed. The 21st error adds a single "więcej..." line,
                // and further errors are only counted; e.g. 25 errors give 20 lines plus that
                // marker.
                int maxErrorsCountToDisplay = 20;

                IList<ContractorSynchronizationResult<bool>> result = null;

                // When nothing needs checking, the service is not called, result stays null and
                // processedCount below becomes 0.
                if (contractorIdAccountPairs.Count > 0)
                {
                    // jezeli bylo cos do sprawdzania, to obowiazkowo pobranie danych z serwera
                    result = contractorChecksUIService.CheckContractorsBankAccountsInTaxPayersRegistry(contractorIdAccountPairs);
                    // A null result ends the method without a report; the finally block still
                    // hides the wait indicator.
                    if (result == null) { return; }

                    // przypisanie do WhiteListAccountsVerificationData
                    foreach (var item in result)
                    {
                        // A result can match several rows with the same contractor and account,
                        // and each of them is updated.
                        var foundValues = this.Source.Where(x => x.ContractorId == item.ContractorId && x.AccountNumber == item.BankAccountNumber);

                        if (item.IsError)
                        {
                            // The first matching row gives the number shown in the error line;
                            // when no row matches, the line starts with an empty number.
                            WhiteListAccountsVerificationData wlavd = foundValues.FirstOrDefault();
                            if (errorsCount < maxErrorsCountToDisplay)
                            {
                                errorsBuilder.AppendLine($"{wlavd?.Number}: {item.ErrorCode} - {item.ErrorMessage}");
                            }
                            else if (errorsCount == maxErrorsCountToDisplay)
                            {
                                errorsBuilder.AppendLine("więcej...");
                            }
                            errorsCount++;

                            foreach (var wlavdToUpdate in foundValues)
                            {
                                // In this branch IsError is true, so the whitelist state becomes
                                // null and the date is cleared, which makes the row eligible again
                                // on the next check.
                                wlavdToUpdate.IsOnWhitelist = item.IsError ? null : (bool?)item.ResultData;
                                wlavdToUpdate.VerificationDate = null;
                            }
                        }
                        else
                        {
                            foreach (var wlavdToUpdate in foundValues)
                            {
                                wlavdToUpdate.IsOnWhitelist = item.IsError ? null : (bool?)item.ResultData;
                                // Successful rows take the registry answer and the run's start
                                // time.
                                wlavdToUpdate.VerificationDate = startDatetime;
                            }
                        }
                    }
                }

                // Counts distinct contractors with at least one successful result, not rows.
                var processedCount = result?.Where(r => !r.IsError).GroupBy(r => r.ContractorId).Count() ?? 0;

                // ci bez rachunkow
               int withoutAccountCount = this.Source.Count(x => x.IsSelected && string.IsNullOrEmpty(x.AccountNumber));

                // Counts distinct contractors whose selected rows already carry today's date and
                // whose id was not sent in this run. Rows updated just now are excluded because
                // their contractor id is among the sent pairs.
                var itemsNotTouched = this.Source.Where(x => x.IsSelected && x.VerificationDate >= DateTime.Today && !contractorIdAccountPairs.Any(y => y.Key == x.ContractorId)).GroupBy(x => x.ContractorId).Count();

                var report = new StringBuilder();
                report.AppendLine(string.Format("Sprawdzono: aktualne dane: {0} kontrahentów, zaktualizowano dane: {1} kontrahentów, rozrachunki bez wskazanego rachunku bankowego: {2}.", itemsNotTouched, processedCount.ToString(), withoutAccountCount));

                // The indicator is hidden before the message is shown; the finally block repeats
                // this for the early-return and exception paths.
                IsWaitIndicatorVisible = false;

                if (errorsCount > 0)
                {
                    report.AppendLine("Wystąpiły błędy:");
                    showMessage.ShowWarning(report.ToString() + errorsBuilder.ToString());
                }
                else
                    showMessage.ShowMessage(report.ToString());

                // Re-raised because rows were changed in place, so bindings to Source are notified
                // after the update.
                this.OnPropertyChanged(nameof(Source));
            }
            finally
            {
                IsWaitIndicatorVisible = false;
            }
        }

        /// <summary>
        /// Pairs a row's contractor id with its account number in the shape the registry check
        /// takes; the same contractor can appear in several pairs.
        /// </summary>
        public KeyValuePair<int, string> WhiteListAccountsVerificationDataToKeyValuePair(WhiteListAccountsVerificationData inVal)
        {
            return new KeyValuePair<int, string>(inVal.ContractorId, inVal.AccountNumber);
        }

        #endregion

    }
}
