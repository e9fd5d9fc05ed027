/*
 * Edits a single EDP entry in WPF and defines the event args that its save path raises.
 * SetEDPContext loads an EDPEntryCardIndexDTO into the properties and works out the period,
 * category, declaration pattern and read-only flags. It may also narrow the category tree for BOOR
 * or advance-payment entries. GetEDPEntry turns the edited state back into an EDPEntryDTO, which
 * is used for validation, for the contractor read-only check and for saving. SaveExecuted
 * validates, lets ValidationDone subscribers cancel, stores the last used category as a per-user
 * layout setting, updates the entry and then raises EditCancelled to close the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Common.Tools.Extensions;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.Common.Business.Interfaces.Dictionaries.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.Common.Interfaces.Validation;
using Prism.Commands;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.Users.Interfaces.Services;
using KeyValueDTO = Sage.PL.FK.Api.BusinessLayer.Entities.KeyValueDTO;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Sage.PL.FK.Api.Interfaces.Repositories.Declarations;
using Sage.PL.Common.Tools;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class EditEDPEntryViewModel : ViewModelValidationBase
    {
        private readonly IDateProvider _dateProvider;
        private readonly IPeriodRepository _periodRepository;
        private readonly IJPKV7DocumentAttributesUIService jpkV7DocumentAttributesUIService;
        private readonly IEDPCategoriesRepository _edpCategoryRepository;
        private readonly IDeclarationPatternsRepository _declarationPatternsRepository;
        private readonly IEDPEntriesService _edpEntriesService;
        private readonly ILoginService _loginService;
        private readonly IFkNavigator _fkNavigator;
        private readonly IContractorRepository _contractorRepository;
        private readonly IDocumentRepository _documentRepository;
        private readonly ICommonLayoutSettingsService _settingsService;
        private int categoryId;
        private bool isDeclarationCategory;
        private int declarationField;
        private string period;
        private FinancialYear periodYear;
        private string attrJpkV7Doc;
        private int? documentId;
        /// <summary>
        /// Holds the loaded settlement date and, with the next field, the loaded year flag.
        /// GetEDPEntry sends these in preference to the editable DateOfSettlementOrDisposal and
        /// SettledAfterAccYear, so user edits to those reach the DTO only when the loaded value was
        /// null.
        /// </summary>
        private DateTime? originalDateOfSettlementOrDisposal;
        private SettledAfterAccYearType? originalSettledAfterAccYear;
        /// <summary>
        /// Starts true and is recomputed each time DocumentId is assigned.
        /// </summary>
        private bool isReadOnlyDocumentNumber = true;
        private bool isReadOnlyContractor = true;
        /// <summary>
        /// Null until GetCategoryData fills it, unless SetIsEntryFromBOOR or SetEntryAdvancePayment
        /// has already replaced it with a narrower list.
        /// </summary>
        private List<HierarchicalDataDTO> sourceCategoryHierarhically;
        private bool isEntryFromBOOR;
        /// <summary>
        /// Caches the layout setting for the last selected category.
        /// RestoreLastUsedCategorySettings fills it, and SaveLastUsedCategorySettings reuses it to
        /// skip writes when the value has not changed.
        /// </summary>
        private CommonUserSetting categorySetting;

        public int EntryId { get; set; }

        public int CategoryId
        {
            get { return categoryId; }
            set
            {
                // Zero and the current value are ignored, so this setter can never clear the
                // category to 0, and assigning the same value again makes no repository calls.
                if (value != categoryId && value != 0)
                {
                    categoryId = value;
                    OnPropertyChanged();
                    // Declaration status must be known before ReloadDeclarationPatternId runs,
                    // because it returns 0 for non-declaration categories. Switching away from a
                    // declaration category also resets DeclarationField.
                    IsDeclarationCategory = _edpCategoryRepository.ReadEDPCategoryFromValue(CategoryId) == EDPCategory.Declaracja;
                    ReloadDeclarationPatternId();
                    
                    if (!IsDeclarationCategory)
                        DeclarationField = 0;
                }
            }
        }

        public bool IsDeclarationCategory
        {
            get { return isDeclarationCategory; }
            set
            {
                if (isDeclarationCategory != value)
                {
                    isDeclarationCategory = value;
                    OnPropertyChanged();
                }
            }
        }

        public int DeclarationPatternId { get; set; }

        private void ReloadDeclarationPatternId()
        {
            // PatternDate, when set, takes precedence over the period field; formatted as year and
            // month, it has the same shape as the period text. A non-declaration category or an
            // empty date gives 0 without a repository call.
            var patternDate = this.PatternDate?.ToString("yyyy-MM") ?? this.period;
            DeclarationPatternId = IsDeclarationCategory && !string.IsNullOrEmpty(patternDate) ? _declarationPatternsRepository.ReadDeclarationPatternIdForPeriod(_edpCategoryRepository.ReadDeclarationTypeCategory(this.categoryId), patternDate) : 0;
        }
        public int DeclarationField
        {
            get { return declarationField; }
            set
            {
                if (declarationField != value)
                {
                    declarationField = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Period
        {
            get { return period; }
            set
            {
                if (value != period)
                {
                    period = value;
                    OnPropertyChanged();
                    // The pattern depends on the period only while PatternDate is null.
                    ReloadDeclarationPatternId();
                }
            }
        }

        public FinancialYear PeriodYear
        {
            get { return periodYear; }
            set
            {
                periodYear = value;
                // Raises SourcePeriod rather than PeriodYear, so the period list refreshes; that
                // list is recomputed from PeriodYear on every read.
                OnPropertyChanged("SourcePeriod");
            }
        }

        public List<FinancialYear> SourceYear
        {
            get
            {
                // Queries the repository on every read; a null result becomes an empty list.
                return (List<FinancialYear>) _periodRepository.ReadAllFinancialYears() ?? new List<FinancialYear>();
                
            }
        }

        public List<string> SourcePeriod
        {
            get
            {
                // Without a selected year, the current year id is used.
                var periodDate = (PeriodYear != null) ? PeriodYear.Id : _dateProvider.GetCurrentYearId();
                var allPeriod = _periodRepository.ReadAllPeriodsForDocuments((int) periodDate);

                return allPeriod;
            }
        }

        public List<KeyValueDTO> SettledAfterAccYearItems
        {
            get
            {
                // A new list is built on each read; Id 0 has an empty name, and Ids 1 and 2 are
                // the two selectable values.
                return new List<KeyValueDTO>()
                {
                    new KeyValueDTO() {Id = 0, Name = ""},
                    new KeyValueDTO() {Id = 1, Name = "w trakcie roku podatkowego"},
                    new KeyValueDTO() {Id = 2, Name = "po roku podatkowym"}
                };
            }
        }

        public decimal Amount { get; set; }

        public double? AutomaticallyCalculatedAmount { get; set; }

        public string CalculatedAmountString
        {
            get
            {
                // Returns null when there is no automatic amount. Otherwise the value is formatted
                // with the current culture's number format and two decimals, e.g. 1234.5 shows as
                // 1,234.50 under an English culture.
                if (AutomaticallyCalculatedAmount == null) return null;
                return AutomaticallyCalculatedAmount.Value.ToString("N");
            }
        }

        public DateTime? OperationDate { get; set; }

        public string Description { get; set; }

        public string AttrJpkV7Doc
        {
            get { return attrJpkV7Doc; }
            set
            {
                attrJpkV7Doc = value;
                OnPropertyChanged();
            }
        }

        public EDPStatus StatusId { get; set; }

        public string Status { get; set; }

        public int? DocumentId
        {
            get { return documentId; }
            set
            {
                documentId = value;
                // SettlementId is read here, so it must already be set when DocumentId is
                // assigned; a positive document id or settlement id locks the number. Only the
                // lock flag raises a change notification, not DocumentId itself.
                IsReadOnlyDocumentNumber = ((documentId != null && documentId > 0) || (SettlementId != null && SettlementId > 0));
            }
        }

        public short? DocumentYearId { get; set; }

        public DateTime? DocumentDate { get; set; }

        public string DocumentNumber { get; set; }

        public int? ContractorId { get; set; }

        public string ContractorName { get; set; }

        public string ContractorNIP { get; set; }

        public string Account { get; set; }

        public DateTime? DeadlinePaymentDate { get; set; }
        public DateTime? DateOfSettlementOrDisposal { get; set; }

        public SettledAfterAccYearType? SettledAfterAccYear { get; set; }

        public DateTime? CreationDate { get; set; }

        public DateTime? PatternDate { get; set; }

        public string Login { get; set; }

        public List<KeyValueDTO> SourceCategory
        {
            get
            {
               // BOOR entries may pick only categories with ids 20 to 23 inclusive; the list is
               // read from the repository again on every access.
               if (IsEntryFromBOOR)
                    return _edpCategoryRepository.ReadAllEDPEntryCategory().Where(x => x.Id >= 20 && x.Id <= 23).ToList();
                else
                    return _edpCategoryRepository.ReadAllEDPEntryCategory();
            }
        }

        public List<HierarchicalDataDTO> SourceCategoryHierarhically
        {
            get
            {
                return sourceCategoryHierarhically;
            }
        }

        public int? IdForSettlement { get; set; }
        public int? SettlementId { get; set; }

        public bool IsReadOnlyDocumentNumber
        {
            get { return isReadOnlyDocumentNumber; }
            set
            {
                isReadOnlyDocumentNumber = value;
                OnPropertyChanged();
            }
        }

        public bool IsReadOnlyContractor
        {
            get { return isReadOnlyContractor; }
            set
            {
                isReadOnlyContractor = value;
                OnPropertyChanged(nameof(IsReadOnlyContractor));
            }
        }

        public bool IsEntryFromBOOR
        {
            get { return isEntryFromBOOR; }
            set
            {
                isEntryFromBOOR = value;
                OnPropertyChanged(nameof(IsEntryFromBOOR));
            }
        }

        /// <summary>
        /// Set from the saved layout setting at construction, used as the fallback category in
        /// SetEDPContext and stored again on save.
        /// </summary>
        public int LastUsedCategory { get; set; }

        public ICommand SetJPK_V7AttributesCommand { get; set; }

        public ICommand ChooseContractorCommand { get; set; }

        public ICommand ClearContractorCommand { get; set; }

        public ICommand CancelEditCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public EditEDPEntryViewModel(
            IJPKV7DocumentAttributesUIService jpkV7DocumentAttributesUIService,
            IEDPCategoriesRepository edpCategoryRepository,
            IPeriodRepository periodRepository,
            IDateProvider dateProvider,
            IDeclarationPatternsRepository declarationPatternsRepository,
            IEDPEntriesService edpEntriesService,
            ILoginService loginService,
            IFkNavigator fkNavigator,
            IContractorRepository contractorRepository,
            IDocumentRepository documentRepository,
            ICommonLayoutSettingsService settingsService)
        {
            this.jpkV7DocumentAttributesUIService = jpkV7DocumentAttributesUIService;
            _periodRepository = periodRepository;
            _dateProvider = dateProvider;
            _edpCategoryRepository = edpCategoryRepository;
            _declarationPatternsRepository = declarationPatternsRepository;
            _edpEntriesService = edpEntriesService;
            _loginService = loginService;
            _fkNavigator = fkNavigator;
            _contractorRepository = contractorRepository;
            _documentRepository = documentRepository;
            _settingsService = settingsService;

            // InitializeComponent reads the saved category through _loginService and
            // _settingsService, so it must run after those fields are assigned.
            InitializeComponent();

            // The hierarchical category list loads in the background, so
            // SourceCategoryHierarhically can still be null right after construction; a list
            // that SetEDPContext assigned first is kept.
            Task.Run(() =>
            {
                GetCategoryData();
            });
        }

        private void GetCategoryData()
        {
            // The ??= keeps a list that SetEDPContext has already set; the change notification is
            // raised from the background thread either way.
            this.sourceCategoryHierarhically ??= _edpCategoryRepository.ReadAllEDPCategoriesHierarchically();
            OnPropertyChanged(nameof(SourceCategoryHierarhically));
        }

        /// <summary>
        /// Wires each command to its handler and restores the saved category, which needs a
        /// logged-in user.
        /// </summary>
        private void InitializeComponent()
        {
            SetJPK_V7AttributesCommand = new DelegateCommand(SetJPK_V7Attributes);
            ChooseContractorCommand = new DelegateCommand(ChooseContractor);
            ClearContractorCommand = new DelegateCommand(ClearContractor);
            CancelEditCommand = new DelegateCommand(CancelEditExecuted);
            SaveCommand = new DelegateCommand(SaveExecuted);
            LastUsedCategory = RestoreLastUsedCategorySettings();
        }

        private void SetJPK_V7Attributes()
        {

            // The dialog receives the current attribute text by reference, with null turned into
            // an empty string; whatever the dialog leaves there becomes the new AttrJpkV7Doc.
            string attributes = AttrJpkV7Doc ?? string.Empty;
            jpkV7DocumentAttributesUIService.ShowMultiSelectDialog(ref attributes, "", "", false);
            AttrJpkV7Doc = attributes;
        }

        public void ChooseContractor()
        {
            // Passes 0 when no contractor is chosen; the navigator calls SetContractor with the
            // picked id, and cancelling does nothing.
            _fkNavigator.ChoseContractor(this, ContractorId ?? 0, SetContractor, () => { });
        }

        private void SetContractor(int id)
        {
            // An id that the repository cannot resolve leaves the current contractor untouched.
            var contractor = _contractorRepository.ReadContractor(id);
            if (contractor != null)
            {
                SetContractor(contractor);
            }
        }

        private void SetContractor(Contractor contractor)
        {
            ContractorId = contractor.Id;

            // Contractors flagged Vies use the EU evidence number and all others the domestic one;
            // in both cases PESEL is used when that number is empty.
            ContractorNIP = contractor.Vies
                ? !string.IsNullOrEmpty(contractor.EvidenceNumberUE) ? contractor.EvidenceNumberUE : contractor.PESEL
                : !string.IsNullOrEmpty(contractor.EvidenceNumber) ? contractor.EvidenceNumber : contractor.PESEL;

            ContractorName = contractor.Name;
            // The contractor fields are auto-properties, so their notifications are raised by
            // hand; ContractorId gets none.
            OnPropertyChanged(nameof(ContractorNIP));
            OnPropertyChanged(nameof(ContractorName));
        }

        public void ClearContractor()
        {
            ContractorId = null;
            ContractorNIP = null;
            ContractorName = null;
            OnPropertyChanged(nameof(ContractorNIP));
            OnPropertyChanged(nameof(ContractorName));
        }

        public event EventHandler EditCancelled;

        /// <summary>
        /// Also serves as the close signal after a successful save; the event args passed are null.
        /// </summary>
        public void CancelEditExecuted()
        {
            EditCancelled.Invoke(this, null);
        }

        public void SaveExecuted()
        {
            // ValidationDone subscribers may set Cancelled on the args to stop the save. With no
            // subscriber, the entry is saved whatever the validation result.
            var args = new ValidationResultEventArgs(Validate());
            var validationResultEventArgs = args;
            ValidationDone?.Invoke(this, validationResultEventArgs);
            if (!validationResultEventArgs.Cancelled)
            {
                // The stored category is LastUsedCategory, not CategoryId; the editor is closed
                // only after Update returns.
                SaveLastUsedCategorySettings(this.LastUsedCategory);
                Save();
                CancelEditExecuted();
            }
        }

        private void SetIsContractorReadOnly()
        {
            // The service decides from the full DTO, so this must run after every context field is
            // loaded.
            EDPEntryDTO entry = GetEDPEntry();
            this.IsReadOnlyContractor = this._edpEntriesService.IsContractorReadOnly(entry);
        }

        private void SetIsEntryFromBOOR()
        {
            // An entry with a positive settlement id and no document counts as BOOR, and its
            // category tree is replaced by the BOOR group. Nothing here ever resets the flag to
            // false.
            if((this.DocumentId == null || this.DocumentId == 0) && (this.SettlementId != null && this.SettlementId > 0))
            {
                this.IsEntryFromBOOR = true;
                this.sourceCategoryHierarhically = _edpCategoryRepository.ReadEDPCategoriesFromParent(CategoryGroups.BOOR);
            }
        }

        private void SetEntryAdvancePayment(EDPEntryCardIndexDTO context)
        {
            // A missing declaration id or field becomes 0 for the lookup.
            var declarationId = context.DeclarationId == null ? 0 : context.DeclarationId.Value;
            var declarationField = context.DeclarationField == null ? 0 : context.DeclarationField.Value;

            // Only categories whose declaration type is Count_P9R or Count_P9S are affected; the
            // category used is the one assigned earlier in SetEDPContext.
            if(_edpCategoryRepository.ReadDeclarationTypeCategory(this.categoryId)  == DeclarationType.Count_P9R ||
            _edpCategoryRepository.ReadDeclarationTypeCategory(this.categoryId) == DeclarationType.Count_P9S)
            {
                var declarationPatternField = _declarationPatternsRepository.ReadDeclarationField(declarationId, declarationField);

                if (declarationPatternField == null) return;
                // NUL characters become spaces and the text is trimmed, so padded or blank
                // ExtendedProperties count as empty and leave the entry unchanged.
                if (!string.IsNullOrEmpty((declarationPatternField.ExtendedProperties ?? "").Replace('\0', ' ').Trim()))
                {
                    // Narrows the tree to the categories named in the XML and takes the entry off
                    // declaration handling. A single candidate is selected at once, and the
                    // CategoryId setter then recomputes IsDeclarationCategory and the pattern id.
                    this.sourceCategoryHierarhically = _edpCategoryRepository.ReadEDPCategoryFromValues(GetExtendedProperties(declarationPatternField.ExtendedProperties));
                    this.DeclarationField = 0;
                    this.IsDeclarationCategory = false;
                    if(this.sourceCategoryHierarhically.Count == 1)
                    {
                        this.CategoryId = this.sourceCategoryHierarhically[0].ID;
                    }
                }
            }
        }
        private List<string> GetExtendedProperties(string extendedProperties)
        {
            // NUL characters are replaced before parsing, and each EDPCategory element at any
            // depth contributes its text. For example,
            // <c><EDPCategory>7</EDPCategory><EDPCategory>9</EDPCategory></c> yields "7" and "9".
            // Malformed XML makes XDocument.Parse throw.
            return XDocument.Parse(extendedProperties.Replace('\0', ' ')).Descendants("EDPCategory").ToList().Select(element => element.Value).ToList();
        }

        public ValidationResult Validate()
        {
            // Validates the state as GetEDPEntry builds it, including the posting date and user
            // that it fills in.
            return _edpEntriesService.Validate(GetEDPEntry());
        }

        public event EventHandler<ValidationResultEventArgs> ValidationDone;

        private int GetCategoryForDrop(int idx)
        {
            // Index 0 maps to category 0; any other index is a declaration pattern id, whose
            // declaration type is mapped to its category.
            return idx == 0 ? 0 : _edpCategoryRepository.ReadCategoryFromDeclarationType(_declarationPatternsRepository.ReadDeclarationType(idx));
        }

        public void Save()
        {
            EDPEntryDTO entry = GetEDPEntry();

            // An entry in status WpisDoZeznania is saved as Oczekujacy; entries in any other
            // status are saved unchanged.
            if (entry.StatusId == EDPStatus.WpisDoZeznania)
            {
                entry.StatusId = EDPStatus.Oczekujacy;
            }

            _edpEntriesService.Update(entry);
        }
        public void SetEDPContext(EDPEntryCardIndexDTO context, DateTime? paymentDate = null, DateTime? patternDate = null)
        {
            #region context
            EntryId = context.Id;
            // The period field is set directly, which bypasses the Period setter and its pattern
            // reload; the pattern id is recomputed later when CategoryId is assigned. The "yyy"
            // format still prints a four-digit year in full.
            if (context.PeriodDate != null)
            {
                period = Convert.ToDateTime(context.PeriodDate).ToString("yyy-MM");
                PeriodYear = _periodRepository.ReadFinancialYearByDate(context.PeriodDate.Value);

                // The date lies outside every financial year the repository resolves, so the
                // borders of year 0 decide what happens.
                if (PeriodYear == null)
                {
                    Tuple <DateTime, DateTime> borders = _periodRepository.ReadPeriodsBordersForYear(0);

                    // Assigned to the field, so SourcePeriod is not notified; a date before Item1
                    // maps to financial year 0, and any other date to null.
                    periodYear = context.PeriodDate.Value < borders.Item1 
                        ? _periodRepository.ReadFinancialYear(0) 
                        : null;
                    
                    // The period text is kept only when the date falls in the same month and year
                    // as Item1.
                    if (context.PeriodDate.Value.Month != borders.Item1.Month || context.PeriodDate.Value.Year != borders.Item1.Year)
                        period = string.Empty;
            }
            }
            else
            {
                // Without a period date, the period is empty and the current financial year is
                // selected.
                period = "";
                PeriodYear = _periodRepository.ReadFinancialYear((int) _dateProvider.GetCurrentYearId());
            }
            // Needed because period was written to the field rather than through its setter.
            OnPropertyChanged(nameof(Period));
            Amount = context.Amount;
            AutomaticallyCalculatedAmount = context.AutomaticallyCalculatedAmount;
            DeclarationField = context.DeclarationField ?? 0;
            // PatternDate must be set before CategoryId, so that the pattern lookup triggered by
            // the CategoryId setter uses it.
            PatternDate = patternDate;
            // For context category 11, the category is derived from the declaration pattern's
            // type.
            CategoryId = context.CategoryId == 11
                ? GetCategoryForDrop(context.DeclarationId ?? 0)
                : context.CategoryId ?? 0;
            // The setter ignores 0, so this tests the value categoryId already held. On a fresh
            // instance with no context category, the saved last used category is applied.
            if (CategoryId == 0)
            {
                CategoryId = LastUsedCategory;
            }
            Status = context.Status;
            StatusId = (EDPStatus)context.StatusId;
            Account = context.Account;
            Description = context.Description;
            DocumentYearId = context.YearId;
            IdForSettlement = context.IdForSettlement;
            OperationDate = context.OperationDate;
            CreationDate = context.CreationDate;
            DocumentNumber = context.DocumentNumber;
            Login = context.LoginName;
            // SettlementId comes before DocumentId because the DocumentId setter reads it to set
            // IsReadOnlyDocumentNumber.
            SettlementId = context.SettlementId;
            DocumentId = context.DocumentId;
            DocumentDate = context.DocumentDate;
            ContractorId = context.ContractorId;
            ContractorName = context.ContractorName;
            ContractorNIP = context.ContractorNIP;
            DeadlinePaymentDate = context.DeadlinePaymentDate;
            originalDateOfSettlementOrDisposal = context.DateOfSettlementOrDisposal;
            originalSettledAfterAccYear = context.SettledAfterAccYear == null
                ? (SettledAfterAccYearType?) null
                : (SettledAfterAccYearType?) context.SettledAfterAccYear.GetValueOrDefault();

            // Applies to WpisDoZeznania entries outside the two excluded categories. The
            // settlement date and its year flag are hidden when the payment date, or the period
            // date if no payment date is given, is earlier than the stored settlement date. If
            // both of those dates are null, the comparison is false and the stored values are
            // shown.
            if (StatusId == EDPStatus.WpisDoZeznania && !categoryId.Equals((int)EDPCategory.Zapiskipomocnicze) && !categoryId.Equals((int)EDPCategory.Wyrejestrowanie))
            {
                if(originalDateOfSettlementOrDisposal != null && (paymentDate ?? context.PeriodDate) < context.DateOfSettlementOrDisposal)
                {
                    DateOfSettlementOrDisposal = null;
                    SettledAfterAccYear = null;
                }
                else
                {
                    DateOfSettlementOrDisposal = originalDateOfSettlementOrDisposal;
                    SettledAfterAccYear = originalSettledAfterAccYear;
                }
                AutomaticallyCalculatedAmount = context.AutomaticallyCalculatedAmount;
                AttrJpkV7Doc = context.AttrJpkV7Doc;
            }
            else
            {
                DateOfSettlementOrDisposal = originalDateOfSettlementOrDisposal;
                SettledAfterAccYear = originalSettledAfterAccYear;
                AutomaticallyCalculatedAmount = context.AutomaticallyCalculatedAmount;
                AttrJpkV7Doc = context.AttrJpkV7Doc;

            }
            // Order matters: the BOOR check may replace the category tree, the contractor check
            // needs every field above, and the advance-payment step may narrow the tree again and
            // change the category.
            SetIsEntryFromBOOR();
            SetIsContractorReadOnly();
            SetEntryAdvancePayment(context);

            #endregion
        }

        /// <summary>
        /// Builds the DTO from the current state for validation, the contractor check and saving;
        /// the Period text, such as year and month, is parsed as the first day of that month.
        /// </summary>
        private EDPEntryDTO GetEDPEntry()
        {
            // CreationDate is the current posting date rather than the loaded CreationDate, and
            // UserId comes from the logged-in user. For the settlement date and year flag, a
            // loaded null sends the user's choice, while a loaded value is sent whatever was
            // chosen.
            return new EDPEntryDTO
            {
                Id = EntryId,
                PeriodDate = !String.IsNullOrEmpty(Period) ? Convert.ToDateTime(Period) : (DateTime?) null,
                Amount = System.Convert.ToDouble(Amount),
                AutomaticallyCalculatedAmount = AutomaticallyCalculatedAmount,
                CategoryId = _edpCategoryRepository.ReadEDPCategoryFromValue(categoryId),
                DeclarationId = DeclarationPatternId,
                DeclarationField = _declarationPatternsRepository.ConvertDeclarationField(DeclarationField, true),
                StatusId = StatusId,
                Account = Account,
                Description = Description,
                YearId = DocumentYearId,
                DocumentId = DocumentId,
                IdForSettlement = IdForSettlement,
                OperationDate = OperationDate,
                CreationDate = _dateProvider.GetCurrentPostingDate(),
                DocumentNumber = DocumentNumber,
                UserId = _loginService.CurrentUser.Id,
                SettlementId = SettlementId,
                DocumentDate = DocumentDate,
                ContractorId = ContractorId,
                ContractorName = ContractorName,
                ContractorNIP = ContractorNIP,
                DeadlinePaymentDate = DeadlinePaymentDate,
                DateOfSettlementOrDisposal = originalDateOfSettlementOrDisposal ?? DateOfSettlementOrDisposal,
                SettledAfterAccYear = originalSettledAfterAccYear != null
                    ? (byte?) originalSettledAfterAccYear.GetValueOrDefault()
                    : (byte?) SettledAfterAccYear,
                AttrJpkV7Doc = AttrJpkV7Doc
            };
        }

        public void SaveLastUsedCategorySettings(int category)
        {
            // Nothing is stored without a logged-in user.
            if (_loginService.CurrentUser == null)
                return;
            string newCategoryValue = category.ToString();
            // The first save creates the setting for the current user; later saves write only when
            // the value has changed.
            if (this.categorySetting == null)
            {
                this.categorySetting = new CommonUserSetting()
                {
                    App = "FKF",
                    Irremovable = false,
                    LastUsed = true,
                    SettingKey = "LastSelectedCategory",
                    SettingName = "EditEDPEntry",
                    UserId = _loginService.CurrentUser.Id,
                    Value = newCategoryValue
                };
            }
            else
            {
                if (categorySetting.Value == newCategoryValue)
                    return;
                else
                    categorySetting.Value = newCategoryValue;
            }

            _settingsService.SaveLayoutSetting(this.categorySetting);
        }
        public int RestoreLastUsedCategorySettings()
        {
            // The repository is consulted only when no setting is cached or its value is empty. A
            // missing setting yields 0, and a non-numeric value makes int.Parse throw.
            if (this.categorySetting == null || this.categorySetting.Value == "")
                this.categorySetting = _settingsService.ReadLayoutSetting(
                               "FKF", "LastSelectedCategory", "EditEDPEntry", _loginService.CurrentUser.Id);

            return int.Parse(this.categorySetting?.Value ?? "0");
        }

    }


    /// <summary>
    /// Carries a validation result to ValidationDone handlers; Cancelled starts false, and a
    /// handler sets it to stop SaveExecuted from saving.
    /// </summary>
    public class ValidationResultEventArgs : EventArgs
    {

        public ValidationResultEventArgs(ValidationResult result)
        {
            Result = result;
            Cancelled = false;
        }

        public ValidationResult Result { get; set; }

        public bool Cancelled { get; set; }
    }
}
