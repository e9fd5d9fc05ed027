/*
 * View model for the declarations period dialog: it lists the financial years in reverse of the
 * repository order, preselects the current year with the single-period choice, and copies the
 * chosen year's name and date range into a DeclarationsFilterModel. Each setter raises a
 * property-change notification on every assignment, even when the value is unchanged.
 */
namespace Sage.PL.FK.Api.ViewLayer.ViewModels.Dialogs
{
    using Sage.PL.FK.Api.BusinessLayer.Models;
    using Sage.PL.FK.Api.Interfaces;
    using Sage.PL.FK.Api.Interfaces.CardIndex;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using Sage.PL.Common.Wpf.ViewModel;
    using System.Collections.Generic;
    using System.Linq;
    using Sage.PL.FK.Api.Interfaces.Models;

    public class DeclarationsChoosePeriodViewModel : ViewModelBase, IFilterSearchComponent
    {
        private readonly IPeriodRepository periodRepository;
        private readonly IDateProvider dateProvider;
        private IEnumerable<FinancialYear> years;
        private bool selectedChoice;
        private bool allYears;

        public DeclarationsChoosePeriodViewModel(IPeriodRepository periodRepository, IDateProvider dateProvider)
        {
            this.periodRepository = periodRepository;
            this.dateProvider = dateProvider;
            this.InitializeParameters();
        }

        private void InitializeParameters()
        {
            // The same reversed sequence is both kept privately and exposed for binding.
            this.years = this.periodRepository.ReadAllFinancialYears().Reverse();
            this.FinancialYears = this.years;
            // Falls back to the newest listed year when the current year id matches no financial year.
            var currentYear = this.FinancialYears.FirstOrDefault(t => t.Id == this.dateProvider.GetCurrentYearId()) ?? this.FinancialYears.FirstOrDefault();
            this.SelectedYear = currentYear?.Id;
            this.SelectedChoice = true;
            this.AllYears = false;
        }

        public IEnumerable<FinancialYear> FinancialYears { get; set; }

        public bool SelectedChoice
        {
            get
            {
                return this.selectedChoice;
            }

            set
            {
                this.selectedChoice = value;
                this.OnPropertyChanged("SelectedChoice");
            }
        }

        public int? selectedYear { get; set; }

        public int? SelectedYear
        {
            get
            {
                return this.selectedYear;
            }

            set
            {
                this.selectedYear = value;
                OnPropertyChanged("SelectedYear");
            }
        }

        public bool AllYears
        {
            get
            {
                return this.allYears;
            }

            set
            {
                this.allYears = value;
                this.OnPropertyChanged("AllYears");
            }
        }

        /// <summary>
        /// SelectedYear must match a listed year, otherwise FirstOrDefault yields null and reading
        /// Name throws; the year is searched three times, once per copied property.
        /// </summary>
        public void AddViewModelMappingToFilterModel(ref DeclarationsFilterModel model)
        {
            model.PeriodAllYears = AllYears;
            model.PeriodSelected = SelectedChoice;
            model.PeriodYear = FinancialYears.FirstOrDefault(t => t.Id == SelectedYear).Name;
            model.PeriodBeginDate = FinancialYears.FirstOrDefault(t => t.Id == SelectedYear).BeginDate;
            model.PeriodEndDate = FinancialYears.FirstOrDefault(t => t.Id == SelectedYear).EndDate;
        }

        public void MapFilterModelToViewModel(DeclarationsFilterModel model)
        {
        }

        public void ApplyComponent()
        {
        }
    }
}
