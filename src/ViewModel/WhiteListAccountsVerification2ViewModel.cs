/*
 * Backs a dialog that checks contractors' bank accounts on settlement rows by calling
 * CheckContractorsBankAccountsInTaxPayersRegistry, and that lets the user confirm or cancel the
 * selection. Setting Source flags every contractor whose rows have a missing account or more than
 * one distinct account number. SelectedAccount and ChangeAccountNumberInContractorSettlements push
 * one account onto the rows in contractorSettlements, then re-flag that contractor. CheckCmd syncs
 * the grid selection into IsSelected, verifies rows not yet checked today, writes IsOnWhitelist
 * and VerificationDate back and shows a summary. ApplyCmd validates the selection, sets
 * DialogResult and raises WhiteListAccountsVerificationDone; the grid layout and window size are
 * cached per user and saved through ICommonLayoutSettingsService.
 */
using DevExpress.Mvvm.POCO;
using Prism.Commands;
using Prism.Events;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Services;
using Sage.PL.Users.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class WhiteListAccountsVerification2ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Source; assigning through the property recomputes the IsErrorInData
        /// flags.
        /// </summary>
        private IList<WhiteListAccountsVerificationData2> source;

        private ContractorAccount selectedAccount;

        /// <summary>
        /// Supplies the apply button caption, from which the visibility of both buttons and the
        /// cancel caption are derived.
        /// </summary>
        private WhiteListAccountsVerificationParameter whiteListAccountsVerificationParametr;
        private readonly IContractorChecksUIService contractorChecksUIService;
        private readonly ILoginService loginService;
        private readonly ICommonLayoutSettingsService settingsService;
        private readonly IShowMessage showMessage;

        /// <summary>
        /// Cached grid layout setting, null until the first save or restore; later saves update
        /// this same object instead of creating another record.
        /// </summary>
        private CommonUserSetting layout;
        /// <summary>
        /// Cached window size setting, handled the same way as the layout setting.
        /// </summary>
        private CommonUserSetting layoutWindow;



        /// <summary>
        /// After ChangeAccountNumberInContractorSettlements runs, this holds exactly one account:
        /// the one just applied to the rows.
        /// </summary>
        public ObservableCollection<ContractorAccount> Accounts { get; set; }

        public IList<WhiteListAccountsVerificationData2> Source
        {
            get
            {
                return source;
            }
            set
            {
                // Notifies once for the new list, then, when it has rows, recomputes the error
                // flags for every contractor and notifies again so bindings pick up the changed
                // flags.
                source = value;
                this.OnPropertyChanged(nameof(Source));
                if (source.Count > 0)
                {
                    IsErrorInContractorBankAccount();

                    OnPropertyChanged(nameof(Source));
                }
            }
        }
        public WhiteListAccountsVerificationData2 CurrentItem { get; set; }


        public ContractorAccount SelectedAccount
        {
            get { return selectedAccount; }
            // Storing the account immediately copies its number, id, whitelist flag and
            // verification date onto every row in contractorSettlements.
            set
            {
                selectedAccount = value;
                ChangeAccountNumberInContractorSettlements();
            }
        }

        /// <summary>
        /// Works in two modes. With an empty accountNumber it copies the fields from
        /// selectedAccount; otherwise it uses the explicit arguments. It does nothing when both are
        /// absent. After updating the rows it re-flags one contractor and replaces Accounts with a
        /// single entry. Example: accountNumber "" and selectedAccount X give every row X's number
        /// and leave Accounts = [X].
        /// </summary>
        public void ChangeAccountNumberInContractorSettlements(string accountNumber = "", int accountId = 0, bool? isOnWhitelist = null, DateTime? verificationDate = null)
        {
            if (selectedAccount != null || accountNumber != "")
            {
                int? contractorId = null;
                foreach (var item in contractorSettlements)
                {
                    if (accountNumber == "")
                    {
                        item.IsOnWhitelist = selectedAccount.IsOnWhitelist;
                        item.VerificationDate = selectedAccount.VerificationDate;
                        item.AccountNumber = selectedAccount.AccountNumber;
                        item.AccountId = selectedAccount.AccountId;
                    }
                    else
                    {
                        item.IsOnWhitelist = isOnWhitelist;
                        item.VerificationDate = verificationDate;
                        item.AccountNumber = accountNumber;
                        item.AccountId = accountId;
                    }

                    // Only the first row's ContractorId is kept, so the re-check below covers that
                    // one contractor.
                    if (contractorId == null)
                        contractorId = item.ContractorId;
                    OnPropertyChanged("AccountNumber");
                }



                // When contractorSettlements is empty, contractorId stays null and every
                // contractor in Source is re-checked instead.
                IsErrorInContractorBankAccount(contractorId);
                if (Accounts == null)
                    Accounts = new ObservableCollection<ContractorAccount>();

                Accounts.Clear();
                if (accountNumber == "")
                {
                    Accounts.Add(selectedAccount);
                }
                else
                {
                    // Builds the account from the explicit arguments and takes the ContractorId
                    // from the first settlement row.
                    Accounts.Add(new ContractorAccount()
                    {
                        ContractorId = contractorSettlements.FirstOrDefault().ContractorId,
                        AccountNumber = accountNumber,
                        AccountId = accountId
                    });
                }
            }
        }

        /// <summary>
        /// Rows whose account fields are overwritten by SelectedAccount and
        /// ChangeAccountNumberInContractorSettlements.
        /// </summary>
        public List<WhiteListAccountsVerificationData2> contractorSettlements { get; set; }

        /// <summary>
        /// Accounts raises no notification of its own, so the view calls this to refresh the lookup
        /// after the collection is replaced or refilled.
        /// </summary>
        public void RefreshLookUpEdit() { OnPropertyChanged("Accounts"); }



        /// <summary>
        /// Grid selection. Its contents drive whether ApplyCmd and CheckCmd can execute, and
        /// Validate checks only these rows.
        /// </summary>
        public ObservableCollection<WhiteListAccountsVerificationData2> SelectedItems { get; set; }


        public WhiteListAccountsVerificationParameter WhiteListAccountsVerificationParametr
        {
            get { return whiteListAccountsVerificationParametr; }
            // The three button properties read this parameter, so each of them is notified when it
            // changes.
            set
            {
                whiteListAccountsVerificationParametr = value;
                OnPropertyChanged("ApplyButtonContent");
                OnPropertyChanged("ApplyButtonVisible");
                OnPropertyChanged("CancelButtonContent");
            }
        }

        public string ApplyButtonContent
        {
            get { return WhiteListAccountsVerificationParametr.ApplyButtonContent; }
        }

        public string CancelButtonContent
        {
            get
            {
                // Chooses one of two fixed captions depending on whether an apply caption exists,
                // so with no apply button the remaining button acts as a close button.
                return ApplyButtonContent.Length <= 0 ? "Zamknij" : "Anuluj";
            }
        }

        public bool ApplyButtonVisible
        {
            // The apply button is shown only when its caption is non-empty.
            get { return ApplyButtonContent.Length > 0; }
        }

        /// <summary>
        /// Yields null while SelectedItems is null.
        /// </summary>
        public string SelectedItemsCount => SelectedItems?.Count().ToString();

        /// <summary>
        /// Set to OK by a validated apply and to Cancel by cancel; listeners of
        /// WhiteListAccountsVerificationDone read it to tell the two outcomes apart.
        /// </summary>
        public MessageResult DialogResult { get; set; }


        #region Commands
        public DelegateCommand ApplyCmd { get; set; }
        public ICommand CancelEditCmd { get; set; }
        public DelegateCommand CheckCmd { get; set; }

        public ICommand UpdateSelectedEntityCommand { get; set; }
        #endregion Commands

        /// <summary>
        /// Raised with null arguments by both apply and cancel.
        /// </summary>
        public event EventHandler WhiteListAccountsVerificationDone;
        public DelegateCommand RestoreDefaultLayoutSettingsCmd { get; set; }

        public WhiteListAccountsVerification2ViewModel(
            IShowMessage showMessage,
            IContractorChecksUIService contractorChecksUIService,
            ICommonLayoutSettingsService settingsService,
            ILoginService loginService,
            IFkNavigator ifknavigator)
        {
            this.showMessage = showMessage;
            this.contractorChecksUIService = contractorChecksUIService;
            this.settingsService = settingsService;
            this.loginService = loginService;

            this.Accounts = new ObservableCollection<ContractorAccount>();

            // Check and Apply need a non-empty selection, so with the empty SelectedItems created
            // below both start disabled.
            ApplyCmd = new DelegateCommand(ApplyExecute, CanApplyExecute);
            CancelEditCmd = new DelegateCommand(CancelExecute, CanCancelExecute);
            CheckCmd = new DelegateCommand(CheckExecute, CanCheckExecute);
            SelectedItems = new ObservableCollection<WhiteListAccountsVerificationData2>();
        }

        /// <summary>
        /// Call after the grid selection changes. DelegateCommand does not requery by itself, so
        /// without RaiseCanExecuteChanged the buttons would keep their old enabled state.
        /// </summary>
        public void UpdateSelectedItemsCount()
        {
            OnPropertyChanged("SelectedItemsCount");
            OnPropertyChanged("SelectedItems");

            CheckCmd.RaiseCanExecuteChanged();
            ApplyCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Rebuilds the selection from the rows already marked IsSelected and needs Source to be
        /// set. A new collection instance is created, so the change is announced explicitly.
        /// </summary>
        public void InitializeSelection()
        {
            SelectedItems = new ObservableCollection<WhiteListAccountsVerificationData2>(Source.Where(x => x.IsSelected));
            OnPropertyChanged("SelectedItems");
        }

        /// <summary>
        /// Reverse of InitializeSelection: writes SelectedItems membership back into IsSelected,
        /// which CheckExecute filters on. Rows not in the selection are cleared.
        /// </summary>
        public void UpdateVerificationDataSelection()
        {
            foreach (WhiteListAccountsVerificationData2 item in Source)
            {
                item.IsSelected = SelectedItems.Contains(item);
            }
        }

        /// <summary>
        /// Does nothing without a logged-in user. The first call creates a setting with the key
        /// FKapi_{viewName}_{gridName}, for example FKapi_V_G for viewName "V" and gridName "G".
        /// Later calls save only when the value differs from the cached one.
        /// </summary>
        public void SaveDefaultLayoutSettings(string value, string viewName, string gridName)
        {
            if (loginService.CurrentUser == null)
                return;

            if (layout == null)
            {
                layout = new CommonUserSetting()
                {
                    App = "FKF",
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

        /// <summary>
        /// Reads the store only when nothing is cached or the cached value is empty. It returns ""
        /// when no setting is found. Whatever is read is cached, so a later save updates that
        /// record.
        /// </summary>
        public string RestoreLastUsedLayoutSettings(string viewName, string gridName)
        {
            if (layout == null || layout.Value == "")
            {
                layout = settingsService.ReadLayoutSetting("FKF", $"FKapi_{viewName}_{gridName}", true);
            }

            return layout?.Value ?? "";
        }

        public void RemoveLayoutSetting()
        {
            // Removes the setting only when a non-empty value is cached.
            if (layout != null && layout.Value != "")
            {
                settingsService.RemoveLayoutSetting(layout);
            }

        }

        /// <summary>
        /// Same pattern as the layout save, using the key suffix _WindowSize and its own cached
        /// setting.
        /// </summary>
        public void SaveDefaultWindowSizeSettings(string value, string viewName)
        {
            if (loginService.CurrentUser == null)
                return;

            if (layoutWindow == null)
            {
                layoutWindow = new CommonUserSetting()
                {
                    App = "FKF",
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

        /// <summary>
        /// Mirrors RestoreLastUsedLayoutSettings for the window size setting.
        /// </summary>
        public string RestoreDefaultWindowSizeSettings(string viewName)
        {
            if (layoutWindow == null || layoutWindow.Value == "")
            {
                layoutWindow = settingsService.ReadLayoutSetting("FKF", $"FKapi_{viewName}_WindowSize", true);
            }

            return layoutWindow?.Value ?? "";
        }


        #region OnPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed. Copying
        /// the handler into a local keeps an unsubscribe between the null check and the call from
        /// causing a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(
        [System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion OnPropertyChanged

        #region WaitIndicator
        private bool isWaitIndicatorVisible;
        public bool IsWaitIndicatorVisible
        {
            get => isWaitIndicatorVisible;
            set
            {
                // Raises the notification only on a real change.
                if (isWaitIndicatorVisible != value)
                {
                    isWaitIndicatorVisible = value;
                    OnPropertyChanged(nameof(IsWaitIndicatorVisible));
                }
            }
        }

        private string waitIndicatorText;
        public string WaitIndicatorText
        {
            get => waitIndicatorText;
            set
            {
                waitIndicatorText = value;
                OnPropertyChanged(nameof(WaitIndicatorText));
            }
        }
        #endregion

        /// <summary>
        /// Apply needs at least one selected row.
        /// </summary>
        private bool CanApplyExecute()
        {
            if (SelectedItems == null)
                return false;

            return SelectedItems.Any();
        }

        private void ApplyExecute()
        {
            // Validate shows its own error message, so a failed check just stops here with no
            // event raised.
            if (!Validate())
                return;

            DialogResult = MessageResult.OK;
            WhiteListAccountsVerificationDone?.Invoke(this, null);
        }

        public void Dispose()
        {
        }
        private bool CanCancelExecute()
        {
            return true;
        }

        /// <summary>
        /// Cancel skips validation and always closes with Cancel.
        /// </summary>
        private void CancelExecute()
        {
            DialogResult = MessageResult.Cancel;
            WhiteListAccountsVerificationDone?.Invoke(this, null);
        }

        private bool CanCheckExecute()
        {
            if (SelectedItems == null)
                return false;

            return SelectedItems.Any();
        }

        /// <summary>
        /// Syncs the selection, then picks rows that are selected, have an account number, and were
        /// never verified or were verified before today. Example: a selected row verified yesterday
        /// is sent, while one verified today is skipped and counted as up to date.
        /// </summary>
        private void CheckExecute()
        {
            try
            {
                WaitIndicatorText = "Sprawdzanie rachunków...";
                IsWaitIndicatorVisible = true;

                UpdateVerificationDataSelection();
                // One timestamp is shared by every row updated in this run.
                DateTime currentVerificationDate = DateTime.Now;

                // Przygotowanie listy danych do wysłania
                List<WhiteListAccountsVerificationData2> sourceToVerify = Source
                    .Where(x => x.IsSelected
                    && !string.IsNullOrEmpty(x.AccountNumber)
                    && (x.VerificationDate == null || x.VerificationDate < System.DateTime.Today))
                    .ToList();

                // Each row yields its own (ContractorId, AccountNumber) pair; rows sharing a pair
                // are not merged here.
                List<KeyValuePair<int, string>> contractorIdAccountPairs = sourceToVerify
                    .ConvertAll(WhiteListAccountsVerificationDataToKeyValuePair);

                // Sprawdzanie rachunków kontrahenta na białej liście VAT
                int errorsCount = 0;
                // Lists at most 20 errors. The 21st adds a single marker line and later ones are
                // only counted. Example: 25 errors give 20 lines plus one marker, and errorsCount
                // ends at 25.
                const int errorMessagesMaxCount = 20;
                StringBuilder message = new StringBuilder();
                IList<ContractorSynchronizationResult<bool>> results = null;
                if (contractorIdAccountPairs.Count > 0)
                {
                    results = this.contractorChecksUIService.CheckContractorsBankAccountsInTaxPayersRegistry(contractorIdAccountPairs);
                    // A null result leaves without any message; the finally block still hides the
                    // wait indicator.
                    if (results == null)
                        return;

                    foreach (var result in results)
                    {
                        // Matches every Source row by contractor and exact account string, so a
                        // result also updates unselected rows that share the pair.
                        var toUpdate = Source.Where(x => x.ContractorId == result.ContractorId && x.AccountNumber == result.BankAccountNumber);

                        if (result.IsError)
                        {
                            // The first matching row supplies the document number for the error
                            // line; ?. copes with no match.
                            var first = toUpdate.FirstOrDefault();

                            if (errorsCount < errorMessagesMaxCount)
                            {
                                message.AppendLine($"{first?.Number}: {result.ErrorCode} - {result.ErrorMessage}");
                            }
                            else if (errorsCount == errorMessagesMaxCount)
                            {
                                message.AppendLine("więcej...");
                            }
                            ++errorsCount;



                            foreach (var item in toUpdate)
                            {
                                // In this branch IsError is true, so the whitelist flag and the
                                // date are both cleared, and the row is sent again on the next
                                // check.
                                item.IsOnWhitelist = result.IsError ? null : (bool?)result.ResultData;
                                item.VerificationDate = null;
                            }
                        }
                        else
                        {
                            foreach (var item in toUpdate)
                            {
                                // ResultData becomes the whitelist flag, and stamping the date
                                // makes a same-day re-run skip the row.
                                item.IsOnWhitelist = result.IsError ? null : (bool?)result.ResultData;
                                item.VerificationDate = currentVerificationDate;
                            }

                        }
                    }
                }

                // Ile nie ma wskazanych numerów rachunków bankowych
                int undefinedBankAccounts = Source.Where(x => x.IsSelected && string.IsNullOrEmpty(x.AccountNumber)).Count();

                // Ile kontrahentów rozpoznano sprawdzając
                int resultedContractorsChecked = results != null
                    ? results.Where(r => !r.IsError).GroupBy(r => r.ContractorId).Count()
                    : 0;

                // Ile kontrahentów było aktualnych (nie sprawdzano)
                int contractorsUpToDate = Source.Where(x => x.IsSelected && x.VerificationDate != null
                    && x.VerificationDate >= DateTime.Today
                    && !contractorIdAccountPairs.Any(y => y.Key == x.ContractorId)).GroupBy(x => x.ContractorId).Count();

                // The summary counts, in order: selected contractors verified today that were not
                // part of this request, distinct contractors with at least one successful result,
                // and selected rows without an account. Contractors just checked are excluded from
                // the first count because their pairs were sent.
                StringBuilder resultMessage = new StringBuilder();
                resultMessage.AppendLine($"Sprawdzono: aktualne dane: {contractorsUpToDate} kontrahentów, " +
                    $"zaktualizowano dane: {resultedContractorsChecked.ToString()} kontrahentów, " +
                    $"rozrachunki bez wskazanego rachunku bankowego: {undefinedBankAccounts}.");

                // Hides the indicator before the modal message box; the finally block repeats this
                // for early returns and exceptions.
                IsWaitIndicatorVisible = false;
                if (errorsCount > 0)
                {
                    resultMessage.AppendLine("Wystąpiły błędy:");
                    showMessage.ShowWarning(resultMessage.ToString() + message.ToString(), null);
                }
                else
                {
                    showMessage.ShowMessage(resultMessage.ToString(), null);
                }

                // Refreshes bindings to the updated rows. Source is not reassigned, so
                // IsErrorInData is not recomputed here.
                OnPropertyChanged("Source");
            }
            finally
            {
                IsWaitIndicatorVisible = false;
            }
        }

        /// <summary>
        /// Applies two rules. No selected row may be flagged IsErrorInData or lack an account
        /// number, and each contractor's AmountOfVatTax summed over the selected rows must be
        /// non-zero. Example: two rows of one contractor with 100 and -100 sum to 0 and are
        /// rejected. Only the first offender is named.
        /// </summary>
        private bool Validate()
        {
            WhiteListAccountsVerificationData2 target = SelectedItems.FirstOrDefault(x => x.IsErrorInData || string.IsNullOrEmpty(x.AccountNumber));
            if (target != null)
            {
                showMessage.ShowError("Znaleziono kontrahenta z niejednoznacznie określonym rachunkiem bankowym. " + Environment.NewLine + "Np.: " + target.Number + " " + target.ContractorName, null);
                return false;
            }


            WhiteListAccountsVerificationData2 aggregatedTarget = SelectedItems.GroupBy(x => x.ContractorId).Select(
                y => new WhiteListAccountsVerificationData2
                {
                    ContractorId = y.First().ContractorId,
                    Number = y.First().Number,
                    ContractorName = y.First().ContractorName,
                    AmountOfVatTax = y.Sum(v => v.AmountOfVatTax)
                }).FirstOrDefault(z => z.AmountOfVatTax == 0);


            if (aggregatedTarget != null)
            {
                showMessage.ShowError("Znaleziono kontrahenta z zerową kwotą VAT przelewu. " + Environment.NewLine + "Np.: " + aggregatedTarget.Number + " " + aggregatedTarget.ContractorName, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used with ConvertAll to build the pairs sent by CheckExecute.
        /// </summary>
        public KeyValuePair<int, string> WhiteListAccountsVerificationDataToKeyValuePair(WhiteListAccountsVerificationData2 inVal)
        {
            return new KeyValuePair<int, string>(inVal.ContractorId, inVal.AccountNumber);
        }

        /// <summary>
        /// Strips every non-digit so that differently formatted numbers compare equal, for example
        /// "12 3456-78" becomes "12345678"; null and empty input are returned unchanged.
        /// </summary>
        private string GetUndecoratedOnlyDigitAccountNo(string decoratedAccountNo)
        {
            if (String.IsNullOrEmpty(decoratedAccountNo))
                return decoratedAccountNo;

            // usuwanie znaków innych niż cyfry
            return System.Text.RegularExpressions.Regex.Replace(decoratedAccountNo, "[^0-9]", "");
        }

        /// <summary>
        /// Groups Source rows by contractor, optionally only for one contractor, and flags all of a
        /// contractor's rows when any of them lacks an account or their digit-only numbers differ.
        /// Example: "11 2222" and "112222" reduce to one key, so there is no error; adding "113333"
        /// makes two keys and flags the contractor.
        /// </summary>
        private void IsErrorInContractorBankAccount(int? contractorId = null)
        {
            Dictionary<int, List<WhiteListAccountsVerificationData2>> ContractorBankAccountList = new Dictionary<int, List<WhiteListAccountsVerificationData2>>();

            foreach (var item in Source.Where(x => contractorId == null || x.ContractorId == contractorId))
            {
                if (ContractorBankAccountList.Any(x => x.Key == item.ContractorId))
                {
                    ContractorBankAccountList.FirstOrDefault(x => x.Key == item.ContractorId).Value.Add(item);
                }
                else
                {
                    List<WhiteListAccountsVerificationData2> newList = new List<WhiteListAccountsVerificationData2>();
                    newList.Add(item);
                    ContractorBankAccountList.Add(item.ContractorId, newList);
                }
            }

            foreach (var item in ContractorBankAccountList)
            {
                bool isError = false;

                if (item.Value.Any(x => String.IsNullOrEmpty(x.AccountNumber)))
                {
                    isError = true;
                }

                if (item.Value.GroupBy(x => GetUndecoratedOnlyDigitAccountNo(x.AccountNumber)).Select(a => a.Key).Count() > 1)
                {
                    isError = true;
                }

                // ToList forces the Select so its side effect runs. When a contractorId filter was
                // given, only that contractor's rows change and the other flags keep their earlier
                // values.
                Source
                    .Where(o => o.ContractorId == item.Key)
                    .Select(c => { c.IsErrorInData = isError; return c; })
                    .ToList();
            }
        }
    }
}
