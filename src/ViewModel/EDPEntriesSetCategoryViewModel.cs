/*
 * Lets the user choose an EDP category for selected accounting records, then turns those records
 * into EDP entries. The constructor restores the last used category from per-user layout settings
 * and loads the category tree on a background task. A caller sets AccountingRecordsID and calls
 * ValidateAndSaveEDPEntries, which fills EDPEntryDTOList and validates it without storing
 * anything. The caller then calls SaveEDPEntriesFromAccountingRecords, which creates the entries,
 * records telemetry for certain categories and opens the entries card index filtered to them. The
 * categorySetting field caches the settings record shared by the restore and save methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Users.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class EDPEntriesSetCategoryViewModel : ViewModelValidationBase
    {
        private readonly IEDPCategoriesRepository _edpCategoryRepository;
        private readonly IEDPEntriesFromAccountingRecordsService _eDPEntriesAccountingRecordsInsertService;
        private readonly ICardIndexFormsNavigator _cardIndexFormsNavigator;
        private readonly ILoginService _loginService;
        private readonly ICommonLayoutSettingsService _settingsService;
        private readonly ITelemetryService _telemetryService;
        private int categoryId;
        private List<HierarchicalDataDTO> sourceCategoryHierarhically;
        private bool isDeclarationCategory;
        private int declarationField;
        private CommonUserSetting categorySetting;

        public List<int> AccountingRecordsID { get; set; }
        public List<EDPEntryDTO> EDPEntryDTOList { get; set; }

        public int CategoryId
        {
            get => categoryId;
            set
            {
                // Because categoryId starts at 0, restoring a saved 0 leaves this setter idle, so
                // IsDeclarationCategory stays false and no repository lookup happens.
                if (value != categoryId)
                {
                    categoryId = value;
                    OnPropertyChanged(nameof(CategoryId));
                    // A changed category is looked up again in the repository, and only
                    // TaxAdvancePayment counts as a declaration category. Any other choice resets
                    // DeclarationField to 0.
                    IsDeclarationCategory = _edpCategoryRepository.ReadEDPCategoryFromValue(CategoryId) ==
                        EDPCategory.TaxAdvancePayment;

                    if(!isDeclarationCategory)
                        DeclarationField = 0;
                }
            }
        }

        /// <summary>
        /// Null until GetCategoryData finishes on its background task. The change notification
        /// raised there tells bindings that the list has arrived.
        /// </summary>
        public List<HierarchicalDataDTO> SourceCategoryHierarhically => sourceCategoryHierarhically;

        public bool IsDeclarationCategory
        {
            get => isDeclarationCategory;
            set
            {
                if (isDeclarationCategory != value)
                {
                    isDeclarationCategory = value;
                    OnPropertyChanged(nameof(IsDeclarationCategory));
                }
            }
        }

        /// <summary>
        /// Passed to both entry preparation and tax advance validation. The CategoryId setter keeps
        /// it at 0 for non-declaration categories.
        /// </summary>
        public int DeclarationField
        {
            get => declarationField;
            set
            {
                if (declarationField != value)
                {
                    declarationField = value;
                    OnPropertyChanged(nameof(DeclarationField));
                }
            }
        }

        public int LastUsedCategory { get; set; }

        public EDPEntriesSetCategoryViewModel(IEDPCategoriesRepository edpCategoryRepository,
            IEDPEntriesFromAccountingRecordsService eDPEntriesAccountingRecordsInsertService,
            ICardIndexFormsNavigator cardIndexFormsNavigator, ILoginService loginService,
            ICommonLayoutSettingsService settingsService, ITelemetryService telemetryService)
        {
            this._edpCategoryRepository = edpCategoryRepository;
            this._eDPEntriesAccountingRecordsInsertService = eDPEntriesAccountingRecordsInsertService;
            this._cardIndexFormsNavigator = cardIndexFormsNavigator;
            this._loginService = loginService;
            this._settingsService = settingsService;
            this._telemetryService = telemetryService;
            InitializeComponent();

            // Fire-and-forget: the constructor returns before the categories are read.
            Task.Run(() => { GetCategoryData(); });

        }

        /// <summary>
        /// Runs before the category list loads, so CategoryId can be set while
        /// SourceCategoryHierarhically is still null.
        /// </summary>
        private void InitializeComponent()
        {
            LastUsedCategory = RestoreLastUsedCategorySettings();
            CategoryId = LastUsedCategory;
        }

        private void GetCategoryData()
        {
            sourceCategoryHierarhically = _edpCategoryRepository.ReadAllEDPCategoriesHierarchically();
            OnPropertyChanged(nameof(SourceCategoryHierarhically));
        }

        /// <summary>
        /// Function that set data to filter cardindex with this data
        /// </summary>
        /// <returns></returns>
        private string GetCardIndexFilter()
        {
            // EDPEntryDTOList must hold at least one entry. With none, each builder is empty,
            // Length - 1 is -1 and ToString throws.
            StringBuilder cardIndexStringFilter = new StringBuilder();
            StringBuilder documentID = new StringBuilder();
            StringBuilder yearID = new StringBuilder();
            StringBuilder column3 = new StringBuilder();

            foreach (var dto in EDPEntryDTOList)
            {
                documentID.Append($"{dto.DocumentId},");
                yearID.Append($"{dto.YearId},");
                column3.Append($"{dto.IdForSettlement},");
            }
            // Each value is followed by a comma, so the last character is cut off. Example:
            // DocumentId 5 and 7, YearId 2 and 2, and IdForSettlement 10 and 11 give
            // "([DocumentId] IN (5,7) AND [YearId] IN (2,2) AND [IdForSettlement] IN (10,11))".
            var documentIDWithoutLastComa = documentID.ToString(0, documentID.Length - 1);
            var yearIDWithoutLastComa = yearID.ToString(0, yearID.Length - 1);
            var column3WithoutLastComa = column3.ToString(0, column3.Length - 1);

            // Each column is tested against its own list, so the filter matches any row whose
            // three values each appear in the lists, not only the exact triples of the created
            // entries.
            return  cardIndexStringFilter
                .AppendFormat("([DocumentId] IN ({0}) AND [YearId] IN ({1}) AND [IdForSettlement] IN ({2}))", documentIDWithoutLastComa, yearIDWithoutLastComa, column3WithoutLastComa).ToString();
        }

        /// <summary>
        /// Set EDP objects, and validation of accounting record
        /// </summary>
        /// <returns></returns>
        public EDPDeclarationValidationResult ValidateAndSaveEDPEntries()
        {
            // Order matters: validation reads EDPEntryDTOList, which this call fills from
            // AccountingRecordsID, categoryId and declarationField.
            GetEDPEntries();
            return  ValidateAccountingRecords();
        }

        /// <summary>
        /// Insert edp entries
        /// </summary>
        public void SaveEDPEntriesFromAccountingRecords()
        {
            // The filter is built from the prepared list before insertion. Telemetry then looks at
            // the first entry only.
            var cardIndexFilter = GetCardIndexFilter();
            _eDPEntriesAccountingRecordsInsertService.CreateEDPEntries(EDPEntryDTOList);
            if (RecognizeEDPEstonianCIT(EDPEntryDTOList.FirstOrDefault()))
            {
                SaveEstonianCitTelemetry(EDPEntryDTOList.FirstOrDefault());
            }

            OpenEDPEntryViewWithCardIndexFilter(cardIndexFilter);
        }

        /// <summary>
        /// Generate list of EDPEntryDTO object
        /// </summary>
        public void GetEDPEntries()
        {
            // Replaces the list on each call. It reads the backing fields, so it uses whatever
            // CategoryId and DeclarationField hold at that moment.
            EDPEntryDTOList = _eDPEntriesAccountingRecordsInsertService.PrepareEDPEntriesBasedOnAccountingRecords(AccountingRecordsID, categoryId, declarationField);
        }

        /// <summary>
        /// Open EDPEntry page with const filter, result of edp entry creation
        /// </summary>
        /// <param name="cardIndexStringFilter"></param>
        private void OpenEDPEntryViewWithCardIndexFilter(string cardIndexStringFilter)
        {
            // Opens the entries card index as an edit form with FilterString preset to the
            // identifiers of the new entries.
            var options = new OpenEditFormArgs("EdpEntriesCardIndexView", FormState.EditForm);
            options.FilterString = cardIndexStringFilter;
            _cardIndexFormsNavigator.OpenForm(options);
        }


        /// <summary>
        /// We need to check in this function if the selected accounting records can be inserted into the edp entries
        /// </summary>
        /// <returns></returns>
        public EDPDeclarationValidationResult ValidateAccountingRecords()
        {
            // A group node or the unset value 0 cannot hold entries, so either one yields
            // IncorrectCategory before any other check.
            if (_edpCategoryRepository.IsCategoryGroup(categoryId) || categoryId == 0)
            {
                return EDPDeclarationValidationResult.IncorrectCategory;
            }

            // Only the tax advance payment category needs deeper checks, which are passed to the
            // service along with the declaration field. All other leaf categories pass.
            if (_edpCategoryRepository.ReadEDPCategoryFromValue(categoryId) ==
                EDPCategory.TaxAdvancePayment)
            {
                return _eDPEntriesAccountingRecordsInsertService.ValidateEDPEntries(EDPEntryDTOList, declarationField);
            }

            return EDPDeclarationValidationResult.Correct;
        }
        /// <summary>
        /// Saves telemetry data if added one EDP E-CIT Entry
        /// </summary>
        private void SaveEstonianCitTelemetry(EDPEntryDTO dto)
        {
            // Any exception from building or sending telemetry is swallowed, so it cannot stop the
            // card index from opening afterwards.
            try
            {
                var addingMethod = "Zapisy";
                // CategoryId.Value is read without a check of its own. The only caller reaches
                // here after RecognizeEDPEstonianCIT has confirmed HasValue.
                IDictionary<string, string> telemetryDataDictionary = new Dictionary<string, string>() { { "Source", addingMethod }, { "Category", GetDescriptionFromEnumValue(dto.CategoryId.Value) } };
                _telemetryService.TrackPageView("Dodawanie wpisu EDP", telemetryDataDictionary);
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Check which category was selected and answer
        /// </summary>
        private bool RecognizeEDPEstonianCIT(EDPEntryDTO dto)
        {
            var isECIT = false;

            // A null category returns false. Otherwise the category must be one of the six listed
            // to count.
            if (dto.CategoryId.HasValue)
            {
                if (dto.CategoryId == EDPCategory.TaxAdvanceCitStarted ||
                    dto.CategoryId == EDPCategory.TaxCitIncome ||
                    dto.CategoryId == EDPCategory.TaxCitReversal ||
                    dto.CategoryId == EDPCategory.TaxIncomeAdvanceReversalWithoutDeductionsAndReliefs ||
                    dto.CategoryId == EDPCategory.TaxCitStarted ||
                    dto.CategoryId == EDPCategory.TaxAdvancePaymentEnd)
                {
                    isECIT = true;
                }
            }

            return isECIT;
        }
        /// <summary>
        /// Convert enum to description
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetDescriptionFromEnumValue(Enum value)
        {
            // Finds the enum member's field by name and takes its DescriptionAttribute. A member
            // without one falls back to its name.
            var attribute = value.GetType().GetField(value.ToString())
            .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
            .SingleOrDefault() as System.ComponentModel.DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }
        public void SaveLastUsedCategorySettings(int category)
        {
            // Nothing is saved without a logged-in user.
            if (_loginService.CurrentUser == null)
                return;

            var catValue = category.ToString();
            // The first save builds a new settings record for the current user. Later saves reuse
            // it and write only when the value differs; for example, saving 12 twice stores it
            // once.
            if (categorySetting == null)
            {
                categorySetting = new CommonUserSetting()
                {
                    App = "FKF",
                    Irremovable = false,
                    LastUsed = true,
                    SettingKey = "LastSelectedCategory",
                    SettingName = "EDPEntriesSetCategory",
                    UserId = _loginService.CurrentUser.Id,
                    Value = catValue
                };
            }
            else
            {
                if (categorySetting.Value == catValue)
                    return;
                categorySetting.Value = catValue;
            }
            _settingsService.SaveLayoutSetting(categorySetting);
        }

        public int RestoreLastUsedCategorySettings()
        {
            // Reads from the settings service only when nothing is cached or the cached value is
            // empty. A missing record gives 0, and a stored value that is not an integer makes
            // int.Parse throw.
            if (categorySetting == null || categorySetting.Value == "")
            { 
                categorySetting =
                    _settingsService.ReadLayoutSetting("FKF", "LastSelectedCategory", "EDPEntriesSetCategory", _loginService.CurrentUser.Id);
            }
            return int.Parse(categorySetting?.Value ?? "0");
        }
    }
}
