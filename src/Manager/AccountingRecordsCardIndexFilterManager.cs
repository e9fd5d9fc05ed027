/*
 * Keeps a per-view store of filter parameters for accounting records, keyed by each view's
 * UniqueId, with each entry held as a serialized XML document. CreateParametersFor,
 * CreateParametersFromTurnoversFor, SetParametersFor, Inject and AddExternalParameterTo create or
 * rewrite entries. GetParametersFor, GetQueryParametersFor and the filter builders read them, and
 * RemoveParametersFor drops them. Every path that touches dates looks up the current financial
 * year through the period repository and date provider, and clamps or bounds the period to that
 * year. CreateFilterStringFor turns a stored entry into a Where expression, and
 * CreateFilterParamsFromTurnoversAndDTOItems extends that expression with an account list.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Entities.DTOServer;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Lorvomex.Common.Defs;

namespace Sage.PL.FK.Api.ViewLayer.Manager
{
    /// <summary>
    /// Menadżer CardIndex filtra dla ViewLayer
    /// </summary>
    public class AccountingRecordsCardIndexFilterManager : IAccountingRecordsCardIndexFilterManager
    {
        #region Fields

        /// <summary>
        /// Repozytorium okresów
        /// </summary>
        private readonly IPeriodRepository periodRepository;

        /// <summary>
        /// Dostawca dat
        /// </summary>
        private readonly IDateProvider dateProvider;

        /// <summary>
        /// Parametry bieżące (aktualnie załadowane) dla obrotów
        /// </summary>
        public string ActualParameters { get; set; }

        /// <summary>
        /// Kolekcja zawiera parametry załadowane dla obrotów
        /// </summary>
        private ConcurrentDictionary<string, string> accountingRecordsParameters = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Metadane przygotowane do odczytu zapisu
        /// </summary>
        private readonly IAccountingRecordsCardIndexSettingsRepository accountingRecordsCardIndexRepository;

        /// <summary>
        /// Fabryce DTO
        /// </summary>
        private readonly IMetadataDTOFactory metadataDTOFactory;

        /// <summary>
        /// Repozytorium walut
        /// </summary>
        private ICurrencyRepository currencyRepository;
        #endregion

        #region Constructors

        /// <summary>
        /// Konstrutkor
        /// </summary>
        /// <param name="periodRepository">Repozytorium okresu</param>        
        /// <param name="dateProvider">Dostawca daty</param>
        /// <param name="accountingRecordsCardIndexRepository">Repozytorium parametrów widoku lokalnego indeksu kartotekowego</param>
        /// <param name="currencyRepository">Repozytorium walut</param>
        /// <param name="metadataDTOFactory">Fabrka DTO</param>
        public AccountingRecordsCardIndexFilterManager(IPeriodRepository periodRepository, IDateProvider dateProvider, IAccountingRecordsCardIndexSettingsRepository accountingRecordsCardIndexRepository, ICurrencyRepository currencyRepository, IMetadataDTOFactory metadataDTOFactory)
        {
            // Dependencies are stored as given. Each date-aware method combines the period
            // repository with the date provider's current year id to find the active financial
            // year on every call, so a change of year is picked up without rebuilding this
            // manager.
            this.accountingRecordsCardIndexRepository = accountingRecordsCardIndexRepository;
            this.periodRepository = periodRepository;
            this.dateProvider = dateProvider;
            this.currencyRepository = currencyRepository;
            this.metadataDTOFactory = metadataDTOFactory;
        }
        #endregion

        #region Interface implementation methods
        /// <summary>
        /// Tworzenie parametrów dla zapisów
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator obrotów dla którego zostaną utworzone parametry</param>
        public void CreateParametersFor(IUniqueElement uid)
        {
            // financial year
            FinancialYear financialYear = this.periodRepository.ReadAllFinancialYears().FirstOrDefault(t => t.Id == this.dateProvider.GetCurrentYearId());

            // if there are no parameters for the view then create new ones
            if (!this.accountingRecordsParameters.ContainsKey(uid.UniqueId))
            {
                // The stored view settings supply the default flags. When they are null, Buffer
                // and AddAmountsAccountedForFinancialResultAccount default to "true" and the three
                // Show flags to "false". Booleans are lowercased so they match the literal
                // defaults.
                var viewSettings = this.accountingRecordsCardIndexRepository.ReadAccountingRecordParametersViewSettings();

                // Builds the default entry: an empty account, the period-date mode, a range from
                // the year's start to the current posting date, and amounts of 0. The PeriodTo end
                // is capped at the year end, so a posting date past the year end yields the year's
                // end date. Amounts of 0 on both sides later mean no amount clause.
                var viewParameterString = new XDocument(
                    new XElement("AccountingRecordParameters",
                        new XElement(nameof(AccountingRecordParameters.Uid), uid.UniqueId),
                        new XElement("Account", string.Empty),
                        new XElement("Date", "Datą okresu"),
                        new XElement("PeriodFrom", financialYear.BeginDate.ToString("yyyy-MM-dd")),
                        new XElement("PeriodTo", this.dateProvider.GetCurrentPostingDate() > financialYear.EndDate ? financialYear.EndDate.ToString("yyyy-MM-dd") : this.dateProvider.GetCurrentPostingDate().ToString("yyyy-MM-dd")),
                        new XElement("AmountFrom", 0),
                        new XElement("AmountTo", 0),
                        new XElement(nameof(AccountingRecordParameters.Buffer), viewSettings?.IncludeBufferRecords.ToString().ToLowerInvariant() ?? "true"),
                        new XElement(nameof(AccountingRecordParameters.AddAmountsAccountedForFinancialResultAccount), viewSettings?.IncludeFinancialResult.ToString().ToLowerInvariant() ?? "true"),
                        new XElement(nameof(AccountingRecordParameters.ShowComponentsBO), viewSettings?.ShowComponentsBO.ToString().ToLowerInvariant() ?? "false"),
                        new XElement(nameof(AccountingRecordParameters.ShowOffsetAccounts), viewSettings?.ShowOffsetAccounts.ToString().ToLowerInvariant() ?? "false"),
                        new XElement(nameof(AccountingRecordParameters.ShowRecordFeatures), viewSettings?.ShowRecordFeatures.ToString().ToLowerInvariant() ?? "false")));

                // The document is copied and stored as a string. Every later read re-parses it, so
                // callers never share a live XDocument with the store.
                this.accountingRecordsParameters.TryAdd(uid.UniqueId, (new XDocument(viewParameterString)).ToString());
            }
            else
            {
                // aktualizacja dat okresu w parametrach (jeżeli daty zmieniły się)
                var viewParameterString = XDocument.Parse(this.accountingRecordsParameters[uid.UniqueId]);

                // Uid is rewritten to the key it is stored under. This keeps the element
                // consistent with the dictionary key, which Inject relies on when it re-registers
                // the entry.
                viewParameterString.Root.Element("Uid").Value = uid.UniqueId;

                // Od
                if (!DateTime.TryParse(viewParameterString.Root.Element("PeriodFrom").Value.ToString(), out DateTime tempDateFrom) || tempDateFrom < financialYear.BeginDate) 
                    tempDateFrom = financialYear.BeginDate;
                // A PeriodFrom that does not parse, or that falls before the year's start, is
                // replaced by the year's begin date. The value is then written back in the
                // yyyy-MM-dd form.
                viewParameterString.Root.Element("PeriodFrom").Value = tempDateFrom.ToString("yyyy-MM-dd");

                // Do
                if (!DateTime.TryParse(viewParameterString.Root.Element("PeriodTo").Value.ToString(), out DateTime tempDateTo))
                    tempDateTo = new DateTime(tempDateTo.Year, tempDateTo.Month, DateTime.DaysInMonth(tempDateTo.Year, tempDateTo.Month));
                // Any PeriodTo later than the financial year's end date is pulled back to that end
                // date, so the stored range never leaves the current year.
                if (tempDateTo > financialYear.EndDate) 
                    tempDateTo = financialYear.EndDate;
                // The value is written back in the same yyyy-MM-dd form that CreateFilterStringFor
                // parses.
                viewParameterString.Root.Element("PeriodTo").Value = tempDateTo.ToString("yyyy-MM-dd");

                // modify parameters for year and view
                this.accountingRecordsParameters[uid.UniqueId] = viewParameterString.ToString();
            }
        }

        /// <summary>
        /// Czy istnieją parametry dla uniwersalnego identyfikatora
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator</param>
        /// <returns><c>True</c> jeżeli istnieją, w innym przypadku <c>false</c></returns>
        public bool ContainsParametersFor(IUniqueElement uid)
        {
            // Only checks the key. It does not check whether the stored string is valid XML.
            return this.accountingRecordsParameters.ContainsKey(uid.UniqueId);
        }

        /// <summary>
        /// Dodanie zewnętrznego parametru do parametrów DTO
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator</param>
        /// <param name="key">Klucz parametru zewnętrznego</param>
        /// <param name="value">Wartość parametru zewnętrznego</param>
        public void AddExternalParameterTo(IUniqueElement uid, string key, string value)
        {
            // An empty key, or a uid with no stored entry, makes the call a silent no-op. External
            // parameters can only extend an entry that already exists.
            if (string.IsNullOrEmpty(key) || !this.accountingRecordsParameters.ContainsKey(uid.UniqueId))
                return;

            // Keys get an "EXT" prefix. For example, key "Currency" becomes element EXTCurrency,
            // which is the element CreateFilterStringFor reads for the currency clause.
            string realKey = "EXT" + key;
            XDocument xdoc = XDocument.Parse(this.accountingRecordsParameters[uid.UniqueId]);

            // The first root child with that exact name is updated in place. Otherwise a new
            // element is appended at the end of the root, so repeated calls with the same key
            // never create duplicates.
            var node = xdoc.Root.Elements().FirstOrDefault(e => e.Name == realKey);
            if (node != null)
            {
                node.Value = value;
            }
            else
            {
                xdoc.Root.Add(new XElement(realKey, value));
            }

            // The modified document is serialized back over the entry. Nothing changes until this
            // assignment.
            this.accountingRecordsParameters[uid.UniqueId] = xdoc.ToString();
        }

        /// <summary>
        /// Odczytanie parametrów dla obrotów na podstawie parametrów drill do
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator</param>
        /// <param name="turnoverParams">Parametry drill do</param>
        /// <returns>Parametry dla obrotów</returns>
        public XDocument CreateParametersFromTurnoversFor(IUniqueElement uid, XDocument turnoverParams)
        {
            // turnover settings
            var accountingRecordParametersViewSettings = this.accountingRecordsCardIndexRepository.ReadAccountingRecordParametersViewSettings();

            // financial year
            var year = this.periodRepository.ReadAllFinancialYears().FirstOrDefault(t => t.Id == this.dateProvider.GetCurrentYearId());

            // check and convert parameters
            // Od
            if (turnoverParams.Root.Element("PeriodFrom").Value.ToString().CompareTo("BO") == 0 || !DateTime.TryParse(turnoverParams.Root.Element("PeriodFrom").Value.ToString(), out DateTime tempDateFrom) || tempDateFrom < year.BeginDate) 
                tempDateFrom = year.BeginDate;

            // Do
            DateTime tempDateTo;
            // A PeriodTo of "BO" collapses the end to the year's begin date. A parsable date is
            // moved to the last day of its month, so a date in February of a leap year becomes the
            // 29th. The result is then capped at the year end.
            if (turnoverParams.Root.Element("PeriodTo").Value.ToString().CompareTo("BO") == 0)
                tempDateTo = year.BeginDate;
            else if (DateTime.TryParse(turnoverParams.Root.Element("PeriodTo").Value.ToString(), out tempDateTo))
                tempDateTo = new DateTime(tempDateTo.Year, tempDateTo.Month, DateTime.DaysInMonth(tempDateTo.Year, tempDateTo.Month));
            if (tempDateTo > year.EndDate) 
                tempDateTo = year.EndDate;

            // ShowComponentsBO becomes "true" whenever EXTCurrency holds anything other than
            // "Wszystkie". turnoverParams must contain EXTCurrency, PeriodFrom, PeriodTo, Account,
            // Buffer and YearEndTransfer elements.
            string bo = "false";
            if (!turnoverParams.Root.Element("EXTCurrency").Value.Equals("Wszystkie"))
            {
                bo = "true";
            }

            // Account, Buffer and EXTCurrency are copied as whole elements from turnoverParams.
            // AddAmountsAccountedForFinancialResultAccount takes the lowercased YearEndTransfer
            // value. OpenFromTurnovers is always set to "true" for entries built this way.
            var viewParameterString = new XDocument(
                    new XElement("AccountingRecordParameters",
                        new XElement(nameof(AccountingRecordParameters.Uid), uid.UniqueId),
                        new XElement(turnoverParams.Root.Element(nameof(AccountingRecordParameters.Account))),
                        new XElement("Date", "Datą okresu"),
                        new XElement("PeriodFrom", tempDateFrom.ToString("yyyy-MM-dd")),
                        new XElement("PeriodTo", tempDateTo.ToString("yyyy-MM-dd")),
                        new XElement("AmountFrom", 0),
                        new XElement("AmountTo", 0),
                        new XElement(turnoverParams.Root.Element(nameof(AccountingRecordParameters.Buffer))),
                        new XElement(nameof(AccountingRecordParameters.AddAmountsAccountedForFinancialResultAccount), turnoverParams.Root.Element(nameof(AccountingRecordParameters.YearEndTransfer)).Value.ToLowerInvariant()),
                        new XElement(nameof(AccountingRecordParameters.ShowComponentsBO), bo),
                        new XElement(nameof(AccountingRecordParameters.ShowOffsetAccounts), accountingRecordParametersViewSettings?.ShowOffsetAccounts.ToString() ?? "false"),
                        new XElement(nameof(AccountingRecordParameters.ShowRecordFeatures), accountingRecordParametersViewSettings?.ShowRecordFeatures.ToString() ?? "false"),
                        new XElement(turnoverParams.Root.Element("EXTCurrency")),
                        new XElement(nameof(AccountingRecordParameters.OpenFromTurnovers), "true")));

            // The stored string and the returned document come from the same content. Later edits
            // to the returned object do not reach the store.
            var outDoc = new XDocument(new XDocument(viewParameterString));

            // Any existing entry for this uid is replaced outright; earlier settings, including
            // EXT parameters, are not merged in.
            if (this.accountingRecordsParameters.ContainsKey(uid.UniqueId))
            {
                this.accountingRecordsParameters[uid.UniqueId] = outDoc.ToString();
            }
            else
                this.accountingRecordsParameters.TryAdd(uid.UniqueId, outDoc.ToString());

            return outDoc;
        }

        /// <summary>
        /// Parametry dla obrotów z parametrów
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator obrotów</param>
        /// <returns>Parametry dla obrotów</returns>
        public string GetParametersFor(IUniqueElement uid)
        {
            // return parameters
            if (uid == null) return null;
            // A null uid returns null, while a uid with no entry returns an empty string. Callers
            // such as GetQueryParametersFor treat the empty string as having no parameters.
            return this.accountingRecordsParameters.ContainsKey(uid.UniqueId) ? this.accountingRecordsParameters[uid.UniqueId] : string.Empty;
        }

        /// <summary>
        /// Usuwanie parametrów
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator obrotów dla których zostaną usunięte parametry</param>
        public void RemoveParametersFor(IUniqueElement uid)
        {
            // Removing an absent key does nothing, and the removed value is discarded.
            this.accountingRecordsParameters.TryRemove(uid.UniqueId, out string tempParams);
        }

        /// <summary>
        /// Utworzenie parametrów
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator obrotów dla których zostaną ustawione parametry</param>
        /// <param name="parameters">Parametry</param>
        public void SetParametersFor(IUniqueElement uid, string parameters)
        {
            // The string is stored without parsing. A malformed value only fails later, when one
            // of the methods that parse entries reads it.
            if (!this.accountingRecordsParameters.ContainsKey(uid.UniqueId))
                this.accountingRecordsParameters.TryAdd(uid.UniqueId, parameters);
            else
                this.accountingRecordsParameters[uid.UniqueId] = parameters;
        }

        /// <summary>
        /// Tworzenie instrukcji zapytania sql (Where) na podstawie parametrów dla obrotów
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator obrotów dla których zostaną utworzone (na podstawie parametrów) filtry</param>
        /// <returns>Filtry tj.: instrukcja Where</returns>
        public string CreateFilterStringFor(IUniqueElement uid)
        {
            // A uid without parameters yields an empty filter rather than a match-all expression.
            if (!this.accountingRecordsParameters.ContainsKey(uid.UniqueId))
                return string.Empty;

            // local variable
            XDocument viewParameters = this.accountingRecordsParameters[uid.UniqueId].GetXDocument();

            // financial year
            var year = this.periodRepository.ReadAllFinancialYears().FirstOrDefault(t => t.Id == this.dateProvider.GetCurrentYearId());

            // create base sql where string            
            StringBuilder sqlStrBld = new StringBuilder(string.Format("YearId = {0} AND {1} = {1}", year.Id, (new Random()).Next()));

            // Only an explicit, parsable false adds a clause. With Buffer false, rows whose Source
            // is 'B' are excluded; an unparsable value adds nothing.
            if (bool.TryParse(viewParameters.Root.Element(nameof(AccountingRecordParameters.Buffer)).Value.ToString(), out bool includeBuffer) && !includeBuffer)
            {
                sqlStrBld.Append(" AND Source <> 'B'");
            }

            // A parsable false excludes rows whose IncludeFinancialResult is positive. A missing
            // or unparsable value adds no clause.
            if (bool.TryParse(viewParameters.Root.Element(nameof(AccountingRecordParameters.AddAmountsAccountedForFinancialResultAccount)).Value.ToString(), out bool amountAccFin) && !amountAccFin)
            {
                sqlStrBld.Append(" AND IncludeFinancialResult <= 0");
            }

            // Data - na podstawie wybranego (w parametrach) typu daty
            if (!string.IsNullOrEmpty(viewParameters.Root.Element("Date").Value))
            {
                // Date bounds apply only when a date mode is set. Each bound is added only if its
                // value parses, so an open-ended range is possible.
                if (DateTime.TryParse(viewParameters.Root.Element("PeriodFrom").Value.ToString(), out DateTime tempDateFrom))
                {
                    // The Date text picks the compared column: period, operation, document or
                    // creation date. An unrecognized mode adds no lower bound. Dates are written
                    // as #yyyy-MM-dd# literals.
                    switch (viewParameters.Root.Element("Date").Value)
                    {
                        case "Datą okresu":
                            sqlStrBld.Append(string.Format(" AND PeriodDate >= #{0}#", tempDateFrom.ToString("yyyy-MM-dd")));
                            break;
                        case "Datą operacji":
                            sqlStrBld.Append(string.Format(" AND OperationDate >= #{0}#", tempDateFrom.ToString("yyyy-MM-dd")));
                            break;
                        case "Datą dokumentu":
                            sqlStrBld.Append(string.Format(" AND DocumentDate >= #{0}#", tempDateFrom.ToString("yyyy-MM-dd")));
                            break;
                        case "Datą wprowadzenia":
                            sqlStrBld.Append(string.Format(" AND CreationDate >= #{0}#", tempDateFrom.ToString("yyyy-MM-dd")));
                            break;
                    }
                }

                // The upper bound uses the same mode-to-column mapping as the lower bound, with <=
                // instead of >=.
                if (DateTime.TryParse(viewParameters.Root.Element("PeriodTo").Value.ToString(), out DateTime tempDateTo))
                {
                    switch (viewParameters.Root.Element("Date").Value)
                    {
                        case "Datą okresu":
                            sqlStrBld.Append(string.Format(" AND PeriodDate <= #{0}#", tempDateTo.ToString("yyyy-MM-dd")));
                            break;
                        case "Datą operacji":
                            sqlStrBld.Append(string.Format(" AND OperationDate <= #{0}#", tempDateTo.ToString("yyyy-MM-dd")));
                            break;
                        case "Datą dokumentu":
                            sqlStrBld.Append(string.Format(" AND DocumentDate <= #{0}#", tempDateTo.ToString("yyyy-MM-dd")));
                            break;
                        case "Datą wprowadzenia":
                            sqlStrBld.Append(string.Format(" AND CreationDate <= #{0}#", tempDateTo.ToString("yyyy-MM-dd")));
                            break;
                    }
                }
            }

            // amount from - amount to
            decimal amountFrom;
            decimal amountTo;
            // Stored amounts may use either separator, so each is rewritten to the current
            // culture's decimal separator before parsing. For example, "12.50" becomes "12,50"
            // under a comma culture and parses as 12.5. Anything unparsable counts as 0.
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (!decimal.TryParse(viewParameters.Root.Element(nameof(AccountingRecordParameters.AmountFrom)).Value.ToString().Replace(".", ","), out amountFrom))
                {
                    amountFrom = 0;
                }

                if (!decimal.TryParse(viewParameters.Root.Element(nameof(AccountingRecordParameters.AmountTo)).Value.ToString().Replace(".", ","), out amountTo))
                {
                    amountTo = 0;
                }
            }
            else
            {
                if (!decimal.TryParse(viewParameters.Root.Element(nameof(AccountingRecordParameters.AmountFrom)).Value.ToString().Replace(",", "."), out amountFrom))
                {
                    amountFrom = 0;
                }

                if (!decimal.TryParse(viewParameters.Root.Element(nameof(AccountingRecordParameters.AmountTo)).Value.ToString().Replace(",", "."), out amountTo))
                {
                    amountTo = 0;
                }
            }

            // The clause is added when either amount is nonzero. A row matches when its debit
            // amount or its credit amount lies within [amountFrom, amountTo]. Numbers are emitted
            // with a dot separator whatever the culture.
            if (amountFrom != 0 || amountTo != 0)
            {
                sqlStrBld.Append(" AND " +
                    "((" +
                        "( " +
                            " [DebitAmount] >= " + amountFrom.ToString().Replace(",", ".") + ") AND (" +
                            "DebitAmount <= " + amountTo.ToString().Replace(",", ".") + ")" +
                        ")");

                // This OR branch closes the outer parenthesis opened above, so the debit and
                // credit alternatives are grouped as one AND term.
                sqlStrBld.Append(" OR " +
                            "(( " +
                            " [CreditAmount] >= " + amountFrom.ToString().Replace(",", ".") + ") AND (" +
                            "CreditAmount <= " + amountTo.ToString().Replace(",", ".") + "))" +
                        ")");
            }

            // BO / EXT PAR
            if (viewParameters.Root.HasElement("EXTCurrency") &&
                !viewParameters.Root.Element("EXTCurrency").Value.Equals("Wszystkie"))
            {
                // A currency value of "\"obce\"" (quotes included) expands to every currency
                // shortcut with a positive Id from the repository. Any other value other than
                // "Wszystkie" filters to that single currency.
                if (viewParameters.Root.Element("EXTCurrency").Value.Equals("\"obce\""))
                {
                    var tempCurrency = string.Join("', '",
                        this.currencyRepository.ReadAllWithAllAndPln()
                            .Where(x => x.Id > 0)
                            .Select(y => y.Shortcut?.Replace("'", "''")).ToArray());
                    // Shortcuts are joined as quoted items, so shortcuts A and B yield [Currency]
                    // IN('A', 'B'). Single quotes inside values are doubled.
                    sqlStrBld.Append($" AND [Currency] IN('{tempCurrency}')");
                }
                else
                {
                    // The stored currency text is compared literally, with single quotes doubled
                    // so they cannot end the string literal early.
                    sqlStrBld.Append(
                                $" AND [Currency] ='{viewParameters.Root.Element("EXTCurrency").Value.Replace("'", "''")}'");
                }
            }

            // Returns the clauses in a fixed order: year, buffer, financial result, dates,
            // amounts, currency.
            return sqlStrBld.ToString();
        }

        /// <summary>
        /// Wstrzykiwanie parametrów
        /// </summary>
        /// <param name="parameters">Parametry</param>
        /// <returns>Identyfikator</returns>
        public IUniqueElement Inject(string parameters)
        {
            // The Uid element inside the parameters decides which entry is written. The caller
            // supplies no key.
            XDocument viewParameters = parameters.GetXDocument();

            var uniqueIdentifierValue = viewParameters.Root.Element("Uid").Value;

            // An empty Uid is rejected before anything is stored, so the store never gains an
            // entry under an empty key.
            if (string.IsNullOrEmpty(uniqueIdentifierValue))
                throw new ArgumentException("Brak identyfikatora właściciela w parametrach obrotów.");

            // Stores the raw string unchanged and replaces any existing entry with the same Uid.
            if (this.accountingRecordsParameters.ContainsKey(uniqueIdentifierValue))
                this.accountingRecordsParameters[uniqueIdentifierValue] = parameters;
            else
                this.accountingRecordsParameters.TryAdd(uniqueIdentifierValue, parameters);

            // Returns a fresh UniqueElement wrapping the Uid. Callers use it as the key for later
            // Get, Set and filter calls.
            return new UniqueElement(uniqueIdentifierValue);
        }

        /// <summary>
        /// Parametry zapytania do obrotów
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator obrotów</param>
        /// <returns>Parametry zapytania</returns>
        public IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid)
        {
            // A null uid returns null. A uid with no entry still gets a result, with both flags as
            // 0.
            if (uid == null) return null;
            string parameters = this.GetParametersFor(uid);
            AccountingRecordParameters viewParameters = null;
            // The stored XML is turned into an AccountingRecordParameters object only when an
            // entry exists and is non-empty.
            if (!string.IsNullOrEmpty(parameters))
                viewParameters = metadataDTOFactory.CreateFromData<AccountingRecordParameters>(parameters);
            // Produces four named query arguments. The two Show flags become 1 or 0 integers, and
            // the uid and current session id identify the query's owner.
            List<Tuple<string, object>> pars = new List<Tuple<string, object>>()
            {
                new Tuple<string, object>("showOffsetAccounts", viewParameters != null ? Convert.ToInt32(viewParameters.ShowOffsetAccounts.Value) : 0),
                new Tuple<string, object>("showRecordFeatures", viewParameters != null ? Convert.ToInt32(viewParameters.ShowRecordFeatures.Value) : 0),
                new Tuple<string, object>("uniqueId", uid.UniqueId),
                new Tuple<string, object>("sessionId", FCommonServer.CurrentSession.SessionId)
            };

            // Returns the list as an array.
            return pars.ToArray();
        }

        /// <summary>
        /// Tworzy parametry filtra z zawartości obrotów i obiektów DTO
        /// </summary>
        /// <param name="uid">Uniwersalny identyfikator obrotów dla których zostaną utworzone (na podstawie parametrów) filtry</param>
        /// <param name="collection">Kontekst DataGrid'a z obrotami</param>
        /// <returns>Filtry tj.: instrukcję Where</returns>
        public string CreateFilterParamsFromTurnoversAndDTOItems(IUniqueElement uid, IEnumerable<AccountingTurnoversCardIndexDTO> collection)
        {
            // A null uid yields an empty filter. A known uid starts from CreateFilterStringFor's
            // expression, which is itself empty for an unknown uid.
            if (uid == null) return string.Empty;
            StringBuilder filter = new StringBuilder(this.CreateFilterStringFor(uid));

            // A null collection leaves the base filter unchanged, and so does an empty one,
            // because no IN clause is opened.
            if (collection == null)
            {
                return filter.ToString();
            }

            // The enumerator is driven by hand so that only the first account is written without a
            // leading comma.
            var enumerator = collection.GetEnumerator();
            if (enumerator.MoveNext())
            {
                filter.Append(" AND Account IN (");
                // Accounts are quoted with single quotes doubled, so accounts 201 and 20'1 give IN
                // ('201', '20''1'). A null account becomes ''.
                filter.Append("'" + enumerator.Current.Account?.Replace("'", "''") + "'");

                while (enumerator.MoveNext())
                {
                    filter.Append(", '" + enumerator.Current.Account?.Replace("'", "''") + "'");
                }

                // Closes the IN list, which is opened only when at least one item exists.
                filter.Append(")");
            }

            return filter.ToString();
        }

        #endregion
    }
}
