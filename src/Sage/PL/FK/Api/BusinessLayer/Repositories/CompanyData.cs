using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Dane firmy czytane przez repozytoria FK: lata obrachunkowe, waluty, bieżący rok, data księgowania, plan kont, zapisy i bilanse otwarcia,
    /// nazwy kont, konta niepodatkowe, pola deklaracji, deklaracje, wpisy EDP i kontrahenci
    /// </summary>
    public class CompanyData
    {
        /// <summary>
        /// Identyfikator bieżącego roku obrachunkowego; 0 oznacza rok, w którym leży data księgowania
        /// </summary>
        public short CurrentYearId { get; set; }

        /// <summary>
        /// Data księgowania; brak oznacza datę dzisiejszą
        /// </summary>
        public DateTime? PostingDate { get; set; }

        public List<FinancialYear> FinancialYears { get; set; } = new List<FinancialYear>();

        /// <summary>
        /// Waluty obce (Id większe od 0)
        /// </summary>
        public List<Currency> Currencies { get; set; } = new List<Currency>();

        /// <summary>
        /// Plan kont: numery kont (np. "201-1-15") wg identyfikatora roku obrachunkowego
        /// </summary>
        public Dictionary<short, List<string>> AccountsPlan { get; set; } = new Dictionary<short, List<string>>();

        /// <summary>
        /// Zapisy na kontach
        /// </summary>
        public List<AccountingRecordsCardIndexDTO> AccountingRecords { get; set; } = new List<AccountingRecordsCardIndexDTO>();

        /// <summary>
        /// Bilanse otwarcia kont
        /// </summary>
        public List<OpeningBalance> OpeningBalances { get; set; } = new List<OpeningBalance>();

        /// <summary>
        /// Zapisy dokumentów z procedurą OSS (kraje, rodzaj dostawy, stawka, waluta, kwoty w walucie, okres rejestru, bufor)
        /// </summary>
        public List<OSSDetailedDataDTO> OssRecords { get; set; } = new List<OSSDetailedDataDTO>();

        /// <summary>
        /// Kursy EBC walut na kwartały procedury OSS
        /// </summary>
        public List<ECBCurrencyRate> ECBCurrencyRates { get; set; } = new List<ECBCurrencyRate>();

        /// <summary>
        /// Limity sprzedaży wysyłkowej do krajów UE
        /// </summary>
        public List<EUExportLimit> EUExportLimits { get; set; } = new List<EUExportLimit>();

        /// <summary>
        /// Układy sprawozdań finansowych z pozycjami
        /// </summary>
        public List<AccountingArrangement> AccountingArrangements { get; set; } = new List<AccountingArrangement>();

        /// <summary>
        /// Nazwy kont wg numeru konta
        /// </summary>
        public Dictionary<string, string> AccountNames { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Konta pozabilansowe (numery kont syntetycznych)
        /// </summary>
        public List<string> OffBalanceAccounts { get; set; } = new List<string>();

        /// <summary>
        /// Konta specjalne: numer konta syntetycznego wg typu konta specjalnego
        /// </summary>
        public Dictionary<int, string> SpecialAccounts { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// Definicje (typy) dokumentów
        /// </summary>
        public List<DocumentDefinitionDTO> DocumentDefinitions { get; set; } = new List<DocumentDefinitionDTO>();

        /// <summary>
        /// Dokumenty z dekretami
        /// </summary>
        public List<Document> Documents { get; set; } = new List<Document>();

        /// <summary>
        /// Nazwa konta; pusta gdy konto jej nie ma
        /// </summary>
        public string ReadAccountName(string account)
        {
            return this.AccountNames.TryGetValue(account, out string name) ? name : string.Empty;
        }

        /// <summary>
        /// Czy konto to wskazane konto albo jego konto analityczne (dalsze segmenty po '-')
        /// </summary>
        public static bool IsAccountOrAnalytic(string account, string synthetic)
        {
            return account == synthetic || account.StartsWith(synthetic + "-");
        }

        /// <summary>
        /// Filtry kont parametrów okna: konta i maski oddzielone ';', bez pustych
        /// </summary>
        public static List<string> ReadAccountFilters(string accounts)
        {
            return (accounts ?? string.Empty).Split(';').Select(f => f.Trim()).Where(f => f.Length > 0).ToList();
        }

        /// <summary>
        /// Filtr kont parametrów okna: konto z filtra, jego analityka albo konto pasujące do maski ('*', '?'); brak filtra - każde konto
        /// </summary>
        public static Func<string, bool> ReadAccountFilter(string accounts)
        {
            var filters = ReadAccountFilters(accounts).Select(filter => (Filter: filter, Pattern: AccountsMaskValidationService.MaskPattern(filter))).ToList();
            return account => filters.Count == 0 || filters.Any(filter => IsAccountOrAnalytic(account, filter.Filter) || filter.Pattern.IsMatch(account));
        }

        /// <summary>
        /// Czy konto jest kontem ostatniego poziomu planu kont (nie ma kont analitycznych)
        /// </summary>
        public static bool IsLastLevel(List<string> plan, string account)
        {
            return !plan.Any(other => other.StartsWith(account + "-"));
        }

        /// <summary>
        /// Konta, które nie są podrzędne innym kontom listy
        /// </summary>
        public static List<string> Roots(List<string> accounts)
        {
            return accounts.Where(account => !accounts.Any(other => account.StartsWith(other + "-"))).ToList();
        }

        /// <summary>
        /// Numery segmentów konta (np. "201-1-15": 201, 1, 15, 0, 0, 0); segment, który nie jest liczbą, to 0
        /// </summary>
        public static int[] Sorts(string account)
        {
            var sorts = new int[6];
            var segments = account.Split('-');
            for (int i = 0; i < segments.Length && i < sorts.Length; i++)
            {
                int.TryParse(segments[i], out sorts[i]);
            }

            return sorts;
        }

        /// <summary>
        /// Czy konto (albo jego konto syntetyczne) jest kontem pozabilansowym
        /// </summary>
        public bool IsOffBalance(string account)
        {
            return this.OffBalanceAccounts.Contains(account.Split('-')[0]);
        }

        /// <summary>
        /// Czy zapis w walucie należy do waluty parametrów: brak waluty albo "Wszystkie" - każdy zapis, "obce" - zapis w walucie obcej
        /// </summary>
        public static bool IsInCurrency(string recordCurrency, string currency)
        {
            return string.IsNullOrEmpty(currency) || currency == "Wszystkie" || (currency == "\"obce\"" ? recordCurrency != "zł" : recordCurrency == currency);
        }

        /// <summary>
        /// Konto aktywne w roku: konto (albo jego analityka) ma bilans otwarcia albo zapisy w roku (zapisy bufora tylko z buforem)
        /// </summary>
        public bool IsActive(string account, FinancialYear year, bool buffer)
        {
            return this.OpeningBalances.Any(b => b.YearId == year.Id && IsAccountOrAnalytic(b.Account, account) && (b.DebitAmount != 0m || b.CreditAmount != 0m))
                || this.AccountingRecords.Any(r => IsAccountOrAnalytic(r.Account, account) && r.PeriodDate >= year.BeginDate && r.PeriodDate <= year.EndDate && (buffer || !r.Buffer));
        }

        /// <summary>
        /// Czy konto należy do rodzaju kont parametrów wg aktywności jego kont ostatniego poziomu: "Aktywne" - gdy któreś jest aktywne,
        /// "Nieaktywne" - gdy któreś jest nieaktywne (konto nadrzędne prowadzi do niego), inny rodzaj ("Wszystkie") - zawsze
        /// </summary>
        public static bool IsOfKind(string kind, IEnumerable<bool> leavesActive)
        {
            return kind == "Aktywne" ? leavesActive.Any(active => active) : kind == "Nieaktywne" ? leavesActive.Any(active => !active) : true;
        }

        /// <summary>
        /// Zapisane konta niepodatkowe (konto i rodzaj) wg identyfikatora roku obrachunkowego
        /// </summary>
        public Dictionary<short, List<NonTaxAccountDTO>> NonTaxAccounts { get; set; } = new Dictionary<short, List<NonTaxAccountDTO>>();

        /// <summary>
        /// Pola deklaracji (np. zaliczki CIT)
        /// </summary>
        public List<DeclarationDataFieldDTO> DeclarationFields { get; set; } = new List<DeclarationDataFieldDTO>();

        /// <summary>
        /// Deklaracje firmy
        /// </summary>
        public List<DeclarationsCardIndexDTO> Declarations { get; set; } = new List<DeclarationsCardIndexDTO>();

        /// <summary>
        /// Wzory deklaracji z polami
        /// </summary>
        public List<DeclarationPattern> DeclarationPatterns { get; set; } = new List<DeclarationPattern>();

        /// <summary>
        /// Kategorie EDP i ich grupy (identyfikatory ujemne)
        /// </summary>
        public List<EDPCategoryDTO> EDPCategories { get; set; } = new List<EDPCategoryDTO>();

        /// <summary>
        /// Wpisy EDP
        /// </summary>
        public List<EDPEntryCardIndexDTO> EDPEntries { get; set; } = new List<EDPEntryCardIndexDTO>();

        /// <summary>
        /// Kontrahenci
        /// </summary>
        public List<Contractor> Contractors { get; set; } = new List<Contractor>();

        /// <summary>
        /// Wzorce księgowania
        /// </summary>
        public List<BookingTemplateShortDTO> BookingTemplates { get; set; } = new List<BookingTemplateShortDTO>();

        /// <summary>
        /// Znaczniki dokumentów
        /// </summary>
        public List<Marker> DocumentMarkers { get; set; } = new List<Marker>();

        /// <summary>
        /// Wzorce księgowania faktur KSeF przypisane kontrahentom: identyfikator wzorca wg NIP kontrahenta
        /// </summary>
        public Dictionary<string, int> ContractorBookingTemplates { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Katalog znaczników JPK_KR_PD typów jednostek
        /// </summary>
        public List<JpkMarker> JpkMarkers { get; set; } = new List<JpkMarker>();

        /// <summary>
        /// Słowniki FK wg nazwy (np. "Układy Bilansów", "Typy jednostek JPK_KR_PD")
        /// </summary>
        public Dictionary<string, List<DictionaryElement>> DictionaryElements { get; set; } = new Dictionary<string, List<DictionaryElement>>();

        /// <summary>
        /// Dane kont do znaczników JPK_KR_PD (typ, podtyp, słownik, znaczniki) wg roku i numeru konta
        /// </summary>
        public List<AccountMarkers> AccountsMarkers { get; set; } = new List<AccountMarkers>();

        /// <summary>
        /// Pozycje rozliczenia podatku dochodowego (RPD)
        /// </summary>
        public List<RPDPosition> RPDPositions { get; set; } = new List<RPDPosition>();

        /// <summary>
        /// Numery kont planu kont roku; pusta lista gdy rok nie ma planu kont
        /// </summary>
        public List<string> ReadAccounts(int yearId)
        {
            return this.AccountsPlan.TryGetValue((short)yearId, out List<string> accounts) ? accounts : new List<string>();
        }

        /// <summary>
        /// Odczyt danych firmy z pliku JSON
        /// </summary>
        /// <param name="path">Ścieżka pliku</param>
        public static CompanyData Load(string path)
        {
            return JsonConvert.DeserializeObject<CompanyData>(File.ReadAllText(path));
        }
    }
}
