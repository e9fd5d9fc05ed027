/*
 * Backs a dialog for choosing accounts-correspondence parameters: a posting-period range, a set of
 * document types, source accounts from group 4, and target accounts from groups 5 or 6. The
 * constructor loads the current year's document types, account synthetics and periods into three
 * flat trees of SourceWithSelection, where roots carry negative ids and children point at them
 * through ParentId. Each tree has a snapshot array of committed selections: ApplyDrop copies the
 * live checkboxes into it and CancelDrop restores from it. SetParameters preloads a previous
 * choice. Save validates, builds comma-joined result strings and closes through CloseDialogAction.
 */
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.Users.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class AccountsCorrespondenceParametersViewModel : ViewModelBase
    {
        /// <summary>
        /// Each of the three trees is a flat list: roots have IsRoot set, and each child's ParentId
        /// equals its root's Id. The snapshot arrays below rely on these lists never changing
        /// length or order after construction.
        /// </summary>
        public ObservableCollection<SourceWithSelection> DocumentsTypesSource { get; set; } = new ObservableCollection<SourceWithSelection>();
        public ObservableCollection<SourceWithSelection> FromAccountsSource { get; set; } = new ObservableCollection<SourceWithSelection>();
        public ObservableCollection<SourceWithSelection> ToAccountsSource { get; set; } = new ObservableCollection<SourceWithSelection>();

        /// <summary>
        /// Index-aligned with DocumentsTypesSource and holds the last committed selection, so
        /// closing a drop-down with cancel can restore it. The two arrays below do the same for the
        /// account trees.
        /// </summary>
        private bool?[] _originalDocumentsTypeSelections;
        private bool?[] _originalFromAccountsSelections;
        private bool?[] _originalToAccountsSelections;
        private readonly IDocumentDefinitionRepository _documentDefinitionRepository;
        private readonly IDateProvider _dateProvider;
        private readonly IAccountsPlanRepository _accountsPlanRepository;
        private readonly IPeriodRepository _periodRepository;
        private readonly ILoginService _loginService;
        private string _documentTypesSelectionText, _documentTypesSelection, _periodFrom, _periodTo, _fromAccountsSelectionText, _toAccountsSelectionText;
        private int _yearId;
        private List<BusinessLayer.DTO.DocumentDefinitionDTO> _documentTypes;
        private bool? dialogResult;
        /// <summary>
        /// Document-type root name; SetSelections also treats this exact checked text as "select
        /// every entry".
        /// </summary>
        private const string _Wszystkie = "Wszystkie";
        /// <summary>
        /// Cut-off length for displayed selection texts; InitializeAccounts also uses it as a lower
        /// bound on synthetic numbers.
        /// </summary>
        private const int _maxTextLength = 100;
        /// <summary>
        /// Called with true after a successful Save and with false by Cancel.
        /// </summary>
        public Action<bool> CloseDialogAction;

        public AccountsCorrespondenceParametersViewModel(IDocumentDefinitionRepository documentDefinitionRepository, IDateProvider dateProvider, IAccountsPlanRepository accountsPlanRepository, IPeriodRepository periodRepository, ILoginService loginService)
        {
            _documentDefinitionRepository = documentDefinitionRepository;
            _dateProvider = dateProvider;
            ApplyDropCommand = new DelegateCommand<string>(ApplyDrop);
            CancelDropCommand = new DelegateCommand<string>(CancelDrop);
            SaveCommand = new DelegateCommand(Save);
            CancelCommand = new DelegateCommand(Cancel);
            _accountsPlanRepository = accountsPlanRepository;
            _periodRepository = periodRepository;
            _loginService = loginService;
            // Must run before the snapshots are built, because their lengths come from the
            // populated sources.
            Initialize();

            // These defaults match the initial checkbox states: every document type starts
            // selected, and every account starts cleared.
            _originalDocumentsTypeSelections = Enumerable.Repeat<bool?>(true, DocumentsTypesSource.Count).ToArray();
            _originalFromAccountsSelections = Enumerable.Repeat<bool?>(false, FromAccountsSource.Count).ToArray();
            _originalToAccountsSelections = Enumerable.Repeat<bool?>(false, ToAccountsSource.Count).ToArray();
        }

        private bool CanSaveExecute()
        {
            return !string.IsNullOrEmpty(FromAccountsSelectionText);
        }

        #region Commands

        public ICommand ApplyDropCommand { get; set; }
        public ICommand CancelDropCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public Action ClosePopupAction { get; set; }
        public event EventHandler<MessageEventArgs> ErrorOccurred;
        public List<string> SourcePeriodFrom { get; set; }
        public List<string> SourcePeriodTo { get; set; }

        /// <summary>
        /// Comma-joined lists of account shortcuts, such as "501,502". SetParameters and Save set
        /// them, and they are the results a caller reads back.
        /// </summary>
        public string ToAccountsCheckedText { get; set; }
        public string FromAccountsCheckedText { get; set; }
        #endregion

        #region Properties

        public string DocumentTypesSelectionText
        {
            get
            {
                return this._documentTypesSelectionText;
            }
            set
            {
                this._documentTypesSelectionText = value;
                OnPropertyChanged("DocumentTypesSelectionText");
            }
        }

        public string DocumentTypesSelection
        {
            get
            {
                return this._documentTypesSelection;
            }
            set
            {
                this._documentTypesSelection = value;
                OnPropertyChanged("DocumentTypesSelection");
            }
        }

        public string PeriodFrom
        {
            get
            {
                return _periodFrom;
            }
            set
            {
                _periodFrom = value;
                OnPropertyChanged("PeriodFrom");
            }
        }

        public string PeriodTo
        {
            get
            {
                return _periodTo;
            }
            set
            {
                _periodTo = value;
                OnPropertyChanged("PeriodTo");
            }
        }

        public string FromAccountsSelectionText
        {
            get
            {
                return this._fromAccountsSelectionText;
            }
            set
            {
                this._fromAccountsSelectionText = value;
                OnPropertyChanged("FromAccountsSelectionText");
            }
        }

        public string ToAccountsSelectionText
        {
            get
            {
                return this._toAccountsSelectionText;
            }
            set
            {
                this._toAccountsSelectionText = value;
                OnPropertyChanged("ToAccountsSelectionText");
            }
        }

        /// <summary>
        /// Właściwość określająca czy okno zostało zamknięte poprzez kliknięcie przycisku "OK".
        /// </summary>
        public bool? DialogResult
        {
            get => dialogResult;
            // Raises PropertyChanged only when the value actually changes.
            set
            {
                if (value != dialogResult)
                {
                    dialogResult = value;
                    OnPropertyChanged("DialogResult");
                }
            }
        }

        #endregion

        #region Methods

        public void SetParameters(AccountsCorrespondenceParameters accountsCorrespondenceParameters)
        {
            // A null argument leaves the defaults from construction untouched.
            if (accountsCorrespondenceParameters != null)
            {
                SetParameters(accountsCorrespondenceParameters.PeriodFrom, accountsCorrespondenceParameters.PeriodTo, accountsCorrespondenceParameters.DocumentTypes,
                    accountsCorrespondenceParameters.SourceAccounts, accountsCorrespondenceParameters.TargetAccounts);
            }
        }

        public void SetParameters(DateTime periodFrom, DateTime periodTo, string documentTypesSelectionText, string fromAccountsCheckedText, string toAccountsCheckedText)
        {
            // Months are kept as "yyyy-MM" strings; Validate finds them by exact string match in
            // SourcePeriodFrom and SourcePeriodTo.
            PeriodFrom = periodFrom.ToString("yyyy-MM");
            PeriodTo = periodTo.ToString("yyyy-MM");
            SetSelections(documentTypesSelectionText, DocumentsTypesSource, false);
            // After applying the given selection, take it as the new committed state so a later
            // cancel returns to it rather than to the defaults.
            _originalDocumentsTypeSelections = DocumentsTypesSource.Select(x => x.IsSelected).ToArray();
            // A null text leaves the selections as they were (SetSelections returns early), so the
            // label is rebuilt from them. Otherwise the given text is shown, cut to the display
            // limit.
            DocumentTypesSelectionText = documentTypesSelectionText == null ? BuildDocumentTypesSelectionText() : CropText(documentTypesSelectionText);

            SetSelections(fromAccountsCheckedText, FromAccountsSource, true);
            _originalFromAccountsSelections = FromAccountsSource.Select(x => x.IsSelected).ToArray();
            // Account labels show the raw checked text uncropped; ApplyDrop later replaces them
            // with a built summary.
            FromAccountsSelectionText = FromAccountsCheckedText = fromAccountsCheckedText;

            SetSelections(toAccountsCheckedText, ToAccountsSource, true);
            _originalToAccountsSelections = ToAccountsSource.Select(x => x.IsSelected).ToArray();
            ToAccountsSelectionText = ToAccountsCheckedText = toAccountsCheckedText;
        }

        /// <summary>
        /// Ustawia zaznaczone elementy w drzewie kont docelowych i źródłowych.
        /// </summary>
        /// <param name="checkedText">Tekst z elementami zaznaczonymi (elementy po przecinku, Wszystkie - wszystko zaznaczone łącznie z zespołem). Na przykład "0,4,40,401,402,403,5,50,51,52,Wszystkie,6,60,61,62".</param>
        /// <param name="source">Źródło z elementami w drzewie.</param>
        /// <param name="useShortcut">Jeśli true przyjmuje skrót zamiast nazwy.</param>
        private void SetSelections(string checkedText, ObservableCollection<SourceWithSelection> source, bool useShortcut)
        {
            // Null means "no stored selection": the tree keeps its current states, including
            // roots.
            if (checkedText == null) return;
            var selectedAccounts = new HashSet<string>(checkedText?.Split(','));

            foreach (var account in source)
            {
                // Account trees match on Shortcut (the synthetic number) and document types on
                // Name. Roots are also matched here, but the loop below overwrites them.
                account.IsSelected = checkedText == _Wszystkie || selectedAccounts.Contains(useShortcut ? account.Shortcut : account.Name);
            }

            // Each root becomes tri-state from its children. With children 501 and 502: both
            // checked gives true, one checked gives null (partial), none gives false. A root with
            // no children, such as "Zespół 4" in the target tree, always ends false.
            foreach (var root in source.Where(x => x.IsRoot).ToList())
            {
                var filteredSelections = source.Where(acc => !acc.IsRoot && acc.ParentId == root.Id).ToList();

                bool hasElements = filteredSelections.Any();
                // A child with a null state counts as not selected here.
                bool hasSelected = filteredSelections.Any(acc => acc.IsSelected.GetValueOrDefault(false));
                bool hasNonSelected = filteredSelections.Any(acc => !acc.IsSelected.GetValueOrDefault(false));

                root.IsSelected = hasSelected ? (hasNonSelected ? (bool?)null : true) : hasNonSelected || !hasElements ? false : (bool?)null;
            }
        }

        #endregion

        /// <summary>
        /// Zapisanie wyników przeglądarki kont.
        /// </summary>
        public void Save()
        {
            var validateResult = Validate();
            // On any error, subscribers get the numbered messages and the dialog stays open with
            // nothing written back.
            if (validateResult.Any())
            {
                ErrorOccurred?.Invoke(this,
                    new MessageEventArgs("Wystąpiły błędy", validateResult));
                return;
            }
            // Built uncropped and without spaces. If the root is fully selected, the result is
            // just the root name; otherwise it is names like "A,B".
            DocumentTypesSelectionText = BuildDocumentTypesSelectionText(false).Replace(" ", "");
            // Unlike the label, this always lists the individual child names, even when the root
            // is selected.
            DocumentTypesSelection = BuildDocumentTypesSelection();

            // Only children are emitted, so a fully selected group is written as its individual
            // shortcuts, not as the group name.
            var allSelectedFrom = FromAccountsSource.Where(x => x.IsSelected.GetValueOrDefault() && !x.IsRoot).Select(x => x.Shortcut);
            FromAccountsCheckedText = string.Join(",", allSelectedFrom);

            var allSelectedTo = ToAccountsSource.Where(x => x.IsSelected.GetValueOrDefault() && !x.IsRoot).Select(x => x.Shortcut);
            ToAccountsCheckedText = string.Join(",", allSelectedTo);

            DialogResult = true;
            CloseDialogAction?.Invoke(true);
        }

        private List<DataFieldMessage> Validate()
        {
            // Counts only the failures found so far, so the messages are numbered 1, 2, 3… with no
            // gaps.
            var index = 0;
            var list = new List<DataFieldMessage>();

            //Typ dokumentu nie może być puste
            if (string.IsNullOrWhiteSpace(DocumentTypesSelectionText))
            {
                index++;
                list.Add(new DataFieldMessage($"{index}. Pole 'Typ dokumentu' nie może być puste.", "", MessageSeverity.Error));
            }

            //Okres
            var from = SourcePeriodFrom.IndexOf(PeriodFrom);
            var to = SourcePeriodTo.IndexOf(PeriodTo);
            if (from > to)
            {
                index++;
                list.Add(new DataFieldMessage($"{index}. Początek okresu nie może być późniejszy niż koniec okresu.", "", MessageSeverity.Error));
            }

            //Z kont i Na kont
            if (string.IsNullOrWhiteSpace(FromAccountsSelectionText))
            {
                index++;
                list.Add(new DataFieldMessage($"{index}. Pole 'Z kont' nie może być puste.", "", MessageSeverity.Error));
            }

            if (string.IsNullOrWhiteSpace(ToAccountsSelectionText))
            {
                index++;
                list.Add(new DataFieldMessage($"{index}. Pole 'Na konta' nie może być puste.", "", MessageSeverity.Error));
            }

            // A root that is checked (true) or partial (null) counts as a used group, so picking
            // any accounts from both group 5 and group 6 fails.
            if (ToAccountsSource.Where(x => x.IsRoot && (x.IsSelected.GetValueOrDefault() || !x.IsSelected.HasValue)).ToList().Count > 1)
            {
                index++;
                list.Add(new DataFieldMessage($"{index}. W polu 'Na konta' można wybrać konta tylko w ramach jednego zespołu.", "", MessageSeverity.Error));
            }

            return list;
        }

        public void Cancel()
        {
            DialogResult = false;
            CloseDialogAction?.Invoke(false);
        }

        private void CancelDrop(string name)
        {
            // The name is the bound label property that identifies which drop-down was closed.
            if (name.Equals("DocumentTypesSelectionText"))
            {
                CancelTypes(DocumentsTypesSource, _originalDocumentsTypeSelections);
                // The document-type label is rebuilt after the restore. The account labels are
                // left as they were, since they only change when a drop-down is applied.
                DocumentTypesSelectionText = BuildDocumentTypesSelectionText();
            }
            else if (name.Equals("FromAccountsSelectionText"))
            {
                CancelTypes(FromAccountsSource, _originalFromAccountsSelections);
            }
            else if (name.Equals("ToAccountsSelectionText"))
            {
                CancelTypes(ToAccountsSource, _originalToAccountsSelections);
            }

            // Called without a null check, so the view must assign ClosePopupAction before a
            // drop-down can be closed.
            ClosePopupAction.Invoke();
        }

        private void CancelTypes(ObservableCollection<SourceWithSelection> source, bool?[] originalTypeSelections)
        {
            // Relies on the snapshot having the same length and order as source, which holds
            // because neither changes after construction.
            for (var i = 0; i < source.Count; i++)
            {
                source[i].IsSelected = originalTypeSelections[i];
            }
        }

        private void ApplyDrop(string name)
        {
            // Commits the current checkboxes as the new snapshot, then refreshes the matching
            // label.
            if (name.Equals("DocumentTypesSelectionText"))
            {
                ApplyTypes(DocumentsTypesSource, _originalDocumentsTypeSelections);
                DocumentTypesSelectionText = BuildDocumentTypesSelectionText();
            }
            else if (name.Equals("FromAccountsSelectionText"))
            {
                ApplyTypes(FromAccountsSource, _originalFromAccountsSelections);
                FromAccountsSelectionText = BuildAccountsSelectionText(FromAccountsSource);
            }
            else if (name.Equals("ToAccountsSelectionText"))
            {
                ApplyTypes(ToAccountsSource, _originalToAccountsSelections);
                ToAccountsSelectionText = BuildAccountsSelectionText(ToAccountsSource);
            }

            ClosePopupAction.Invoke();
        }

        private void ApplyTypes(ObservableCollection<SourceWithSelection> source, bool?[] originalTypeSelections)
        {
            for (var i = 0; i < source.Count; i++)
            {
                originalTypeSelections[i] = source[i].IsSelected;
            }
        }
        private string BuildDocumentTypesSelectionText(bool cropText = true)
        {
            // Only a root in the true state counts; a partial (null) root falls through to the
            // child list.
            var firstSelected = Enumerable.Where(DocumentsTypesSource, x => x.IsRoot && x.IsSelected.GetValueOrDefault());
            var allSelected = Enumerable.Where(DocumentsTypesSource, x => x.IsSelected.GetValueOrDefault() && !x.IsRoot);
            var selectionText = string.Empty;
            // Example: with every type checked the text is "Wszystkie"; with only A and C checked
            // it is "A, C".
            if (Enumerable.Any(firstSelected))
            {
                selectionText = string.Join(", ", firstSelected.Select(x => x.Name));
            }
            else
            {
                selectionText = string.Join(", ", allSelected.Select(x => x.Name));
            }

            if (cropText)
            {
                selectionText = CropText(selectionText);
            }

            return selectionText;
        }

        private string BuildDocumentTypesSelection()
        {
            var allSelected = Enumerable.Where(DocumentsTypesSource, x => x.IsSelected.GetValueOrDefault() && !x.IsRoot);
            return string.Join(",", allSelected.Select(x => x.Name));
        }

        private string BuildAccountsSelectionText(ObservableCollection<SourceWithSelection> source)
        {
            var selectedRoots = Enumerable.Where(source, x => x.IsRoot && x.IsSelected.GetValueOrDefault());
            // Children of a fully selected root are left out, because the root name already covers
            // them.
            var onlyAccountsSelected = Enumerable.Where(source, x => x.IsSelected.GetValueOrDefault() && !x.IsRoot && !selectedRoots.Any(y => y.Id == x.ParentId));
            var selectionText = string.Empty;
            
            // Example: all of group 5 checked plus 601 gives "Zespół 5, 601"; only 401 and 402
            // gives "401, 402".
            if (Enumerable.Any(selectedRoots))
            {
                selectionText = string.Join(", ", selectedRoots.Select(x => x.Name));
            }

            if (Enumerable.Any(onlyAccountsSelected))
            {
                // Adds the ", " separator only when root names were already written.
                selectionText = selectionText.Length > 0 ? selectionText += ", " : selectionText;
                selectionText += string.Join(", ", onlyAccountsSelected.Select(x => x.Shortcut));
            }

            selectionText = CropText(selectionText);

            return selectionText;
        }

        /// <summary>
        /// Skraca tekst powyżej 100 znaków.
        /// </summary>
        /// <param name="text">tekst</param>
        private static string CropText(string text)
        {
            // Longer text keeps its first 100 characters plus "...", so a 150-character text
            // becomes 103 characters.
            if (text.Length > _maxTextLength)
            {
                text = text.Substring(0, _maxTextLength) + "...";
            }

            return text;
        }

        private void Initialize()
        {
            // The year id from the date provider selects the document definitions, account
            // synthetics and periods loaded below.
            _yearId = _dateProvider.GetCurrentYearId();
            _documentTypes = GetDocumentTypes();
            InitializeSources();
        }

        /// <summary>
        /// Pobiera typy dokumentów.
        /// </summary>
        private List<BusinessLayer.DTO.DocumentDefinitionDTO> GetDocumentTypes()
        {
            // Without a login service or a current user, no types are loaded, so the document tree
            // holds only its root.
            if (_loginService != null && _loginService.CurrentUser != null)
            {
                // Only active definitions for the year whose shortcut is in the user's list are
                // kept.
                var userDocType = _documentDefinitionRepository.ReadDocumentDefinitionsForUser(_loginService.CurrentUser.Id).ToList();
                return _documentDefinitionRepository.ReadActiveDocumentDefinitions((short)_yearId)
                    .Where(x => userDocType.Contains(x.DocumentShortcut)).ToList();
            }
            else
            {
                return new List<BusinessLayer.DTO.DocumentDefinitionDTO>();
            }
        }

        private void InitializeSources()
        {
            InitializeDocumentsTypes();
            InitializeAccounts();

            // The two lists are read by separate repository calls. Validate compares positions in
            // them, so they must contain the same months in the same order.
            SourcePeriodFrom = _periodRepository.ReadAllPeriodsForDocuments(_yearId);
            SourcePeriodTo = _periodRepository.ReadAllPeriodsForDocuments(_yearId);

            PeriodFrom = SourcePeriodFrom.FirstOrDefault();
            var postingPeriod = _dateProvider.GetCurrentPostingDate().ToString("yyyy-MM");
            // The end period defaults to the current posting month if present, otherwise the last
            // period. On an empty list both ends are null.
            PeriodTo = SourcePeriodTo.FirstOrDefault(x => x == postingPeriod) ?? SourcePeriodTo.LastOrDefault();
        }

        private void InitializeAccounts()
        {
            // When a special synthetic is returned, it is kept out of both account trees.
            var specialAccount = _accountsPlanRepository.GetSpecialAccountSyntheticByYearAndType((short) _yearId, 6);
            IEnumerable<AccountsPlanDTO> accountsPlans;

            if (specialAccount == null) {
                // Where and OrderBy are deferred, so this filter and sort run again in each of the
                // two loops below.
                accountsPlans = _accountsPlanRepository.GetSyntheticsByYearAndAccounts((short)_yearId, new List<string> { "4", "5", "6" }, true)
                .Where(x => x.syntet > _maxTextLength).OrderBy(x => x.syntet);

            } 
            else
            {
                accountsPlans = _accountsPlanRepository.GetSyntheticsByYearAndAccounts((short)_yearId, new List<string> { "4", "5", "6" }, true)
                .Where(x => x.syntet > _maxTextLength && !x.syntet.Equals(specialAccount)).OrderBy(x => x.syntet);
            }

            // The source tree holds a single root (Id -1), and only synthetics whose number starts
            // with "4" are attached to it.
            FromAccountsSource.Add(new SourceWithSelection { Id = -1, ParentId = -1, Name = "Zespół 4", IsSelected = false, IsRoot = true });
            foreach (var account in accountsPlans)
            {
                if (account.syntet.ToString().StartsWith("4"))
                {
                    FromAccountsSource.Add(new SourceWithSelection
                    {
                        Id = account.id,
                        ParentId = -1,
                        Name = $"{account.syntet}  [{account.nazwa}]",
                        IsSelected = false,
                        Shortcut = account.syntet.ToString()
                    });
                }
            }

            // The target tree has three roots, but only groups 5 (Id -2) and 6 (Id -3) get
            // children. Root -1 stays childless, so SetSelections always leaves it cleared.
            ToAccountsSource.Add(new SourceWithSelection { Id = -1, ParentId = -1, Name = "Zespół 4", IsSelected = false, IsRoot = true });
            ToAccountsSource.Add(new SourceWithSelection { Id = -2, ParentId = -2, Name = "Zespół 5", IsSelected = false, IsRoot = true });
            ToAccountsSource.Add(new SourceWithSelection { Id = -3, ParentId = -3, Name = "Zespół 6", IsSelected = false, IsRoot = true });
            foreach (var account in accountsPlans)
            {
                if (account.syntet.ToString().StartsWith("5"))
                {
                    ToAccountsSource.Add(new SourceWithSelection
                    {
                        Id = account.id,
                        ParentId = -2,
                        Name = $"{account.syntet}  [{account.nazwa}]",
                        IsSelected = false,
                        Shortcut = account.syntet.ToString()
                    });
                }
                else if (account.syntet.ToString().StartsWith("6"))
                {
                    ToAccountsSource.Add(new SourceWithSelection
                    {
                        Id = account.id,
                        ParentId = -3,
                        Name = $"{account.syntet}  [{account.nazwa}]",
                        IsSelected = false,
                        Shortcut = account.syntet.ToString()
                    });
                }
            }
        }

        /// <summary>
        /// Inicjalizuje drzewo typów dokumentów.
        /// </summary>
        private void InitializeDocumentsTypes()
        {
            // The root takes the same name that SetSelections treats as "select all". Every type
            // starts checked, matching the constructor's all-true snapshot.
            DocumentsTypesSource.Add(new SourceWithSelection { Id = -1, Name = _Wszystkie, IsSelected = true, IsRoot = true });

            foreach (var docDef in _documentTypes)
            {
                DocumentsTypesSource.Add(new SourceWithSelection { Id = docDef.Id, Name = docDef.DocumentShortcut, IsSelected = true, ParentId = -1 });
            }

            // Gives the label its initial value; with everything checked this is just the root
            // name.
            DocumentTypesSelectionText = BuildDocumentTypesSelectionText();
        }
    }
}
