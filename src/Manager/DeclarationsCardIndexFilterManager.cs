/*
 * Builds and remembers the period filter for the declarations card index. CreateFilterString and
 * CreateSideBarEntryString produce a bracketed PeriodDate condition that is combined with any
 * earlier non-period filter and written back into the model. ActualFilterModel is restored from a
 * per-user layout setting at construction and written back by SaveLastUsedPeriodFilterModel. The
 * categorySetting field carries the loaded setting between those two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.FK.Api.BusinessLayer.Models;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.Users.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Manager;

public class DeclarationsCardIndexFilterManager : IDeclarationsCardIndexFilterManager
{
    private readonly IPeriodRepository periodRepository;
    private readonly IDateProvider dateProvider;
    private readonly ILoginService loginService;
    private readonly ICommonLayoutSettingsService commonLayoutSettingsService;
    private readonly IQuarterOfTheYearService quarterOfTheYearService;
    /// <summary>
    /// Setting read by RestoreLastUsedPeriodFilterModel and reused on save, so an unchanged model
    /// is not written again and an existing setting is updated rather than duplicated.
    /// </summary>
    private CommonUserSetting categorySetting;

    public DeclarationsFilterModel ActualFilterModel { get; set; }

    public DeclarationsCardIndexFilterManager(IPeriodRepository periodRepository, IDateProvider dateProvider, ILoginService loginService, ICommonLayoutSettingsService commonLayoutSettingsService, IQuarterOfTheYearService quarterOfTheYearService)
    {
        this.periodRepository = periodRepository;
        this.dateProvider = dateProvider;
        this.loginService = loginService;
        this.commonLayoutSettingsService = commonLayoutSettingsService;
        this.quarterOfTheYearService = quarterOfTheYearService;
        // Restoring reads loginService.CurrentUser.Id, so a logged-in user is needed when the
        // manager is constructed.
        this.ActualFilterModel = this.RestoreLastUsedPeriodFilterModel();
    }

    public string CreateFilterString(DeclarationsFilterModel model)
    {
        return CreatePeriodFilterModel(model);
    }

    //////Filtr do okresu
    private string CreatePeriodFilterModel(DeclarationsFilterModel model)
    {
        List<string> oldFilters = model.HistoryFilters;
        // Reversing the history in place puts the newest filter first, so the FirstOrDefault calls
        // below pick the latest matching entry.
        oldFilters.Reverse();
        string oldFilter = string.Empty;

        if (oldFilters != null)
        {
            if (!oldFilters.All(item => item == null))
            {
                oldFilters = oldFilters.Where(c => c != null).ToList();
                // Prefers the newest filter that does not mention Period; if there is none, the
                // newest one containing the previous period condition is taken with that condition
                // cut out, keeping the user's other criteria.
                oldFilter = oldFilters.FirstOrDefault(item => !item.Contains("Period"));

                if (string.IsNullOrEmpty(oldFilter) && !string.IsNullOrEmpty(model.PeriodActualString))
                {
                    oldFilter = oldFilters.FirstOrDefault(item => item.Contains(model.PeriodActualString));
                    if (oldFilter != null && oldFilter != "")
                    {
                        oldFilter = oldFilter.Replace(model.PeriodActualString, "");
                    }
                }
            }
        }

        string newFilter = oldFilter;

        // History is reset to the single surviving non-period filter, which may be null or empty.
        model.HistoryFilters = new List<string>();
        model.HistoryFilters.Add(newFilter);
        model.PeriodCustomFilterApplied = false;

        this.SetFirstDayOfQuarter(model);

        if (!model.PeriodAllYears)
        {
            // Rows with a null PeriodDate pass the condition as well; dates are written as
            // #yyyy-MM-dd# literals for the filter parser.
            var newPeriodCondition = $"([{"PeriodDate"}] >= #{model.PeriodBeginDate:yyyy-MM-dd}# And [{"PeriodDate"}] <= #{model.PeriodEndDate:yyyy-MM-dd}# Or [{"PeriodDate"}] Is Null)";
            if (!string.IsNullOrEmpty(newFilter))
            {
                // With an earlier filter the result is "(earlier) And (period condition)", and
                // PeriodActualString keeps the "And ..." suffix so the next call can remove it
                // again.
                newPeriodCondition = "And " + newPeriodCondition;
                newFilter = "(" + newFilter + ") " + newPeriodCondition;
            }
            else
            {
                newFilter = newPeriodCondition;
            }

            model.PeriodActualString = newPeriodCondition;
            model.FilterString = newFilter;
            model.SideBarFilterApplied = true;

            return newFilter;
        }
        else
        {
            // Choosing all years drops any period condition and leaves only the earlier filter.
            model.PeriodActualString = "";
            model.FilterString = newFilter;
            model.SideBarFilterApplied = true;
            return newFilter;
        }
    }

    /// <summary>
    /// A begin date other than January 1st is moved to the start of its quarter by the quarter
    /// service; January 1st and a missing date stay as they are.
    /// </summary>
    private void SetFirstDayOfQuarter(DeclarationsFilterModel model)
    {
        if (model.PeriodBeginDate.HasValue)
        {
            if (model.PeriodBeginDate.Value.Month != 1 || model.PeriodBeginDate.Value.Day != 1)
            {
                model.PeriodBeginDate = quarterOfTheYearService.GetQuarterBeginDate(model.PeriodBeginDate.Value);
            }
        }
    }

    public string CreateSideBarEntryString()
    {
        // A filter already containing Period is treated as a user-made period filter and returned
        // unchanged.
        if (this.ActualFilterModel.FilterString != null && this.ActualFilterModel.FilterString.Contains("Period"))
        {
            ActualFilterModel.PeriodCustomFilterApplied = true;
            return ActualFilterModel.FilterString;
        }

        ActualFilterModel = RestoreLastUsedPeriodFilterModel();
        if (!this.ActualFilterModel.PeriodSelected && !this.ActualFilterModel.PeriodAllYears)
        {
            this.ActualFilterModel.ClearFilterModel();
            var years = periodRepository.ReadAllFinancialYears().ToList();
            // The current financial year is used, or the last listed year when the current year id
            // matches none.
            var finalYear = years.FirstOrDefault(t => t.Id == dateProvider.GetCurrentYearId()) ?? years.LastOrDefault();
            ActualFilterModel.PeriodSelected = true;
            ActualFilterModel.PeriodBeginDate = finalYear.BeginDate;
            ActualFilterModel.PeriodEndDate = finalYear.EndDate;
            ActualFilterModel.PeriodYear = finalYear.Name;

            SetFirstDayOfQuarter(ActualFilterModel);

            // The filter in place before the period condition is added goes into history, where
            // CreatePeriodFilterModel later finds it.
            ActualFilterModel.HistoryFilters.Add(ActualFilterModel.FilterString);
            var newPeriodCondition = $"([{"PeriodDate"}] >= #{ActualFilterModel.PeriodBeginDate:yyyy-MM-dd}# And [{"PeriodDate"}] <= #{ActualFilterModel.PeriodEndDate:yyyy-MM-dd}# Or [{"PeriodDate"}] Is Null)";
            if (!string.IsNullOrEmpty(ActualFilterModel.FilterString))
            {
                newPeriodCondition = "And " + newPeriodCondition;
                ActualFilterModel.FilterString = "(" + ActualFilterModel.FilterString + ") " + newPeriodCondition;
            }
            else
            {
                ActualFilterModel.FilterString = newPeriodCondition;
            }
           
            ActualFilterModel.PeriodActualString = newPeriodCondition;
            ActualFilterModel.SideBarFilterApplied = true;

            return ActualFilterModel.FilterString;
        }
        else
        {
            // A restored model that already has a period or all-years choice is returned with its
            // saved filter string.
            ActualFilterModel.SideBarFilterApplied = true;
            return ActualFilterModel.FilterString;
        }
    }

    //////Pamiec wybranych okresów
    public void SaveLastUsedPeriodFilterModel()
    {
        // History is cleared before serialization so it is not stored in the setting; this also
        // happens when no user is logged in and nothing is saved.
        ActualFilterModel.HistoryFilters = new List<string>();
        if (this.loginService.CurrentUser is null)
        {
            return;
        }

        var settingValue = JsonConvert.SerializeObject(this.ActualFilterModel);
        if (this.categorySetting == null)
        {
            // Application, key and name match those read in RestoreLastUsedPeriodFilterModel, so
            // the next restore finds this value.
            this.categorySetting = new CommonUserSetting
            {
                App = "FKF",
                Irremovable = false,
                LastUsed = true,
                SettingKey = "LastSelectedPeriod",
                SettingName = "Declarations",
                UserId = this.loginService.CurrentUser.Id,
                Value = settingValue
            };
        }
        else
        {
            // Skips the service call when the serialized model equals the value already stored.
            if (this.categorySetting.Value != null && this.categorySetting.Value == settingValue)
            {
                return;
            }

            this.categorySetting.Value = settingValue;
        }

        this.commonLayoutSettingsService.SaveLayoutSetting(this.categorySetting);
    }

    private DeclarationsFilterModel RestoreLastUsedPeriodFilterModel()
    {
        // Returns the stored JSON model, or an empty model when the user has no saved setting or
        // its value is null.
        this.categorySetting = this.commonLayoutSettingsService.ReadLayoutSetting("FKF", "LastSelectedPeriod", "Declarations", this.loginService.CurrentUser.Id);
        if (this.categorySetting != null && this.categorySetting.Value != null)
        {
            return JsonConvert.DeserializeObject<DeclarationsFilterModel>(this.categorySetting?.Value);
        }

        return new DeclarationsFilterModel();
    }
}
