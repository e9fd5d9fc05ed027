/*
 * Maps a date to the first day of its calendar quarter, keeping the year.
 */
using System;
using Sage.PL.FK.Api.Interfaces;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Kwartały roku kalendarzowego
    /// </summary>
    public class QuarterOfTheYearService : IQuarterOfTheYearService
    {
        public DateTime GetQuarterBeginDate(DateTime date)
        {
            // Integer division groups the months: May gives (4/3)*3+1 = 4, so April 1; December
            // gives 10.
            return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
        }
    }
}
