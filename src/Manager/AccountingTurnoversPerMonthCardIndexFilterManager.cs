/*
 * Keeps per-owner parameter sets for the monthly accounting turnovers view as XML strings in one
 * concurrent dictionary keyed by the owner's UniqueId, and turns them into filter text, SQL
 * function arguments and named query parameters. An entry is created with defaults
 * (CreateParametersFor), copied from a turnovers parameter document
 * (CreateParametersFromTurnoversFor), or stored as given (SetParametersFor, Inject).
 * AddExternalParameterTo then extends it with EXT-prefixed elements. The readers
 * (GetParametersFor, GetSqlFunctionParameters, GetQueryParametersFor) return empty, null or
 * default values when no entry exists for the owner.
 */
namespace Sage.PL.FK.Api.ViewLayer.Manager;

using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Xpf.Editors.Helpers;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.Interfaces.Models;

public class AccountingTurnoversPerMonthCardIndexFilterManager : IAccountingTurnoversPerMonthCardIndexFilterManager
{
    private readonly IPeriodRepository periodRepository;
    private readonly IDateProvider dateProvider;
    private readonly IMetadataDTOFactory metadataDTOFactory;
    private readonly IAccountingTurnoversPerMonthCardIndexSettingsRepository accountingTurnoversPerMonthCardIndexRepository;
    private readonly IAccountingTurnoversPerMonthFunctionParameters functionParameters;
    private readonly IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository;
    /// <summary>
    /// Shared store behind every public method: key is IUniqueElement.UniqueId, value is the
    /// serialized AccountingTurnoverPerMonthParameters XML; each method parses a copy, edits it and
    /// writes the whole string back.
    /// </summary>
    private ConcurrentDictionary<string, string> dict = new ConcurrentDictionary<string, string>();

    public AccountingTurnoversPerMonthCardIndexFilterManager(IPeriodRepository periodRepository, IDateProvider dateProvider, IMetadataDTOFactory metadataDTOFactory, IAccountingTurnoversPerMonthCardIndexSettingsRepository accountingTurnoversPerMonthCardIndexRepository, IAccountingTurnoversCardIndexRepository accountingTurnoversCardIndexRepository, IAccountingTurnoversPerMonthFunctionParameters functionParameters)
    {
        this.accountingTurnoversPerMonthCardIndexRepository = accountingTurnoversPerMonthCardIndexRepository;
        this.periodRepository = periodRepository;
        this.dateProvider = dateProvider;
        this.metadataDTOFactory = metadataDTOFactory;
        this.accountingTurnoversCardIndexRepository = accountingTurnoversCardIndexRepository;
        this.functionParameters = functionParameters;
    }

    public XDocument CreateParametersFromTurnoversFor(IUniqueElement uid, XDocument turnoversParams, string account)
    {
        AccountingTurnoverParametersViewSettings viewModelParameters = accountingTurnoversCardIndexRepository.ReadAccountingTurnoverParametersViewSettings();

        // The caller's id is reused only when both the owner and the saved turnovers view settings
        // exist; otherwise the document gets a fresh GUID, so it is stored under a key no other
        // caller knows until it is read back from the returned Uid element.
        string id = uid != null && viewModelParameters != null ? uid.UniqueId : Guid.NewGuid().ToString();
        // Periods are reduced to year-month text ("yyyy-MM"), the Buffer element is copied whole,
        // and EXTCurrency is read from the source document, so the source must contain every
        // element named here or the .Value access throws.
        XDocument accountingTurnovers = new XDocument(
            new XElement(
                "AccountingTurnoverPerMonthParameters",
                new XElement("Uid", id),
                new XElement("Account", account),
                new XElement("PeriodFrom", ObjectToDateTimeConverter.TryConvertToDateTime(turnoversParams.Root.Element("PeriodFrom").Value).ToString("yyyy-MM")),
                new XElement("PeriodTo", ObjectToDateTimeConverter.TryConvertToDateTime(turnoversParams.Root.Element("PeriodTo").Value).ToString("yyyy-MM")),
                new XElement(turnoversParams.Root.Element("Buffer")),
                new XElement("IncludeBO", turnoversParams.Root.Element("IncludeBO").Value),
                new XElement("OffBalanceAccounts", turnoversParams.Root.Element("OffBalanceAccounts").Value),
                new XElement("YearEndTransfer", turnoversParams.Root.Element("YearEndTransfer").Value),
                new XElement("EXTCurrency", turnoversParams.Root.Element("EXTCurrency").Value),
                new XElement("OpenFromTurnovers", "true")));
        // Insert-or-overwrite: a second call for the same id replaces the earlier parameters.
        if (dict.ContainsKey(id))
        {
            dict[id] = accountingTurnovers.ToString();
        }
        else
        {
            dict.TryAdd(id, accountingTurnovers.ToString());
        }

        return accountingTurnovers;
    }

