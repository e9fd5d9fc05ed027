/*
 * Keeps one XML parameter set for the accounting turnovers card index per view, keyed by the
 * view's unique id. Each entry is stored as a serialized string in a concurrent dictionary. Every
 * change parses the string, edits it and writes it back. Entries come from defaults built from the
 * current financial period and the saved view settings, from a records document, from a raw
 * string, or from an XML string that carries its own Uid. Readers get back the raw string, a
 * filter for the current financial year, or SQL function arguments built by a shared helper.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Xpf.Editors.Helpers;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.ViewLayer.Manager
{
    public class AccountingTurnoversCardIndexFilterManager : IAccountingTurnoversCardIndexFilterManager
    {
        readonly IPeriodRepository periodRepository;
        readonly IDateProvider dateProvider;
        readonly IMetadataDTOFactory metadataDTOFactory;
        readonly IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository;
        readonly IAccountingTurnoverFunctionParameters functionParametersHelper;

        /// <summary>
        /// Maps a view's UniqueId to its parameter XML, whose root element is
        /// AccountingTurnoverParameters. The value is kept as text, so no XDocument is shared
        /// between callers.
        /// </summary>
        ConcurrentDictionary<string, string> dict = new ConcurrentDictionary<string, string>();

        public AccountingTurnoversCardIndexFilterManager(IPeriodRepository periodRepository,
                                                         IDateProvider dateProvider,
                                                         IMetadataDTOFactory metadataDTOFactory,
                                                         IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository,
                                                         IAccountingTurnoverFunctionParameters functionParametersHelper
                                                        )
        {
            this.accountingTurnoversCardIndexRepository = accountingTurnoversCardIndexRepository;
            this.periodRepository = periodRepository;
            this.dateProvider = dateProvider;
            this.metadataDTOFactory = metadataDTOFactory;
            this.functionParametersHelper = functionParametersHelper;
        }

        /// <summary>
        /// On first use, builds the default parameter set. On later calls, keeps the stored values
        /// but sets Uid again and rewrites both period bounds in yyyy-MM form.
        /// </summary>
        public void CreateParametersFor(IUniqueElement uid)
        {
            Tuple<DateTime, DateTime> currentFinancialPeriod = null;

            if (!dict.ContainsKey(uid.UniqueId))
            {
                // The default range is the first and last month of the current financial period.
                currentFinancialPeriod = GetCurrentFinancialPeriod();
                var indexSettings = accountingTurnoversCardIndexRepository.ReadAccountingTurnoverParametersViewSettings();
                // When no view settings are stored, each flag takes the literal fallback after ??.
                // Stored booleans are written with bool.ToString, which gives True or False.
                dict.TryAdd(uid.UniqueId, new XDocument(new object[]
                {
                    new XElement("AccountingTurnoverParameters", new object[]
                    {
                        new XElement("Uid", uid.UniqueId),
                        new XElement("Account", string.Empty),
                        new XElement("Kind", "Aktywne"),
                        new XElement("PeriodFrom", currentFinancialPeriod.Item1.ToString(@"yyyy-MM")),
                        new XElement("PeriodTo", currentFinancialPeriod.Item2.ToString(@"yyyy-MM")),
                        new XElement("Buffer", indexSettings?.IncludeBufferRecords.ToString() ?? "true"),
                        new XElement("IncludeBO", indexSettings?.IncludeBOInTurnovers.ToString() ?? "false"),
                        new XElement("OffBalanceAccounts", indexSettings?.IncludeOffBalanceAccounts.ToString() ?? "false"),
                        new XElement("YearEndTransfer", indexSettings?.IncludeYearEndTransfers.ToString() ?? "true")
                    })
                }).ToString());
            }
            else
            {
                // Existing entry: the Account, Kind and flag values pass through unchanged.
                var doc = XDocument.Parse(dict[uid.UniqueId]);

                doc.Root.Element("Uid").Value = uid.UniqueId;

                // A period value that does not parse as a date is replaced by the start of the
                // current financial period. A parsed value only has its format normalized.
                if (!DateTime.TryParse(doc.Root.Element("PeriodFrom").Value.ToString(), out DateTime PeriodFrom))
                {
                    currentFinancialPeriod = GetCurrentFinancialPeriod();
                    PeriodFrom = currentFinancialPeriod.Item1;
                }
                doc.Root.Element("PeriodFrom").Value = PeriodFrom.ToString(@"yyyy-MM");

                if (!DateTime.TryParse(doc.Root.Element("PeriodTo").Value.ToString(), out DateTime PeriodTo))
                {
                    // The financial period is read at most once per call, even when both bounds
                    // fail to parse.
                    if (currentFinancialPeriod == null)
                    {
                        currentFinancialPeriod = GetCurrentFinancialPeriod();
                    }
                    PeriodTo = currentFinancialPeriod.Item2;
                }
                doc.Root.Element("PeriodTo").Value = PeriodTo.ToString(@"yyyy-MM");

                // The indexer overwrites the entry here because the key is already present.
                dict[uid.UniqueId] = doc.ToString();
            }
        }

        public bool ContainsParametersFor(IUniqueElement uid)
        {
            return dict.ContainsKey(uid.UniqueId);
        }

        /// <summary>
        /// Returns the start and end of the default range. It compares the financial year selected
        /// in context with the year that contains the posting date.
        /// </summary>
        private Tuple<DateTime, DateTime> GetCurrentFinancialPeriod()
        {
            var yearFromContext = periodRepository.ReadFinancialYear(dateProvider.GetCurrentYearId());
            var yearFromDate = periodRepository.ReadFinancialYearByDate(dateProvider.GetCurrentPostingDate());

            var currentDate = dateProvider.GetCurrentPostingDate();

            // Default case, used when both years have the same Id: the calendar month of the
            // posting date. For a posting date in February of a leap year, the range runs from the
            // 1st to the 29th.
            DateTime beginDate = new DateTime(currentDate.Year, currentDate.Month, 1);
            DateTime endDate = new DateTime(currentDate.Year, currentDate.Month, DateTime.DaysInMonth(currentDate.Year, currentDate.Month));

            // When no year contains the posting date, or the context year is the earlier one, the
            // whole context year is used.
            if (yearFromDate == null || yearFromContext.Id < yearFromDate.Id)
            {
                beginDate = yearFromContext.BeginDate;
                endDate = yearFromContext.EndDate;
            }
            else if (yearFromContext.Id > yearFromDate.Id)
            {
                // The context year is the later one, so the range is only the first month of that
                // year, from its begin date to the last day of that month.
                DateTime beginDateContext = yearFromContext.BeginDate;
                beginDate = yearFromContext.BeginDate;
                endDate = new DateTime(beginDateContext.Year, beginDateContext.Month, DateTime.DaysInMonth(beginDateContext.Year, beginDateContext.Month));
            }

            return new Tuple<DateTime, DateTime>(beginDate, endDate);
        }

        /// <summary>
        /// Builds parameters from a records document and replaces any stored entry for the id. It
        /// returns the new document.
        /// </summary>
        public XDocument CreateParametersFromRecordsFor(IUniqueElement uid, XDocument recordParams)
        {
            var indexSettings = accountingTurnoversCardIndexRepository.ReadAccountingTurnoverParametersViewSettings();

            // Account and Buffer are copied as whole elements, with their names and content.
            // ShowComponentsBO becomes IncludeBO, and the financial-result flag becomes a
            // lowercase YearEndTransfer. OffBalanceAccounts is always false, and OpenFromRecords
            // marks where the entry came from.
            var doc = new XDocument(new object[]
                        {
                    new XElement("AccountingTurnoverParameters", new object[]
                    {
                        new XElement("Uid", uid.UniqueId),
                        new XElement(recordParams.Root.Element("Account")),
                        new XElement("Kind", "Aktywne"),
                        new XElement("PeriodFrom", ObjectToDateTimeConverter.TryConvertToDateTime(recordParams.Root.Element("PeriodFrom").Value).ToString("yyyy-MM")),
                        new XElement("PeriodTo", ObjectToDateTimeConverter.TryConvertToDateTime(recordParams.Root.Element("PeriodTo").Value).ToString("yyyy-MM")),
                        new XElement(recordParams.Root.Element("Buffer")),
                        new XElement("IncludeBO", recordParams.Root.Element("ShowComponentsBO")?.Value?.ToString() ?? "false"),
                        new XElement("OffBalanceAccounts", "false"),
                        new XElement("YearEndTransfer", recordParams.Root.Element("AddAmountsAccountedForFinancialResultAccount")?.Value.ToLowerInvariant() ?? "false"),
                        new XElement("EXTCurrency", recordParams.Root.Element("EXTCurrency")?.Value ?? string.Empty),
                        new XElement("OpenFromRecords", "true")
                    })
                });

            // Upsert: an existing key is overwritten, otherwise the entry is added.
            if (dict.ContainsKey(uid.UniqueId))
                dict[uid.UniqueId] = doc.ToString();
            else
                dict.TryAdd(uid.UniqueId, doc.ToString());
            return doc;
        }

        /// <summary>
        /// Returns an empty string rather than null for an unknown id. Callers such as
        /// GetSqlFunctionParameters pass that result straight on.
        /// </summary>
        public string GetParametersFor(IUniqueElement uid)
        {
            if (!dict.ContainsKey(uid.UniqueId))
            {
                return string.Empty;
            }

            return dict[uid.UniqueId];
        }

        /// <summary>
        /// Removing an id that is not present does nothing.
        /// </summary>
        public void RemoveParametersFor(IUniqueElement uid)
        {
            dict.TryRemove(uid.UniqueId, out var _);
        }

        /// <summary>
        /// Stores the string exactly as given, with no parsing or Uid check, unlike Inject.
        /// </summary>
        public void SetParametersFor(IUniqueElement uid, string parameters)
        {
            if (!dict.ContainsKey(uid.UniqueId))
            {
                dict.TryAdd(uid.UniqueId, parameters);
            }
            else
            {
                dict[uid.UniqueId] = parameters;
            }
        }

        /// <summary>
        /// Does nothing when the key is null or empty, or when the id has no stored entry.
        /// </summary>
        public void AddExternalParameterTo(IUniqueElement uid, string key, string value)
        {
            if (string.IsNullOrEmpty(key) || !dict.ContainsKey(uid.UniqueId))
            {
                return;
            }

            // With the prefix, key Currency becomes the element EXTCurrency, which
            // CreateParametersFromRecordsFor also writes.
            string realKey = "EXT" + key;

            XDocument doc = XDocument.Parse(dict[uid.UniqueId]);
            // Looks up the element by its full name, so a second call with the same key replaces
            // the value instead of adding a duplicate element.
            XElement element = doc.Root.Elements().FirstOrDefault(e => e.Name == realKey);

            if (element != null)
            {
                element.Value = value;
            }
            else
            {
                doc.Root.Add(new XElement(realKey, value));
            }

            dict[uid.UniqueId] = doc.ToString();
        }

        /// <summary>
        /// Returns an empty string for an unknown id. Otherwise it returns a filter on the context
        /// financial year only.
        /// </summary>
        public string CreateFilterStringFor(IUniqueElement uid)
        {
            if (!dict.ContainsKey(uid.UniqueId))
            {
                return string.Empty;
            }
            var doc = dict[uid.UniqueId].GetXDocument();
            var year = periodRepository.ReadAllFinancialYears().FirstOrDefault(t => t.Id == dateProvider.GetCurrentYearId());
            // The second condition compares a number with itself, so it is always true. Because
            // the number is drawn at random, the string changes from call to call.
            return string.Format("YearId = {0} AND {1} = {1}", year.Id, new Random().Next());
        }

        /// <summary>
        /// Registers a full parameter string under the Uid it contains, and returns a UniqueElement
        /// for that id.
        /// </summary>
        public IUniqueElement Inject(string parameters)
        {
            var doc = parameters.GetXDocument();
            var uid = doc.Root.Element("Uid").Value;

            if (string.IsNullOrEmpty(uid))
            {
                // Throws ArgumentException when the Uid element is empty.
                throw new ArgumentException("Brak identyfikatora właściciela w parametrach obrotów.");
            }

            if (dict.ContainsKey(uid))
            {
                dict[uid] = parameters;
            }
            else
            {
                dict.TryAdd(uid, parameters);
            }

            // The returned element holds only the id string taken from the XML.
            return new UniqueElement(uid);
        }

        /// <summary>
        /// Turns the stored XML into a parameters DTO and then asks the helper for the SQL function
        /// arguments.
        /// </summary>
        public object[] GetSqlFunctionParameters(IUniqueElement uid)
        {
            var turnoverParamsDoc = metadataDTOFactory.CreateFromData<AccountingTurnoverParameters>(GetParametersFor(uid));
            // Initialize must run before GetSqlFunctionParameters. The helper is one injected
            // instance, so the arguments come from the most recent Initialize call.
            functionParametersHelper.Initialize(turnoverParamsDoc);
            return functionParametersHelper.GetSqlFunctionParameters();
        }

    }
}
