/*
 * Keeps per-view XML parameters for the last-analytical-level turnovers card index, keyed by
 * unique id and stored as strings in a concurrent dictionary. Entries are created from the current
 * financial period and the saved view settings, set from strings, injected from XML that carries
 * its Uid, or extended with EXT-prefixed values. Consumers read them back in three ways: as a raw
 * string, as a filter on the context financial year, or converted into named query parameters or
 * SQL function arguments. When no entry exists, the query parameters fall back to the year's
 * period borders with all flags off.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
    public class AccountingTurnoversLastAnalyticalLevelFilterManager : IAccountingTurnoversLastAnalyticalLevelCardIndexFilterManager
    {
        private readonly IPeriodRepository _periodRepository;
        private readonly IDateProvider _dateProvider;
        private readonly IMetadataDTOFactory _metadataDTOFactory;
        private readonly IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository _accountingTurnoversLastAnalyticalLevelCardIndexRepository;
        private readonly IAccountingTurnoversLastAnalyticalLevelFunctionParameters _functionParametersHelper;

        /// <summary>
        /// Keys are view UniqueIds. Values are serialized XML whose root is
        /// AccountingTurnoversLastAnalyticalLevelParameters. Each edit parses the string and stores
        /// a fresh one.
        /// </summary>
        ConcurrentDictionary<string, string> dict = new ConcurrentDictionary<string, string>();

        public AccountingTurnoversLastAnalyticalLevelFilterManager(
           IPeriodRepository periodRepository,
           IDateProvider dateProvider,
           IMetadataDTOFactory metadataDTOFactory,
           IAccountingTurnoversLastAnalyticalLevelCardIndexSettingsRepository accountingTurnoversLastAnalyticalLevelCardIndexRepository,
           IAccountingTurnoversLastAnalyticalLevelFunctionParameters functionParametersHelper
           )
        {
            _accountingTurnoversLastAnalyticalLevelCardIndexRepository = accountingTurnoversLastAnalyticalLevelCardIndexRepository;
            _periodRepository = periodRepository;
            _dateProvider = dateProvider;
            _metadataDTOFactory = metadataDTOFactory;
            _functionParametersHelper = functionParametersHelper;
        }

        /// <summary>
        /// If there is no entry yet, creates the defaults. Otherwise sets Uid again and normalizes
        /// PeriodFrom and PeriodTo to yyyy-MM, keeping all other stored values.
        /// </summary>
        public void CreateParametersFor(IUniqueElement uid)
        {
            Tuple<DateTime, DateTime> currentFinancialPeriod = null;

            if (!dict.ContainsKey(uid.UniqueId))
            {
                // New entries start with the months that bound the current financial period.
                currentFinancialPeriod = GetCurrentFinancialPeriod();
                // A null settings object gives the literal fallbacks after ??. Present settings
                // are written with bool.ToString.
                var indexSettings = _accountingTurnoversLastAnalyticalLevelCardIndexRepository.ReadAccountingTurnoversLastAnalyticalLevelParametersViewSettings();
                dict.TryAdd(uid.UniqueId, new XDocument(new object[]
                {
                    new XElement("AccountingTurnoversLastAnalyticalLevelParameters", new object[]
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
                // The stored string must hold Uid, PeriodFrom and PeriodTo elements, because each
                // one is read directly.
                var doc = XDocument.Parse(dict[uid.UniqueId]);

                doc.Root.Element("Uid").Value = uid.UniqueId;

                // Only a value that fails to parse is replaced with the period start. Parsed dates
                // keep their value and only get reformatted.
                if (!DateTime.TryParse(doc.Root.Element("PeriodFrom").Value.ToString(), out DateTime PeriodFrom))
                {
                    currentFinancialPeriod = GetCurrentFinancialPeriod();
                    PeriodFrom = currentFinancialPeriod.Item1;
                }
                doc.Root.Element("PeriodFrom").Value = PeriodFrom.ToString(@"yyyy-MM");

                if (!DateTime.TryParse(doc.Root.Element("PeriodTo").Value.ToString(), out DateTime PeriodTo))
                {
                    // Reuses the period loaded for PeriodFrom, so the repository is queried at
                    // most once per call.
                    if (currentFinancialPeriod == null)
                    {
                        currentFinancialPeriod = GetCurrentFinancialPeriod();
                    }
                    PeriodTo = currentFinancialPeriod.Item2;
                }
                doc.Root.Element("PeriodTo").Value = PeriodTo.ToString(@"yyyy-MM");

                dict[uid.UniqueId] = doc.ToString();
            }
        }

        public bool ContainsParametersFor(IUniqueElement uid)
        {
            return dict.ContainsKey(uid.UniqueId);
        }

        /// <summary>
        /// Compares the context financial year with the year found for the posting date, and picks
        /// the default range from that.
        /// </summary>
        private Tuple<DateTime, DateTime> GetCurrentFinancialPeriod()
        {
            var yearFromContext = _periodRepository.ReadFinancialYear(_dateProvider.GetCurrentYearId());
            var yearFromDate = _periodRepository.ReadFinancialYearByDate(_dateProvider.GetCurrentPostingDate());

            var currentDate = _dateProvider.GetCurrentPostingDate();

            // Used when both years have the same Id: the posting date's calendar month, from the
            // 1st to DaysInMonth. For example, a posting date in April gives the 1st to the 30th.
            DateTime beginDate = new DateTime(currentDate.Year, currentDate.Month, 1);
            DateTime endDate = new DateTime(currentDate.Year, currentDate.Month, DateTime.DaysInMonth(currentDate.Year, currentDate.Month));

            // When no year covers the posting date, or the context year has the lower Id, the full
            // context year is used.
            if (yearFromDate == null || yearFromContext.Id < yearFromDate.Id)
            {
                beginDate = yearFromContext.BeginDate;
                endDate = yearFromContext.EndDate;
            }
            else if (yearFromContext.Id > yearFromDate.Id)
            {
                DateTime beginDateContext = yearFromContext.BeginDate;
                beginDate = yearFromContext.BeginDate;
                endDate = new DateTime(beginDateContext.Year, beginDateContext.Month, DateTime.DaysInMonth(beginDateContext.Year, beginDateContext.Month));
            }

            return new Tuple<DateTime, DateTime>(beginDate, endDate);
        }

        /// <summary>
        /// Returns an empty string for a null uid, a null id or an unknown id.
        /// GetQueryParametersFor and GetSqlFunctionParameters treat that as "no conditions".
        /// </summary>
        public string GetParametersFor(IUniqueElement uid)
        {
            if (uid == null || uid.UniqueId == null || !dict.ContainsKey(uid.UniqueId))
            {
                return string.Empty;
            }

            return dict[uid.UniqueId];
        }

        public void RemoveParametersFor(IUniqueElement uid)
        {
            // Removing an id that is not stored is a no-op.
            dict.TryRemove(uid.UniqueId, out var _);
        }

        /// <summary>
        /// Stores the string unchanged. Unlike Inject, it does not check for a Uid.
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
        /// Returns without changes for an empty key or an unknown id.
        /// </summary>
        public void AddExternalParameterTo(IUniqueElement uid, string key, string value)
        {
            if (string.IsNullOrEmpty(key) || !dict.ContainsKey(uid.UniqueId))
            {
                return;
            }

            // The prefix puts the value under an EXT name. For example, key Currency becomes
            // EXTCurrency, which GetQueryParametersFor reads as the currency.
            string realKey = "EXT" + key;

            XDocument doc = XDocument.Parse(dict[uid.UniqueId]);
            // Matches on the full element name, so repeated calls update one element.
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
        /// Unknown or null ids give an empty string. Otherwise the result filters on the context
        /// year.
        /// </summary>
        public string CreateFilterStringFor(IUniqueElement uid)
        {
            if (uid == null || uid.UniqueId == null || !dict.ContainsKey(uid.UniqueId))
            {
                return string.Empty;
            }

            var doc = dict[uid.UniqueId].GetXDocument();
            var year = _periodRepository.ReadAllFinancialYears().FirstOrDefault(t => t.Id == _dateProvider.GetCurrentYearId());
            // The second condition compares a random number with itself, so it always holds and
            // the text differs on each call.
            return string.Format("YearId = {0} AND {1} = {1}", year.Id, new Random().Next());
        }

        /// <summary>
        /// Parses the XML, takes its Uid as the key, stores the whole string under that key and
        /// returns a UniqueElement for it.
        /// </summary>
        public IUniqueElement Inject(string parameters)
        {
            var doc = parameters.GetXDocument();
            var uid = doc.Root.Element("Uid").Value;

            if (string.IsNullOrEmpty(uid))
            {
                // An empty Uid ends the call with ArgumentException.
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

            return new UniqueElement(uid);
        }

        /// <summary>
        /// Returns null for a null uid. Otherwise returns name and value pairs. yearId is always
        /// included. The remaining pairs come from the stored conditions when they exist, and from
        /// the year's defaults when they do not.
        /// </summary>
        public IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid)
        {
            if (uid == null)
                return null;

            var query = GetParametersFor(uid);
            AccountingTurnoversLastAnalyticalLevelParameters conditions = null;
            if(!string.IsNullOrEmpty(query))
                conditions = _metadataDTOFactory.CreateFromData<AccountingTurnoversLastAnalyticalLevelParameters>(query);
            var levels = conditions != null ? conditions.Account.Value.Split(new char[] { '-' }).ToList() : new List<string>();

            var selectedLevel = new List<int>();
            for (int i = 0; i < levels.Count; i++)
            {
                if (i < 6 && int.TryParse(levels[i], out int value))
                {
                    selectedLevel.Add(value);
                }
            }
            // Index level dimension
            while (selectedLevel.Count < 6)
                selectedLevel.Add(0);

            // Settings
            short yearId = _dateProvider.GetCurrentYearId();
            // The context year id is passed as Int32.
            var pars = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("yearId", Convert.ToInt32(yearId))
            };

            if (conditions!=null)
            {
                // The flags are passed as Int32, except yearEndTransfer, which is passed as Int16.
                pars.Add(new Tuple<string, object>("kind", Convert.ToString(conditions.Kind.Value)));
                pars.Add(new Tuple<string, object>("periodFrom", Convert.ToDateTime(conditions.PeriodFrom.Value)));
                // Extends PeriodTo to the last day of its month. A PeriodTo in February of a leap
                // year becomes the 29th.
                pars.Add(new Tuple<string, object>("periodTo", new DateTime(conditions.PeriodTo.Value.Year, conditions.PeriodTo.Value.Month, DateTime.DaysInMonth(conditions.PeriodTo.Value.Year, conditions.PeriodTo.Value.Month))));
                pars.Add(new Tuple<string, object>("buffer", Convert.ToInt32(conditions.Buffer.Value)));
                pars.Add(new Tuple<string, object>("includeBO", Convert.ToInt32(conditions.IncludeBO.Value)));
                pars.Add(new Tuple<string, object>("yearEndTransfer", Convert.ToInt16(conditions.YearEndTransfer.Value)));
                pars.Add(new Tuple<string, object>("includeOffBalanceAccounts", Convert.ToInt32(conditions.OffBalanceAccounts.Value)));
                // An empty EXTCurrency is replaced by a fixed literal, so a currency value is
                // always sent.
                pars.Add(new Tuple<string, object>("currency", string.IsNullOrEmpty(Convert.ToString(conditions.EXTCurrency.Value)) ? "Wszystkie" : Convert.ToString(conditions.EXTCurrency.Value)));

                // uniqueId is sent only when conditions exist. The fallback branch also leaves out
                // kind, currency and includeOffBalanceAccounts.
                pars.Add(new Tuple<string, object>("uniqueId", Convert.ToString(uid.UniqueId)));
            }
            else
            {
                // Initial loaded grid without filters
                Tuple<DateTime, DateTime> financialPeriod = _periodRepository.ReadPeriodsBordersForYear(yearId);
                // With no stored conditions, the repository's period borders for the year are used
                // and buffer, includeBO and yearEndTransfer are all 0.
                pars.Add(new Tuple<string, object>("periodFrom", financialPeriod.Item1));
                pars.Add(new Tuple<string, object>("periodTo", financialPeriod.Item2));
                pars.Add(new Tuple<string, object>("buffer", 0));
                pars.Add(new Tuple<string, object>("includeBO", 0));
                pars.Add(new Tuple<string, object>("yearEndTransfer", 0));

            }



            // Returned as an array typed as IEnumerable.
            return pars.ToArray();

        }

        /// <summary>
        /// Returns null when no parameters are stored, instead of initializing the helper with
        /// empty data.
        /// </summary>
        public object[] GetSqlFunctionParameters(IUniqueElement uid)
        {
            string parameters = GetParametersFor(uid);
            if (parameters == string.Empty)
                return null;
 
            var turnoverParamsDoc = _metadataDTOFactory.CreateFromData<AccountingTurnoversLastAnalyticalLevelParameters>(parameters);
            // The helper is also given the uid. Initialize must run first, because
            // GetSqlFunctionParameters reads the state it sets.
            _functionParametersHelper.Initialize(turnoverParamsDoc,uid);

            return _functionParametersHelper.GetSqlFunctionParameters();
        }
    }
}