    public void CreateParametersFor(IUniqueElement uid)
    {
        Tuple<DateTime, DateTime> financialPeriod = null;

        // Without an entry, a default document is built from the current financial period and the
        // saved per-month view settings; when those settings are missing the flags fall back to
        // Buffer true, IncludeBO false, OffBalanceAccounts false, YearEndTransfer true.
        if (!dict.ContainsKey(uid.UniqueId))
        {
            financialPeriod = GetCurrentFinancialPeriod();
            var viewModelParameters = accountingTurnoversPerMonthCardIndexRepository.ReadAccountingTurnoverPerMonthParametersViewSettings();
            dict.TryAdd(uid.UniqueId, new XDocument(
                new XElement(
                    "AccountingTurnoverPerMonthParameters",
                    new XElement("Uid", uid.UniqueId),
                    new XElement("Account", string.Empty),
                    new XElement("PeriodFrom", financialPeriod.Item1.ToString("yyyy-MM")),
                    new XElement("PeriodTo", financialPeriod.Item2.ToString("yyyy-MM")),
                    new XElement("Buffer", viewModelParameters?.IncludeBufferRecords.ToString() ?? "true"),
                    new XElement("IncludeBO", viewModelParameters?.IncludeBOInTurnovers.ToString() ?? "false"),
                    new XElement("OffBalanceAccounts", viewModelParameters?.IncludeOffBalanceAccounts.ToString() ?? "false"),
                    new XElement("YearEndTransfer", viewModelParameters?.IncludeYearEndTransfers.ToString() ?? "true"))).ToString());
        }
        else
        {
            // With an existing entry only the two period elements are normalized to "yyyy-MM"; any
            // value DateTime.TryParse rejects is replaced by the matching end of the current
            // financial period.
            var doc = XDocument.Parse(dict[uid.UniqueId]);
            if (!DateTime.TryParse(doc.Root.Element("PeriodFrom").Value.ToString(), out DateTime periodFrom))
            {
                financialPeriod = GetCurrentFinancialPeriod();
                periodFrom = financialPeriod.Item1;
            }

            doc.Root.Element("PeriodFrom").Value = periodFrom.ToString("yyyy-MM");

            if (!DateTime.TryParse(doc.Root.Element("PeriodTo").Value.ToString(), out DateTime periodTo))
            {
                // The financial period may already have been computed for PeriodFrom; this reuses
                // it so the repositories are queried at most once per call.
                if (financialPeriod == null)
                {
                    financialPeriod = GetCurrentFinancialPeriod();
                }

                periodTo = financialPeriod.Item2;
            }

            doc.Root.Element("PeriodTo").Value = periodTo.ToString("yyyy-MM");
            dict[uid.UniqueId] = doc.ToString();
        }
    }

