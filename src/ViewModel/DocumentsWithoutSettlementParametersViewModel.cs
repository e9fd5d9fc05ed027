/*
 * Backs a parameter dialog for a report on documents without settlement, holding a reporting
 * period in "yyyy-MM" form, a tree of document types with tri-state selection, and a buffer flag.
 * The constructor loads the document types the current user may use for the current year, selects
 * all of them, and picks default periods. A drop-down edits the selections live; ApplyDrop
 * snapshots them and CancelDrop restores the last snapshot. SetParameters loads saved values and
 * resets that snapshot. Save validates, writes the selection strings back and closes the dialog
 * through CloseDialogAction, while Cancel closes it with false.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.Users.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class DocumentsWithoutSettlementParametersViewModel : ViewModelBase
    {
        #region Events
        /// <summary>
        /// Raised by Save with the validation messages instead of closing the dialog.
        /// </summary>
        public event EventHandler<MessageEventArgs> ErrorOccurred;
        #endregion
        #region Properties
        /// <summary>
        /// Flat list holding one root item (Id -1) followed by its children, which point to it
        /// through ParentId -1; index positions must stay aligned with
        /// _originalDocumentsTypeSelections.
        /// </summary>
        public ObservableCollection<SourceWithSelection> DocumentsTypesSource { get; set; } = new ObservableCollection<SourceWithSelection>();
        public ICommand ApplyDropCommand { get; set; }
        public ICommand CancelDropCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public Action ClosePopupAction { get; set; }
        public Action<bool> CloseDialogAction;
        public List<string> SourcePeriodFrom { get; set; }
        public List<string> SourcePeriodTo { get; set; }
        public string DocumentTypesSelectionText
        {
            get { return _documentTypesSelectionText; }
            set
            {
                _documentTypesSelectionText = value;
                OnPropertyChanged(nameof(DocumentTypesSelectionText));
            }
        }
        public string DocumentTypesSelection
        {
            get { return _documentTypesSelection; }
            set
            {
                _documentTypesSelection = value;
                OnPropertyChanged(nameof(DocumentTypesSelection));
            }
        }
        public string PeriodFrom
        {
            get
            { return _periodFrom; }
            set
            {
                _periodFrom = value;
                OnPropertyChanged(nameof(PeriodFrom));
            }
        }
        public string PeriodTo
        {
            get
            { return _periodTo; }
            set
            {
                _periodTo = value;
                OnPropertyChanged(nameof(PeriodTo));
            }
        }
        /// <summary>
        /// Raises the change notification only when the value actually changes.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                if (value != dialogResult)
                {
                    dialogResult = value;
                    OnPropertyChanged(nameof(DialogResult));
                }
            }
        }
        public bool WithBuffer
        {
            get { return _withBuffer; }
            set
            {
                _withBuffer = value;
                OnPropertyChanged(nameof(WithBuffer));
            }
        }
        #endregion
        #region Declarations
        private const string _Wszystkie = "Wszystkie";
        /// <summary>
        /// Snapshot of each item's IsSelected taken at the last apply or load, indexed like
        /// DocumentsTypesSource; CancelDrop restores from it.
        /// </summary>
        private bool?[] _originalDocumentsTypeSelections;
        private const int _maxTextLength = 100;
        private readonly IDocumentDefinitionRepository _documentDefinitionRepository;
        private readonly IDateProvider _dateProvider;
        private readonly IAccountsPlanRepository _accountsPlanRepository;
        private readonly IPeriodRepository _periodRepository;
        private readonly ILoginService _loginService;
        private string _documentTypesSelectionText;
        private string _documentTypesSelection;
        private string _periodFrom;
        private string _periodTo;
        /// <summary>
        /// Current year id from the date provider, used both to read active document definitions
        /// and to list periods.
        /// </summary>
        private int _yearId;
        private bool _withBuffer;
        private List<DocumentDefinitionDTO> _documentTypes;
        private bool? dialogResult;
        #endregion
        #region Contructors
        /// <summary>
        /// Dependencies are stored before Initialize runs, because Initialize reads the date
        /// provider, login service and repositories.
        /// </summary>
        public DocumentsWithoutSettlementParametersViewModel(
            IDocumentDefinitionRepository documentDefinitionRepository,
            IDateProvider dateProvider,
            IAccountsPlanRepository accountsPlanRepository,
            IPeriodRepository periodRepository,
            ILoginService loginService

            )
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

            Initialize();

            // Taken after Initialize so the array length matches the list; all true matches the
            // all-selected initial state.
            _originalDocumentsTypeSelections = Enumerable.Repeat<bool?>(true, DocumentsTypesSource.Count).ToArray();
        }

        #endregion
        #region Public
        public void SetParameters(DocumentsWithoutSettlementParameters documentsWithoutSettlementParameters)
        {
            // A null parameter object leaves the defaults set by the constructor untouched.
            if (documentsWithoutSettlementParameters != null)
            {
                SetParameters(
                    documentsWithoutSettlementParameters.PeriodFrom,
                    documentsWithoutSettlementParameters.PeriodTo,
                    documentsWithoutSettlementParameters.DocumentTypes,
                    documentsWithoutSettlementParameters.WithBuffer);
            }
        }
        public void SetParameters(DateTime periodFrom, DateTime periodTo, string documentTypesSelectionText, bool withBuffer)
        {
            this.PeriodFrom = periodFrom.ToString("yyyy-MM");
            this.PeriodTo = periodTo.ToString("yyyy-MM");

            SetSelections(documentTypesSelectionText, DocumentsTypesSource, false);
            // Re-snapshotting makes a later CancelDrop revert to the loaded selections instead of
            // the constructor's all-true state.
            _originalDocumentsTypeSelections = DocumentsTypesSource.Select(x => x.IsSelected).ToArray();

            // The displayed text comes from the input string (cropped), not from rebuilding it out
            // of the selections.
            this.DocumentTypesSelectionText = CropText(documentTypesSelectionText);
            this.WithBuffer = withBuffer;

        }
        private void SetSelections(string checkedText, ObservableCollection<SourceWithSelection> source, bool useShortcut)
        {
            // A null text leaves every current selection as it is.
            if (checkedText == null)
                return;

            var selection = new HashSet<string>(checkedText?.Split(','));
            foreach (var item in source)
            {
                // The value _Wszystkie selects every item; otherwise an item is selected when its
                // Name (or Shortcut when useShortcut is set) appears in the comma-separated list,
                // e.g. "A,B" selects A and B only.
                item.IsSelected = checkedText == _Wszystkie || selection.Contains(useShortcut ? item.Shortcut : item.Name);
            }

            // Each root then derives a tri-state value from its children: all checked gives true,
            // all unchecked gives false, a mix such as A checked and B unchecked gives null
            // (indeterminate).
            foreach (var parent in source.Where(x => x.IsRoot).ToList())
            {
                var children = source.Where(acc => !acc.IsRoot && acc.ParentId == parent.Id).ToList();
                bool anyChecked = children.Any(acc => acc.IsSelected.GetValueOrDefault(false));
                bool anyUnchecked = children.Any(acc => !acc.IsSelected.GetValueOrDefault(false));

                parent.IsSelected = anyChecked ? anyUnchecked ? (bool?)null : true : anyUnchecked ? (bool?)false : null;
            }

        }

        /// <summary>
        /// On success, the stored selection strings are written before DialogResult is set and the
        /// close action is invoked.
        /// </summary>
        public void Save()
        {
            var messages = Validate();

            if (messages.Any())
            {
                ErrorOccurred?.Invoke(this, new MessageEventArgs("Wystąpiły błędy", messages));
                return;
            }
            // Built uncropped and without spaces, so "A, B" becomes "A,B", or just _Wszystkie when
            // the root is fully checked; both forms are what SetSelections reads back.
            DocumentTypesSelectionText = BuildDocumentTypesSelectionText(false).Replace(" ", "");
            // Lists only checked child names, never the root name, as a comma-separated string.
            DocumentTypesSelection = BuildDocumentTypesSelection();
            DialogResult = true;
            CloseDialogAction?.Invoke(true);
        }
        private List<DataFieldMessage> Validate()
        {
            // Numbers each message in order, so a second error is prefixed "2.".
            int errorCounter = 0;
            List<DataFieldMessage> result = new List<DataFieldMessage>();

            if (String.IsNullOrWhiteSpace(DocumentTypesSelectionText))
            {
                errorCounter++;
                result.Add(new DataFieldMessage(string.Format("{0}. Pole 'Typ dokumentu' nie może być puste", errorCounter), "", severity: MessageSeverity.Error));
            }

            DateTime dateFrom, dateTo;
            // The date-order check runs only when both period strings parse; if either fails to
            // parse, no period error is added.
            if (DateTime.TryParse(this.PeriodFrom, out dateFrom) && DateTime.TryParse(this.PeriodTo, out dateTo))
            {
                if (dateFrom > dateTo)
                {
                    errorCounter++;
                    result.Add(new DataFieldMessage(string.Format("{0}. Początek okresu nie może być późniejszy niż koniec okresu.", errorCounter), "", severity: MessageSeverity.Error));
                }
            }
            return result;
        }

        public void Cancel()
        {
            DialogResult = false;
            CloseDialogAction?.Invoke(false);
        }

        #endregion

        #region Private
        /// <summary>
        /// The command parameter names the drop-down being cancelled; only the document type list
        /// is handled, but the popup closes in every case.
        /// </summary>
        private void CancelDrop(string name)
        {
            if (name.Equals(nameof(DocumentTypesSelectionText)))
            {
                CancelTypes(DocumentsTypesSource, _originalDocumentsTypeSelections);
                DocumentTypesSelectionText = BuildDocumentTypesSelectionText();
            }

            ClosePopupAction.Invoke();
        }

        /// <param name="originalTypeSelections">Tablica odpowiadająca zaznaczeniom z source (używana jako kopia zapasowa, do przywrócenia zmian w Cancelu)</param>
        private void CancelTypes(ObservableCollection<SourceWithSelection> source, bool?[] originalTypeSelections)
        {
            // Relies on originalTypeSelections having at least as many entries as source, in the
            // same order.
            for (var i = 0; i < source.Count; i++)
            {
                source[i].IsSelected = originalTypeSelections[i];
            }
            var tempSource = source.ToList();
            source.Clear();
            source.AddRange(tempSource); //Wymuszenie odświeżenia widoku
        }

        /// <summary>
        /// Texts longer than 100 characters keep their first 100 and gain "...", giving 103
        /// characters; exactly 100 characters or null pass through unchanged.
        /// </summary>
        private static string CropText(string text)
        {
            if (text != null && text.Length > _maxTextLength)
            {
                text = text.Substring(0, _maxTextLength) + "...";
            }
            return text;
        }

        /// <summary>
        /// Mirror of CancelDrop: commits the live selections to the snapshot, refreshes the summary
        /// text and closes the popup.
        /// </summary>
        private void ApplyDrop(string name)
        {
            if (name.Equals(nameof(DocumentTypesSelectionText)))
            {
                ApplyTypes(DocumentsTypesSource, _originalDocumentsTypeSelections);
                DocumentTypesSelectionText = BuildDocumentTypesSelectionText();
            }

            ClosePopupAction.Invoke();
        }



        /// <param name="originalTypeSelections">Tablica odpowiadająca zaznaczeniom z source (używana jako kopia zapasowa, do przywrócenia zmian w Cancelu)</param>
        private void ApplyTypes(ObservableCollection<SourceWithSelection> source, bool?[] originalTypeSelections)
        {
            // Overwrites the snapshot array in place, so the next CancelDrop returns to this
            // applied state.
            for (var i = 0; i < source.Count; i++)
            {
                originalTypeSelections[i] = source[i].IsSelected;
            }
        }
        private string BuildDocumentTypesSelection()
        {
            var selectedDocTypes = DocumentsTypesSource
                    .Where(x => x.IsSelected.GetValueOrDefault() && !x.IsRoot);

            string selectedDocTypesString = String.Join("," , selectedDocTypes.Select(x => x.Name));
            return selectedDocTypesString;
        }
        /// <summary>
        /// If the root is fully checked (true, not null), only the root name is shown; otherwise
        /// the checked children are listed with ", ". Nothing checked yields an empty string, which
        /// Validate reports.
        /// </summary>
        private string BuildDocumentTypesSelectionText(bool cropText = true)
        {
            var mainItems = DocumentsTypesSource
                    .Where(x => x.IsRoot && x.IsSelected.GetValueOrDefault()).ToList();
            var subitems = DocumentsTypesSource
                    .Where(x => x.IsSelected.GetValueOrDefault() && !x.IsRoot).ToList();


            string textSelection = string.Empty;
            if (mainItems.Any())
            {
                textSelection = String.Join(", ", mainItems.Select(x => x.Name));
            }
            else
            {
                textSelection = String.Join(", ", subitems.Select(x => x.Name));
            }

            if (cropText)
            {
                textSelection = CropText(textSelection);
            }

            return textSelection;
        }

        #endregion

        #region Initialize

        private void Initialize()
        {
            _yearId = _dateProvider.GetCurrentYearId();
            // Must run before InitializeSources, which builds the selection list from these
            // definitions.
            _documentTypes = GetDocumentTypes();

            InitializeSources();
        }
        private List<DocumentDefinitionDTO> GetDocumentTypes()
        {
            // Without a logged-in user no document types are offered and the list stays empty
            // apart from the root.
            if (_loginService != null && _loginService.CurrentUser != null)
            {
                var userDocType = _documentDefinitionRepository.ReadDocumentDefinitionsForUser(_loginService.CurrentUser.Id).ToList();
                // Keeps only active definitions for the year whose shortcut is among those
                // assigned to the user.
                return _documentDefinitionRepository.ReadActiveDocumentDefinitions((short)_yearId).Where(x => userDocType.Contains(x.DocumentShortcut)).ToList();
            }
            return new List<DocumentDefinitionDTO>();
        }

        private void InitializeSources()
        {
            InitializeDocumentsTypes();

            var currentFinancialPeriod = GetCurrentFinancialPeriodTo();

            SourcePeriodFrom = _periodRepository.ReadAllPeriodsForDocuments(_yearId);
            SourcePeriodTo = _periodRepository.ReadAllPeriodsForDocuments(_yearId);
            // Defaults to the first listed period, or null when the year has none.
            PeriodFrom = SourcePeriodFrom.FirstOrDefault();
            PeriodTo = currentFinancialPeriod.ToString("yyyy-MM");
        }

        /// <summary>
        /// Default end period: the last day of the posting date's month when the posting date lies
        /// in the current financial year, e.g. a posting date in a 30-day month gives day 30 of
        /// that month.
        /// </summary>
        private DateTime GetCurrentFinancialPeriodTo()
        {
            var yearSet = _periodRepository.ReadFinancialYear((int)_dateProvider.GetCurrentYearId());
            var financialYearFromPostingDate = _periodRepository.ReadFinancialYearByDate(_dateProvider.GetCurrentPostingDate());
            DateTime currentMonth = _dateProvider.GetCurrentPostingDate();
            DateTime dateTo = new DateTime(currentMonth.Year, currentMonth.Month, DateTime.DaysInMonth(currentMonth.Year, currentMonth.Month));

            // When the posting date falls in no financial year or in a later one than the current
            // year, the current year's end date is used instead.
            if (financialYearFromPostingDate == null || yearSet.Id < financialYearFromPostingDate.Id)
            {
                dateTo = yearSet.EndDate;
            }
            else if (yearSet.Id > financialYearFromPostingDate.Id)
            {
                DateTime beginDate = yearSet.BeginDate;
                dateTo = new DateTime(beginDate.Year, beginDate.Month, DateTime.DaysInMonth(beginDate.Year, beginDate.Month));
            }

            return dateTo;
        }

        private void InitializeDocumentsTypes()
        {
            // The root item is created checked along with every child, so the initial summary text
            // is the root's name.
            DocumentsTypesSource.Add(new SourceWithSelection { Id = -1, Name = _Wszystkie, IsSelected = true, IsRoot = true });
            foreach (var item in _documentTypes)
            {
                // Children take the definition's shortcut as Name, and that Name is what
                // SetSelections and BuildDocumentTypesSelection match and emit.
                DocumentsTypesSource.Add(new SourceWithSelection { Id = item.Id, Name = item.DocumentShortcut, IsSelected = true, ParentId = -1 });
            }

            this.DocumentTypesSelectionText = BuildDocumentTypesSelectionText();
        }

        #endregion
    }


}
