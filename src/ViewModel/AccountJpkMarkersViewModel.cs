/*
 * Lets a user pick JPK marker shortcuts for one or more accounts: one or two KR markers, or one PD
 * marker, depending on MarkerType. A host sets UnitType, AccountType, MarkerType, the initial
 * markers and SelectedAccounts, then calls LoadCollection. LoadCollection reads the marker lists
 * from the repository on a background thread, filters them by unit and account type, and publishes
 * them as collections that start with a blank row. SelectMarkerCommand is enabled by
 * CanSelectMarker. When run, it falls back to the initial markers, clears any marker the lists do
 * not offer, and raises MarkerSelected, or WarningChoosenMarker when only one of two KR markers is
 * set.
 */
using Prism.Commands;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    /// <summary>
    /// The chosen shortcuts are exposed through SelectedKRMarker1, SelectedKRMarker2 and
    /// SelectedPDMarker; the events report only the outcome and carry no marker values.
    /// </summary>
    public class AccountJpkMarkersViewModel : ViewModelBase
    {

        #region fields

        private readonly IDateProvider _dateProvider;

        private readonly IApplicationInfo _applicationInfo;

        private readonly IMetadataDTOGenericService _metadataDTOService;

        /// <summary>
        /// Only source of the marker lists, read inside GetAccountJpkMarkers once for each
        /// collection being filled.
        /// </summary>
        private readonly IAccountJpkMarkersRepository _markersRepository;

        private readonly ITelemetryLimitedService _telemetryService;

        #endregion

        # region properities

        private ObservableCollection<AccountJpkMarkerRow> _accountJpkMarkers1Collection;
        /// <summary>
        /// Markers offered for the first KR position, filled for both Position1 and Position2;
        /// LoadCollection replaces it as a whole, so the new list is announced through this
        /// setter's PropertyChanged.
        /// </summary>
        public ObservableCollection<AccountJpkMarkerRow> AccountJpkMarkers1Collection
        {
            get { return _accountJpkMarkers1Collection; }
            set
            {
                if (_accountJpkMarkers1Collection != value)
                {
                    _accountJpkMarkers1Collection = value;
                    OnPropertyChanged("AccountJpkMarkers1Collection");
                }
            }
        }

        private ObservableCollection<AccountJpkMarkerRow> _accountJpkMarkers2Collection;
        /// <summary>
        /// Markers for the second KR position, loaded only when MarkerType is Position2; otherwise
        /// it stays null, which makes SelectMarkerExecuted clear any non-null SelectedKRMarker2.
        /// </summary>
        public ObservableCollection<AccountJpkMarkerRow> AccountJpkMarkers2Collection
        {
            get { return _accountJpkMarkers2Collection; }
            set
            {
                if (_accountJpkMarkers2Collection != value)
                {
                    _accountJpkMarkers2Collection = value;
                    OnPropertyChanged("AccountJpkMarkers2Collection");
                }
            }
        }

        private ObservableCollection<AccountJpkMarkerRow> _accountJpkMarkersPDCollection;
        /// <summary>
        /// Markers for PD, read with isTaxMarkers set, so no account-type filter applies to them.
        /// </summary>
        public ObservableCollection<AccountJpkMarkerRow> AccountJpkMarkersPDCollection
        {
            get { return _accountJpkMarkersPDCollection; }
            set
            {
                if (_accountJpkMarkersPDCollection != value)
                {
                    _accountJpkMarkersPDCollection = value;
                    OnPropertyChanged("AccountJpkMarkersPDCollection");
                }
            }
        }

        string position1Description;
        /// <summary>
        /// Unlike the collection properties, this setter and the similar ones below raise
        /// PropertyChanged even when the value is unchanged.
        /// </summary>
        public string Position1Description
        {
            get { return position1Description; }
            set
            {
                if (position1Description != value)
                {
                    position1Description = value;
                }
                OnPropertyChanged("Position1Description");
            }
        }

        string position2Description;
        public string Position2Description
        {
            get { return position2Description; }
            set
            {
                if (position2Description != value)
                {
                    position2Description = value;
                }
                OnPropertyChanged("Position2Description");
            }
        }

        string providedAccountsText;
        public string ProvidedAccountsText
        {
            get { return providedAccountsText; }
            set
            {
                if (providedAccountsText != value)
                {
                    providedAccountsText = value;
                }
                OnPropertyChanged("ProvidedAccountsText");
            }
        }

        short providedAccountsSubtype;
        public short ProvidedAccountsSubtype
        {
            get { return providedAccountsSubtype; }
            set
            {
                if (providedAccountsSubtype != value)
                {
                    providedAccountsSubtype = value;
                }
                OnPropertyChanged("ProvidedAccountsSubtype");
            }
        }

        private string selectedKRMarker1;
        /// <summary>
        /// Assigned with no equality check and always notified; SelectMarkerCommand observes it, so
        /// each assignment re-queries CanSelectMarker. Null means nothing chosen yet, while the
        /// empty string is the blank row's shortcut, and the select logic treats the two
        /// differently.
        /// </summary>
        public string SelectedKRMarker1
        {
            get { return selectedKRMarker1; }
            set
            {
                selectedKRMarker1 = value;
                OnPropertyChanged("SelectedKRMarker1");
            }
        }

        private string selectedKRMarker2;

        public string SelectedKRMarker2
        {
            get { return selectedKRMarker2; }
            set
            {
                selectedKRMarker2 = value;
                OnPropertyChanged("SelectedKRMarker2");
            }
        }

        private string selectedPDMarker;

        public string SelectedPDMarker
        {
            get { return selectedPDMarker; }
            set
            {
                selectedPDMarker = value;
                OnPropertyChanged("SelectedPDMarker");
            }
        }

        private JpkMarkerType markerType;
        /// <summary>
        /// Decides which collections LoadCollection fills and which branch SelectMarkerExecuted and
        /// CanSelectMarker take, so it must be set before LoadCollection.
        /// </summary>
        public JpkMarkerType MarkerType
        {
            get { return markerType; }
            set
            {
                if (markerType != value)
                {
                    markerType = value;
                }
                OnPropertyChanged("MarkerType");
            }
        }

        private string _unitType;

        /// <summary>
        /// Name of a JPK_KR_PD_UnitType member, parsed in GetAccountJpkMarkers; null or empty
        /// yields only the blank row. It raises no notification, so it must be set before
        /// LoadCollection.
        /// </summary>
        public string UnitType
        {
            get { return _unitType; }
            set
            {
                if (_unitType != value)
                {
                    _unitType = value;
                }
            }
        }

        private string _accountType;

        /// <summary>
        /// Compared case-insensitively with BILANSOWE, WYNIKOWE and POZABILANSOWE to choose the KR
        /// filter; any other value leaves KR markers unfiltered unless the unit is KR_COMPACT.
        /// </summary>
        public string AccountType
        {
            get { return _accountType; }
            set
            {
                if (_accountType != value)
                {
                    _accountType = value;
                }
            }
        }

        private string initialAccountMarkerKR1;
        /// <summary>
        /// Used as the fallback when SelectedKRMarker1 is still null and as the reference value in
        /// CanSelectMarker; setting it raises no notification.
        /// </summary>
        public string InitialAccountMarkerKR1
        {
            get { return initialAccountMarkerKR1; }
            set
            {
                if (initialAccountMarkerKR1 != value)
                {
                    initialAccountMarkerKR1 = value;
                }
            }
        }

        private string initialAccountMarkerKR2;
        public string InitialAccountMarkerKR2
        {
            get { return initialAccountMarkerKR2; }
            set
            {
                if (initialAccountMarkerKR2 != value)
                {
                    initialAccountMarkerKR2 = value;
                }
            }
        }

        private string initialAccountMarkerPD;
        public string InitialAccountMarkerPD
        {
            get { return initialAccountMarkerPD; }
            set
            {
                if (initialAccountMarkerPD != value)
                {
                    initialAccountMarkerPD = value;
                }
            }
        }

        private bool isKRMarkersOverrideEnabled;
        /// <summary>
        /// When true, KR markers skip the account-type and KR_COMPACT rules and are limited to
        /// descriptions matching either prefix list. Lists that are already loaded keep their
        /// content until LoadCollection runs again.
        /// </summary>
        public bool IsKRMarkersOverrideEnabled
        {
            get { return isKRMarkersOverrideEnabled; }
            set
            {
                if (isKRMarkersOverrideEnabled != value)
                {
                    isKRMarkersOverrideEnabled = value;
                }
                OnPropertyChanged("IsKRMarkersOverrideEnabled");
            }
        }

        /// <summary>
        /// Prefixes matched case-insensitively against the start of a marker's Description; INNE is
        /// in both lists, so such markers are offered for both balance and result accounts.
        /// </summary>
        private readonly List<string> BalanceAccountsTypeStartWithTexts = new List<string>
        {
            "AKTYWA",
            "PASYWA",
            "BILANS",
            "INNE"
        };

        private readonly List<string> ResultAccountsTypeStartWithTexts = new List<string>
        {
            "WYNIKOWE",
            "RW",
            "RZIS",
            "INNE"
        };

        private string _gridLayoutPath;

        public string GridLayoutPath
        {
            get => _gridLayoutPath;
            set
            {
                if (_gridLayoutPath != value)
                {
                    _gridLayoutPath = value;
                    OnPropertyChanged(nameof(GridLayoutPath));
                }
            }
        }

        private List<AccountsMarkersTreeRow> _selectedAccounts;
        /// <summary>
        /// Accounts being edited; CanSelectMarker enables the command when any of them carries a
        /// marker that differs from the initial one. A null list counts as no difference.
        /// </summary>
        public List<AccountsMarkersTreeRow> SelectedAccounts
        {
            get { return _selectedAccounts; }
            set
            {
                if (_selectedAccounts != value)
                {
                    _selectedAccounts = value;
                }
            }
        }

        #endregion

        #region commands

        public ICommand CancelSelectionCommand { get; set; }

        public ICommand SelectMarkerCommand { get; set; }

        #endregion

        #region events
        public event EventHandler SelectionCancelled;

        public event EventHandler MarkerSelected;

        /// <summary>
        /// Raised on LoadCollection's worker thread with the exception message when parsing,
        /// reading or filtering markers fails.
        /// </summary>
        public event EventHandler<MessageEventArgs> ErrorOccurred;

        /// <summary>
        /// Carries the Position2 warning text when only one KR marker ends up set; MarkerSelected
        /// is not raised in that case.
        /// </summary>
        public event EventHandler<MessageEventArgs> WarningChoosenMarker;
        #endregion

        public void LoadCollection()
        {
            // The repository is read off the UI thread, and each collection property is replaced
            // whole once its read finishes. Until then the properties keep their previous value,
            // which is null before the first load. Until its list is loaded, SelectMarkerExecuted
            // keeps the chosen KR1 or PD marker as it is.
            Task.Run(() =>
            {
                // Position2 calls GetAccountJpkMarkers twice, so the repository is read twice and
                // both lists get the same filtered content as separate collections.
                if (MarkerType == JpkMarkerType.Position1)
                {
                    AccountJpkMarkers1Collection = GetAccountJpkMarkers();
                }
                else if (MarkerType == JpkMarkerType.Position2)
                {
                    AccountJpkMarkers1Collection = GetAccountJpkMarkers();
                    AccountJpkMarkers2Collection = GetAccountJpkMarkers();
                }
                else
                {
                    // Any other MarkerType, PD included, loads the tax marker list.
                    AccountJpkMarkersPDCollection = GetAccountJpkMarkers(true);
                }
            });
        }

        /// <summary>
        /// Builds a list whose first row is always the blank entry with an empty shortcut, followed
        /// by the repository markers after filtering. On any exception only the blank row is
        /// returned, because rows are added only after filtering completes.
        /// </summary>
        private ObservableCollection<AccountJpkMarkerRow> GetAccountJpkMarkers(bool isTaxMarkers = false)
        {
            var collection = new ObservableCollection<AccountJpkMarkerRow>();
            collection.Add(new AccountJpkMarkerRow(string.Empty, "pusty", false));

            try
            {
                if (!string.IsNullOrEmpty(_unitType))
                {
                    // This Enum.Parse overload is case-sensitive and throws for an unknown name,
                    // which lands in the catch below.
                    var unitType = (JPK_KR_PD_UnitType)Enum.Parse(typeof(JPK_KR_PD_UnitType), _unitType);

                    var markers = _markersRepository.ReadMarkersForUnit(unitType, isTaxMarkers);
                    // On a KR_COMPACT unit without the override, only off-balance accounts get
                    // markers, and only those whose Shortcut is INNE; every other account type
                    // gets an empty list, leaving just the blank row.
                    if (!isTaxMarkers && !IsKRMarkersOverrideEnabled && unitType == JPK_KR_PD_UnitType.KR_COMPACT)
                    {
                        if (!string.IsNullOrEmpty(AccountType) && AccountType.Equals("POZABILANSOWE", StringComparison.InvariantCultureIgnoreCase))
                        {
                            markers = markers
                                 .Where(x => x.Shortcut == "INNE")
                                 .ToList();
                        }
                        else
                        {
                            markers = markers
                                 .Where(x => false)
                                 .ToList();
                        }
                    }
                    else if (!isTaxMarkers && !IsKRMarkersOverrideEnabled && !string.IsNullOrEmpty(AccountType) && AccountType.Equals("BILANSOWE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Balance accounts keep the markers whose Description starts with any
                        // balance prefix. For example, a description beginning with RZIS is
                        // dropped here but kept for WYNIKOWE.
                        markers = markers
                                                  .Where(x => BalanceAccountsTypeStartWithTexts.Any(y => x.Description.StartsWith(y, StringComparison.InvariantCultureIgnoreCase)))
                                                  .ToList();
                    }
                    else if (!isTaxMarkers && !IsKRMarkersOverrideEnabled && !string.IsNullOrEmpty(AccountType) && AccountType.Equals("WYNIKOWE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        markers = markers
                                                  .Where(x => ResultAccountsTypeStartWithTexts.Any(y => x.Description.StartsWith(y, StringComparison.InvariantCultureIgnoreCase)))
                                                  .ToList();
                    }
                    else if (!isTaxMarkers && !IsKRMarkersOverrideEnabled && !string.IsNullOrEmpty(AccountType) && AccountType.Equals("POZABILANSOWE", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Outside KR_COMPACT, off-balance accounts are matched on the Description
                        // prefix INNE, not on the Shortcut as in the KR_COMPACT case.
                        markers = markers
                                                  .Where(x => x.Description.StartsWith("INNE", StringComparison.InvariantCultureIgnoreCase))
                                                  .ToList();
                    }

                    else if (!isTaxMarkers && IsKRMarkersOverrideEnabled)
                    {
                        // With the override, the account type is ignored and a marker passes if
                        // its Description starts with any prefix from either list. Tax markers,
                        // and KR markers for an empty or unrecognised AccountType without the
                        // override, fall through every branch unfiltered.
                        markers = markers
                                                  .Where(x => BalanceAccountsTypeStartWithTexts.Any(y => x.Description.StartsWith(y, StringComparison.InvariantCultureIgnoreCase))
                                                        || ResultAccountsTypeStartWithTexts.Any(y => x.Description.StartsWith(y, StringComparison.InvariantCultureIgnoreCase)))
                                                  .ToList();
                    }

                    foreach (var marker in markers)
                    {
                        collection.Add(new AccountJpkMarkerRow(marker.Shortcut, marker.Description, false));
                    }
                }
            }
            catch (Exception ex)
            {
                // Runs on the worker thread started by LoadCollection, not on the caller's thread.
                ErrorOccurred?.Invoke(this, new MessageEventArgs(ex.Message));
            }            

            return collection;
        }

        public void CancelSelectionExecuted()
        {
            // Raises SelectionCancelled and leaves every selected marker as it is.
            SelectionCancelled(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resolves the final markers and reports the outcome. A null selection falls back to the
        /// initial marker, and a marker missing from a loaded list becomes the empty shortcut.
        /// MarkerSelected then follows unless the Position2 check below raises a warning instead.
        /// </summary>
        public void SelectMarkerExecuted()
        {
            bool operationSuccess = false;

            if (MarkerType != JpkMarkerType.PD)
            {
                if (SelectedKRMarker1 == null && !string.IsNullOrEmpty(initialAccountMarkerKR1))
                {
                    SelectedKRMarker1 = initialAccountMarkerKR1;
                }

                // A marker that the loaded list no longer offers is cleared to the empty
                // shortcut. For example, an initial marker of a result type is cleared on a
                // KR_COMPACT unit without the override, where only the blank row is listed.
                if (SelectedKRMarker1 is not null && !AccountJpkMarkers1Collection?.Any(item => item.Shortcut == SelectedKRMarker1) == true)
                {
                    SelectedKRMarker1 = string.Empty;
                }

                if (SelectedKRMarker2 == null && !string.IsNullOrEmpty(initialAccountMarkerKR2))
                {
                    SelectedKRMarker2 = initialAccountMarkerKR2;
                }

                // Unlike KR1, this test also clears when AccountJpkMarkers2Collection is null: the
                // null-conditional yields null, and null != true holds. With MarkerType Position1
                // that list is never loaded, so a non-null KR2, including one copied from the
                // initial marker, becomes the empty string.
                if (SelectedKRMarker2 is not null && AccountJpkMarkers2Collection?.Any(item => item.Shortcut == SelectedKRMarker2) != true)
                {
                    SelectedKRMarker2 = string.Empty;
                }
                operationSuccess = true;
            }
            else
            {
                if (SelectedPDMarker == null && !string.IsNullOrEmpty(initialAccountMarkerPD))
                {
                    SelectedPDMarker = initialAccountMarkerPD;
                }

                // Same null handling as KR1: while the PD list is still null, !null is null and
                // null == true is false, so the marker is kept.
                if (SelectedPDMarker is not null && !AccountJpkMarkersPDCollection?.Any(item => item.Shortcut == SelectedPDMarker) == true)
                {
                    SelectedPDMarker = string.Empty;
                }
                operationSuccess = true;
            }

            // Example: KR1 is "A" and KR2 ended empty, so warningType is Znacznik1, the warning
            // and telemetry go out and MarkerSelected is not raised. Having both set or both empty
            // passes.
            if (MarkerType == JpkMarkerType.Position2)
            {
                string warningType = string.Empty;
                var warningMessage = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(SelectedKRMarker1) && string.IsNullOrEmpty(SelectedKRMarker2))
                {
                    warningType = "Znacznik1";
                }
                else if (string.IsNullOrEmpty(SelectedKRMarker1) && !string.IsNullOrEmpty(SelectedKRMarker2))
                {
                    warningType = "Znacznik2";
                }

                if (!string.IsNullOrEmpty(warningType))
                {
                    warningMessage.AppendLine($"Nadano tylko {warningType}.\n\nDla wybranego konta/kont możliwe jest nadanie Znacznik1 i Znacznik2.");
                    WarningChoosenMarker?.Invoke(this, new MessageEventArgs(warningMessage.ToString()));
                    TelemetryTrackPageView(warningMessage.ToString());
                    operationSuccess = false;
                }
                else
                {
                    operationSuccess = true;
                }
            }

            if (operationSuccess)
            {
                MarkerSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disables selection only when nothing would change: no marker picked, no initial marker
        /// missing from its loaded list, and every selected account already holding the initial
        /// markers. Otherwise it returns true.
        /// </summary>
        private bool CanSelectMarker()
        {
            if (MarkerType == JpkMarkerType.PD)
            {
                // Example: with SelectedPDMarker null, initial "A" present in the PD list and
                // every account holding "A", the result is false. One account holding "B", or "A"
                // absent from the loaded list, gives true. A null SelectedAccounts makes the last
                // test hold, so on its own it never enables.
                if (SelectedPDMarker == null
                    && !(initialAccountMarkerPD != null && !AccountJpkMarkersPDCollection?.Any(item => item.Shortcut == this.initialAccountMarkerPD) == true)
                    && SelectedAccounts?.Any(account => account.JpkMarkerPD != this.initialAccountMarkerPD) != true)
                {
                    return false;
                }

                return true;
            }
            else
            {
                // For KR both selections must be null. A missing initial marker in either loaded
                // list, or any account whose KR1 or KR2 differs from its initial marker, enables
                // the command.
                if (SelectedKRMarker1 == null && SelectedKRMarker2 == null
                    && !((initialAccountMarkerKR1 != null && !AccountJpkMarkers1Collection?.Any(item => item.Shortcut == initialAccountMarkerKR1) == true) ||
                          (initialAccountMarkerKR2 != null && !AccountJpkMarkers2Collection?.Any(item => item.Shortcut == initialAccountMarkerKR2) == true))
                    && (SelectedAccounts?.Any(account => account.JpkMarkerKR1 != this.initialAccountMarkerKR1) != true && SelectedAccounts?.Any(account => account.JpkMarkerKR2 != this.initialAccountMarkerKR2) != true))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Stores the services and sets GridLayoutPath to the user's application data folder before
        /// creating the commands.
        /// </summary>
        public AccountJpkMarkersViewModel(
            IDateProvider dateProvider,
            IApplicationInfo applicationInfo,
            IMetadataDTOGenericService metadataDTOService,
            IAccountJpkMarkersRepository markersRepository,
            IApplicationFolders applicationFolders,
            ITelemetryLimitedService telemetryService)
        {
            _dateProvider = dateProvider;
            _applicationInfo = applicationInfo;
            _markersRepository = markersRepository;
            _metadataDTOService = metadataDTOService;
            _telemetryService = telemetryService;

            GridLayoutPath = applicationFolders.WindowsUserApplicationDataFolder;

            InitializeComponent();
        }


        /// <summary>
        /// Sends the warning text under the ApprovedMessage key. Any telemetry exception is written
        /// to Trace and swallowed, so a failure here does not stop SelectMarkerExecuted from
        /// finishing.
        /// </summary>
        private void TelemetryTrackPageView(string message)
        {
            try
            {                
                var properties = new Dictionary<string, string>
                {
                    { "ApprovedMessage", message }
                };
                _telemetryService.TrackLimitedQuantityPageView("Okno znaczniki JPK_KR_PD", 10, properties);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Trace >> " + ex.Message + " " + ex.InnerException?.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only the three selected-marker properties are observed, so CanSelectMarker is not
        /// re-queried when the collections, the initial markers or SelectedAccounts change.
        /// </summary>
        private void InitializeComponent()
        {
            CancelSelectionCommand = new DelegateCommand(CancelSelectionExecuted);

            SelectMarkerCommand = new DelegateCommand(SelectMarkerExecuted, CanSelectMarker)
                                    .ObservesProperty(() => SelectedKRMarker1)
                                    .ObservesProperty(() => SelectedKRMarker2)
                                    .ObservesProperty(() => SelectedPDMarker);
        }
    }
}
