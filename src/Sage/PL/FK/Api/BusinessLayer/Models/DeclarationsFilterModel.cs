/*
 * Holds the declarations card index filter for a user: the filter text, earlier filters and the
 * period choice. ClearFilterModel sets every property back to the value a newly constructed model
 * starts with.
 */
using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.BusinessLayer.Models
{
    /// <summary>
    /// Filtr okresu kartoteki deklaracji, zapamiętywany dla użytkownika
    /// </summary>
    public class DeclarationsFilterModel
    {
        /// <summary>
        /// Wcześniejsze filtry kartoteki
        /// </summary>
        public List<string> HistoryFilters { get; set; } = new List<string>();

        public string FilterString { get; set; }

        /// <summary>
        /// Warunek okresu dołączony do filtra
        /// </summary>
        public string PeriodActualString { get; set; }

        public bool PeriodSelected { get; set; }

        public bool PeriodAllYears { get; set; }

        public string PeriodYear { get; set; }

        public DateTime? PeriodBeginDate { get; set; }

        public DateTime? PeriodEndDate { get; set; }

        public bool PeriodCustomFilterApplied { get; set; }

        public bool SideBarFilterApplied { get; set; }

        /// <summary>
        /// Czyści filtr i wybór okresu
        /// </summary>
        public void ClearFilterModel()
        {
            // A new list is assigned instead of calling Clear, so any code still holding the
            // previous list keeps its entries and is not emptied by this reset.
            this.HistoryFilters = new List<string>();
            // Set to null rather than an empty string, which matches the initial value of a new
            // model.
            this.FilterString = null;
            this.PeriodActualString = null;
            this.PeriodSelected = false;
            this.PeriodAllYears = false;
            this.PeriodYear = null;
            this.PeriodBeginDate = null;
            this.PeriodEndDate = null;
            this.PeriodCustomFilterApplied = false;
            this.SideBarFilterApplied = false;
        }
    }
}