    /// <summary>
    /// Returns the default period range by comparing the user's chosen financial year with the year
    /// that contains the current posting date, ordering years by Id. Same year: the posting month,
    /// e.g. a posting date on the 15th of a 30-day month gives the 1st to the 30th. No year for the
    /// posting date, or the chosen year is earlier: the whole chosen year. Chosen year is later:
    /// only its first month.
    /// </summary>
    private Tuple<DateTime, DateTime> GetCurrentFinancialPeriod()
    {
        FinancialYear userYear = periodRepository.ReadFinancialYear(dateProvider.GetCurrentYearId());
        FinancialYear currentYear = periodRepository.ReadFinancialYearByDate(dateProvider.GetCurrentPostingDate());
        var current = dateProvider.GetCurrentPostingDate();
        DateTime periodFrom = new DateTime(current.Year, current.Month, 1);
        DateTime periodTo = new DateTime(current.Year, current.Month, DateTime.DaysInMonth(current.Year, current.Month));

        if (currentYear == null || userYear.Id < currentYear.Id)
        {
            periodFrom = userYear.BeginDate;
            periodTo = userYear.EndDate;
        }
        else if (userYear.Id > currentYear.Id)
        {
            var begin = userYear.BeginDate;
            periodFrom = userYear.BeginDate;
            periodTo = new DateTime(begin.Year, begin.Month, DateTime.DaysInMonth(begin.Year, begin.Month));
        }

        return new Tuple<DateTime, DateTime>(periodFrom, periodTo);
    }

    /// <summary>
    /// True once any of the create, set or inject methods has stored parameters for this owner.
    /// </summary>
    public bool ContainsParametersFor(IUniqueElement uid)
    {
        return this.dict.ContainsKey(uid.UniqueId);
    }

    /// <summary>
    /// Returns the stored XML string, or an empty string when the owner has none;
    /// GetQueryParametersFor relies on that empty value to switch to defaults.
    /// </summary>
    public string GetParametersFor(IUniqueElement uid)
    {
        if (!dict.ContainsKey(uid.UniqueId))
        {
            return string.Empty;
        }

        return dict[uid.UniqueId];
    }

    public void RemoveParametersFor(IUniqueElement uid)
    {
        _ = dict.TryRemove(uid.UniqueId, out _);
    }

    public void SetParametersFor(IUniqueElement uid, string parameters)
    {
        if (!this.dict.ContainsKey(uid.UniqueId))
        {
            dict.TryAdd(uid.UniqueId, parameters);
        }
        else
        {
            dict[uid.UniqueId] = parameters;
        }
    }

    /// <summary>
    /// Adds or updates one element named "EXT" + key in the owner's document; e.g. key "Currency"
    /// writes EXTCurrency, the element GetQueryParametersFor sends as currency. Nothing happens for
    /// an empty key or an owner without parameters.
    /// </summary>
    public void AddExternalParameterTo(IUniqueElement uid, string key, string value)
    {
        if (string.IsNullOrEmpty(key) || !dict.ContainsKey(uid.UniqueId))
        {
            return;
        }

        string realKey = "EXT" + key;
        var doc = XDocument.Parse(dict[uid.UniqueId]);
        var el = doc.Root.Elements().FirstOrDefault(e => e.Name == realKey);
        if (el != null)
        {
            el.Value = value;
        }
        else
        {
            doc.Root.Add(new XElement(realKey, value));
        }

        dict[uid.UniqueId] = doc.ToString();
    }

    /// <summary>
    /// Registers a complete parameter document under the Uid it carries and returns an element with
    /// that id, letting later calls find it; a Uid element that is empty makes it throw
    /// ArgumentException instead of storing anything.
    /// </summary>
    public IUniqueElement Inject(string parameters)
    {
        XDocument document = parameters.GetXDocument();
        const string NoParemetersException = "Brak identyfikatora właściciela w parametrach obrotów.";
        var uid = document.Root.Element("Uid").Value;

        if (string.IsNullOrEmpty(uid))
        {
            throw new ArgumentException(NoParemetersException);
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
    /// Returns empty text without an entry; otherwise a YearId condition for the current year id.
    /// The tautology built from a fresh random number holds for every row but makes repeated calls
    /// for the same year return different strings.
    /// </summary>
    public string CreateFilterStringFor(IUniqueElement uid)
    {
        if (!dict.ContainsKey(uid.UniqueId))
        {
            return string.Empty;
        }

        var document = dict[uid.UniqueId].GetXDocument();

        var finalYear = periodRepository.ReadAllFinancialYears().FirstOrDefault(t => t.Id == dateProvider.GetCurrentYearId());
        var random = new Random().Next();
        return $"YearId = {finalYear.Id} AND {random} = {random}";
    }

    public object[] GetSqlFunctionParameters(IUniqueElement uid)
    {
        if (!dict.ContainsKey(uid.UniqueId))
        {
            return null;
        }

        // The stored XML is turned into the parameters DTO and pushed into the shared
        // function-parameters object; Initialize must run before GetSqlFunctionParameters, which
        // then returns values for this owner until another call reinitializes it.
        AccountingTurnoverPerMonthParameters parameters = this.metadataDTOFactory.CreateFromData<AccountingTurnoverPerMonthParameters>(GetParametersFor(uid));
        functionParameters.Initialize(parameters);
        return functionParameters.GetSqlFunctionParameters();
    }

    public IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid)
    {
        if (uid is null)
        {
            return null;
        }

        var parameterDict = GetParametersFor(uid);
        AccountingTurnoverPerMonthParameters parameters = null;
        if(!string.IsNullOrEmpty(parameterDict))
        {
            parameters = metadataDTOFactory.CreateFromData<AccountingTurnoverPerMonthParameters>(parameterDict);
        }

        // The account is split on '-' and only the first six segments are considered; segments
        // that are not integers are skipped, so later numbers move forward, e.g. "201-A-3" gives
        // 201 and 3, padded to 201, 3, 0, 0, 0, 0.
        List<string> AccountPositions = parameters is not null ? parameters.Account.Value.Split('-').ToList() : new List<string>();
        var Positions = new List<int>();

        for (int i = 0; i < AccountPositions.Count; i++)
        {
            if (i < 6 && int.TryParse(AccountPositions[i], out int res))
            {
                Positions.Add(res);
            }

        }

        // Padding guarantees exactly six entries, so position0 through position5 below always have
        // a value, also for an empty account or no parameters.
        while (Positions.Count < 6)
        {
            Positions.Add(0);
        }

        short yearId = this.dateProvider.GetCurrentYearId();
        List<Tuple<string, object>> result = new List<Tuple<string, object>>
        {
            new Tuple<string, object>("yearId", Convert.ToInt32(yearId)),
        };

        if (parameters is not null)
        {
            result.Add(new Tuple<string, object>("periodFrom", Convert.ToDateTime(parameters.PeriodFrom.Value)));
            result.Add(new Tuple<string, object>("periodTo", Convert.ToDateTime(parameters.PeriodTo.Value)));
            result.Add(new Tuple<string, object>("currency", Convert.ToString(parameters.EXTCurrency.Value)));
            result.Add(new Tuple<string, object>("buffer", Convert.ToInt32(parameters.Buffer.Value)));
            result.Add(new Tuple<string, object>("includeBO", Convert.ToInt32(parameters.IncludeBO.Value)));
            result.Add(new Tuple<string, object>("yearEndTransfer", Convert.ToInt16(parameters.YearEndTransfer.Value)));
        }
        else
        {
            // Without stored parameters the query covers the whole current financial year with
            // currency "Wszystkie" and the buffer, opening balance and year-end transfer flags all
            // zero.
            var dates = periodRepository.ReadPeriodsBordersForYear(yearId);
            result.Add(new Tuple<string, object>("periodFrom", dates.Item1));
            result.Add(new Tuple<string, object>("periodTo", dates.Item2));
            result.Add(new Tuple<string, object>("currency", "Wszystkie"));
            result.Add(new Tuple<string, object>("buffer", 0));
            result.Add(new Tuple<string, object>("includeBO", 0));
            result.Add(new Tuple<string, object>("yearEndTransfer", 0));
        }

        result.Add(new Tuple<string, object>("position0", Positions[0]));
        result.Add(new Tuple<string, object>("position1", Positions[1]));
        result.Add(new Tuple<string, object>("position2", Positions[2]));
        result.Add(new Tuple<string, object>("position3", Positions[3]));
        result.Add(new Tuple<string, object>("position4", Positions[4]));
        result.Add(new Tuple<string, object>("position5", Positions[5]));

        return result.ToArray();
    }
}
